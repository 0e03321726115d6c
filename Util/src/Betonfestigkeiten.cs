using System.Collections.Generic;

namespace Util {
	/// <summary>
	/// The concrete classes C12/15 to C90/105 of EN 1992-1-1 Table 3.1, one shared instance per class.
	/// </summary>
	public static class Betonfestigkeiten {
		internal static readonly List<Betonklasse> Betonklassen = new List<Betonklasse>();

		/// <summary>Key = ShortName ("C2025"), Value = display name ("C20/25").</summary>
		public static Dictionary<string, string> ConcreteClassDictionary { get; } = new Dictionary<string, string>();

		static Betonfestigkeiten() {
			// name, fck [MPa], fctm [MPa], Ecm [GPa]
			var table = new (string, double, double, double)[] {
				("C12/15", 12, 1.6, 27), ("C16/20", 16, 1.9, 29), ("C20/25", 20, 2.2, 30), ("C25/30", 25, 2.6, 31),
				("C30/37", 30, 2.9, 33), ("C35/45", 35, 3.2, 34), ("C40/50", 40, 3.5, 35), ("C45/55", 45, 3.8, 36),
				("C50/60", 50, 4.1, 37), ("C55/67", 55, 4.2, 38), ("C60/75", 60, 4.4, 39), ("C70/85", 70, 4.6, 41),
				("C80/95", 80, 4.8, 42), ("C90/105", 90, 5.0, 44) };
			foreach (var (name, fck, fctm, ecm) in table) {
				var klasse = new Betonklasse { ShortName = name.Replace("/", string.Empty), fck = fck, fctm = fctm, Ecm = ecm * 1000 };
				Betonklassen.Add(klasse);
				ConcreteClassDictionary.Add(klasse.ShortName, name);
			}
		}

		/// <summary>
		/// The class with the given ShortName, or null if there is none.
		/// </summary>
		public static Betonklasse GetConcreteclassByName(string name) {
			return Betonklassen.Find(k => k.ShortName == name);
		}
	}
}
