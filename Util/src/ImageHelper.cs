using System;
using System.Windows.Media;

namespace Util {
	/// <summary>
	/// The heatmap colour scale blue - cyan - green - yellow - red over 0..1.
	/// </summary>
	public static class ImageHelper {
		private static readonly byte[][] Stufen = {
			new byte[] { 0, 0, 255 }, new byte[] { 0, 255, 255 }, new byte[] { 0, 255, 0 }, new byte[] { 255, 255, 0 }, new byte[] { 255, 0, 0 } };

		/// <summary>
		/// {r, g, b} for a relative value; values outside 0..1 (also infinite) take the end colours, NaN gives grey.
		/// </summary>
		public static byte[] GetHeatmapRgb(double relativeValue) {
			if (double.IsNaN(relativeValue))
				return new byte[] { 128, 128, 128 };
			double position = Math.Max(0, Math.Min(1, relativeValue)) * (Stufen.Length - 1);
			int index = Math.Min((int)position, Stufen.Length - 2);
			double fraction = position - index;
			var rgb = new byte[3];
			for (int i = 0; i < 3; i++)
				rgb[i] = (byte)Math.Round(Stufen[index][i] + (Stufen[index + 1][i] - Stufen[index][i]) * fraction);
			return rgb;
		}

		/// <summary>
		/// A new, unfrozen brush per call (callers set its opacity and freeze it).
		/// </summary>
		public static SolidColorBrush GetHeatmapColorBrush(double relativeValue) {
			byte[] rgb = GetHeatmapRgb(relativeValue);
			return new SolidColorBrush(Color.FromRgb(rgb[0], rgb[1], rgb[2]));
		}
	}
}
