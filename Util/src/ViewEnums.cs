namespace Util {
	/// <summary>Editing mode of the system view.</summary>
	public enum PBMode { View, SystemMode, SurfaceMode, HoleMode, NewSurfaceMode, EdgeMode }

	public enum ExpanderType { Projekt, Geometrie, Lastfall, LFK, Bemessung }

	/// <summary>Unlicensed is the default, so nothing passes a licence check by default.</summary>
	public enum PolluxLicenseType { Unlicensed, Subscription, Full }
}
