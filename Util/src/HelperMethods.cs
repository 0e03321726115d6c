using System.IO;
using System.Windows;

namespace Util {
	public static class HelperMethods {
		/// <summary>
		/// Centroid of the triangle, shifted by (offsetX, offsetY).
		/// </summary>
		public static Point GetTriangleCenter(Point p0, Point p1, Point p2, double offsetX, double offsetY) {
			return new Point((p0.X + p1.X + p2.X) / 3 + offsetX, (p0.Y + p1.Y + p2.Y) / 3 + offsetY);
		}

		/// <summary>
		/// The combination quantity shown for a load case quantity (heatmap and legend always read the combination unit).
		/// MXY takes the fifth moment unit of the combinations, StützM_xx (the twisting moment there).
		/// </summary>
		public static LFKResultDisplayUnit GetLfkUnitForLfUnit(LFResultDisplayUnit unit) {
			switch (unit) {
				case LFResultDisplayUnit.M_xx: return LFKResultDisplayUnit.FeldM_xx;
				case LFResultDisplayUnit.M_xxQuer: return LFKResultDisplayUnit.FeldM_xxQuer;
				case LFResultDisplayUnit.M_yy: return LFKResultDisplayUnit.FeldM_yy;
				case LFResultDisplayUnit.M_yyQuer: return LFKResultDisplayUnit.FeldM_yyQuer;
				case LFResultDisplayUnit.MXY: return LFKResultDisplayUnit.StützM_xx;
				case LFResultDisplayUnit.V: return LFKResultDisplayUnit.FeldV;
				case LFResultDisplayUnit.Vx: return LFKResultDisplayUnit.Schubkraft_x;
				case LFResultDisplayUnit.Vy: return LFKResultDisplayUnit.Schubkraft_y;
				case LFResultDisplayUnit.V_Bem: return LFKResultDisplayUnit.FeldV_Bem;
				case LFResultDisplayUnit.Setzung: return LFKResultDisplayUnit.Setzung;
				default: return LFKResultDisplayUnit.None;
			}
		}

		/// <summary>
		/// True if p lies inside the triangle or on its border.
		/// </summary>
		public static bool IsPointInTriangle(Point p, Point a, Point b, Point c) {
			double d1 = Cross(p, a, b), d2 = Cross(p, b, c), d3 = Cross(p, c, a);
			bool hasNegative = d1 < 0 || d2 < 0 || d3 < 0;
			bool hasPositive = d1 > 0 || d2 > 0 || d3 > 0;
			return !(hasNegative && hasPositive);
		}

		private static double Cross(Point p, Point a, Point b) {
			return (p.X - b.X) * (a.Y - b.Y) - (a.X - b.X) * (p.Y - b.Y);
		}

		/// <summary>
		/// True if the file exists and cannot be opened exclusively (e.g. a PDF open in a viewer).
		/// </summary>
		public static bool IsFileLocked(string fileName) {
			if (!File.Exists(fileName))
				return false;
			try {
				using (new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {
				}
				return false;
			} catch (IOException) {
				return true;
			} catch (System.UnauthorizedAccessException) {
				return true;
			}
		}
	}
}
