namespace Util {
	public enum BeamInputMode { Graphical, Free }

	/// <summary>Balken = plain beam, UZ = plate on top, UeZ = plate below.</summary>
	public enum BeamType { Balken, UZ, UeZ }

	public enum Drehung { Typ1, Typ2, DrehungIstNull, DrehungOneEighty }

	public enum BewehrungsLage { Unten, Oben }

	public enum BewehrungsRichtung { X, Y }

	/// <summary>Field = sagging moment (bottom tension), Support = hogging moment (top tension).</summary>
	public enum BeamValueType { Field, Support }

	/// <summary>
	/// Tension side of a beam value, the same values as BeamValueType (FEBeamValue.Type is compared with both).
	/// </summary>
	public static class TensionType {
		public const BeamValueType Bottom = BeamValueType.Field;
		public const BeamValueType Top = BeamValueType.Support;
	}
}
