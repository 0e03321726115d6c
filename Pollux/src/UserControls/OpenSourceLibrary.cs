namespace Pollux.UserControls
{
	/// <summary>
	/// Describes one third-party component and the license it ships under.
	/// </summary>
	public class OpenSourceLibrary
	{
		public string Name { get; set; }
		public string ProjectUrl { get; set; }
		public string Author { get; set; }
		public string CopyrightNotice { get; set; }
		public LicenseType ProjectLicense { get; set; }
	}
}

namespace Pollux
{
	public enum LicenseType
	{
		MIT,
		APACHE,
		GPL20,
		GPL30,
        CPOL1020,
    }
}
