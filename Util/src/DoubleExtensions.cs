using System;

namespace Util {
	public static class DoubleExtensions {
		/// <summary>
		/// True if the value is zero within 1E-9.
		/// </summary>
		public static bool IsZero(this double value) {
			return Math.Abs(value) < 1E-9;
		}
	}
}
