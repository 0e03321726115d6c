namespace Util {
	/// <summary>
	/// A concrete strength class (EN 1992-1-1 Table 3.1), strengths and modulus in MPa. ShortName is the key, e.g. "C2025".
	/// </summary>
	public class Betonklasse {
		public double fck { get; set; }
		public double fctm { get; set; }
		public double Ecm { get; set; }
		public string ShortName { get; set; }
	}
}
