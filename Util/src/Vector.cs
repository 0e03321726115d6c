using System;

namespace Util {
	/// <summary>
	/// A plane vector.
	/// </summary>
	public class Vector {
		public Vector(double x, double y) {
			X = x;
			Y = y;
		}

		public double X { get; set; }
		public double Y { get; set; }

		/// <summary>
		/// A new vector turned counter-clockwise by <paramref name="degrees"/>. Sine and cosine are rounded to 15 decimals,
		/// so multiples of 90 give exact components (no 6E-17 in the solver input).
		/// </summary>
		public Vector Rotate(double degrees) {
			double angle = degrees * Math.PI / 180;
			double cos = Math.Round(Math.Cos(angle), 15);
			double sin = Math.Round(Math.Sin(angle), 15);
			return new Vector(X * cos - Y * sin, X * sin + Y * cos);
		}
	}
}
