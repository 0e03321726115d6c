using System;
using System.Linq;
using System.Collections.Generic;

namespace Util {
	/// <summary>
	/// Bending design table of rectangular sections with the rectangular stress block: key μ = m/(b d² fcd) in steps of
	/// 0.01 from 0.01 to 0.30 (built as i/100 so the design's Floor/Ceiling lookups hit), value[0] = ω = 1 - √(1 - 2μ).
	/// </summary>
	public static class Bemessung {
		public static Dictionary<double, double[]> omegaTable = Enumerable.Range(1, 30).ToDictionary(i => i / 100.0, i => new[] { 1 - Math.Sqrt(1 - 2 * (i / 100.0)) });
	}
}
