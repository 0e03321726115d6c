using System;
using System.Linq;

namespace Util {
	/// <summary>
	/// Hands out a new Norm per call, so a norm changed through IsAussergewoehnlicheBelastung is never shared.
	/// </summary>
	public class NormHandler {
		public static NormHandler Instance { get; } = new NormHandler();

		private NormHandler() {
		}

		public Norm GetNorm(NormType type, bool isAussergewoehnlicheBelastung) {
			Norm norm;
			if (type == NormType.NAD) {
				// DIN EN 1992-1-1/NA: 1 ≤ cot θ ≤ 3, ρw,min = 0.16 fctm/fyk
				norm = new Norm(type, 1.5, 1.15, 1.3, 1.0) { Alpha_cc = 0.85, C_Rd_c = 0.15, Min_Theta = ThetaFromCot(3.0), Max_Theta = 45,
					AswMinTable = Betonfestigkeiten.Betonklassen.ToDictionary(k => k, k => 0.16 * k.fctm / Fyk * 1000) };
			} else {
				// EN 1992-1-1 recommended values (NAO: ÖNORM B 1992-1-1 takes them over here): 1 ≤ cot θ ≤ 2.5, ρw,min = 0.08 √fck/fyk
				norm = new Norm(type, 1.5, 1.15, 1.2, 1.0) { Alpha_cc = 1.0, C_Rd_c = 0.18, Min_Theta = ThetaFromCot(2.5), Max_Theta = 45,
					AswMinTable = Betonfestigkeiten.Betonklassen.ToDictionary(k => k, k => 0.08 * Math.Sqrt(k.fck) / Fyk * 1000) };
			}
			norm.IsAussergewoehnlicheBelastung = isAussergewoehnlicheBelastung;
			return norm;
		}

		/// <summary>Reinforcing steel B500 as the design uses it.</summary>
		private const double Fyk = 500;

		private static double ThetaFromCot(double cot) {
			return Math.Atan(1 / cot) * 180 / Math.PI;
		}
	}
}
