using System.Globalization;

namespace Util {
	public static class Globals {
		/// <summary>
		/// Culture of the numbers in the save file; the program sets it to the UI culture or to the Locale of the file it reads.
		/// </summary>
		public static CultureInfo CurrentCulture { get; set; } = CultureInfo.CurrentUICulture;
	}
}
