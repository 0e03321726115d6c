/*
 * Defines an enum of three explicitly numbered cases in the Util namespace.
 */
using System.Windows;


namespace Util {
	/// <summary>
	/// Explicit values 0 to 2 keep integer casts stable if cases are reordered.
	/// </summary>
	public enum Zug_Druck_Bewehrung {Mindestbewehrung = 0, Zugbewehrung = 1, Druckbewehrung = 2}
}
