using System;
using System.Collections.Generic;

namespace Util {
	/// <summary>
	/// Parameters of a design code as the design reads them. Theta limits are in degrees, AswMinTable in per mille.
	/// Gamma_c and Gamma_s switch to the accidental factors while IsAussergewoehnlicheBelastung is set.
	/// </summary>
	public class Norm {
		private readonly double mGamma_c, mGamma_s, mGamma_c_Aussergewoehnlich, mGamma_s_Aussergewoehnlich;

		internal Norm(NormType type, double gamma_c, double gamma_s, double gamma_c_Aussergewoehnlich, double gamma_s_Aussergewoehnlich) {
			Type = type;
			mGamma_c = gamma_c;
			mGamma_s = gamma_s;
			mGamma_c_Aussergewoehnlich = gamma_c_Aussergewoehnlich;
			mGamma_s_Aussergewoehnlich = gamma_s_Aussergewoehnlich;
		}

		public NormType Type { get; }
		public double Gamma_c => IsAussergewoehnlicheBelastung ? mGamma_c_Aussergewoehnlich : mGamma_c;
		public double Gamma_s => IsAussergewoehnlicheBelastung ? mGamma_s_Aussergewoehnlich : mGamma_s;
		public double Alpha_cc { get; internal set; }
		/// <summary>C_Rd,c without the partial factor (the design divides by Gamma_c).</summary>
		public double C_Rd_c { get; internal set; }
		public double Min_Theta { get; internal set; }
		public double Max_Theta { get; internal set; }
		public bool IsAussergewoehnlicheBelastung { get; set; }
		/// <summary>Minimum shear reinforcement ratio in per mille per concrete class (the instances of Betonfestigkeiten).</summary>
		public Dictionary<Betonklasse, double> AswMinTable { get; internal set; }

		/// <summary>
		/// Strength reduction factor of the struts: DIN EN 1992-1-1/NA 0.75 ν2 with ν2 = 1.1 - fck/500 ≤ 1, else EN (6.6N) 0.6 (1 - fck/250).
		/// </summary>
		public double GetNue1(double fck) {
			if (Type == NormType.NAD)
				return 0.75 * Math.Min(1.1 - fck / 500, 1.0);
			return 0.6 * (1 - fck / 250);
		}
	}
}
