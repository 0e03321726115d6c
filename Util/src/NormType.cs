namespace Util {
	/// <summary>
	/// Design code. The UI offers EUROCODE, NAD and NAO; FEAnalyzer branches on EC2_allgemein, OE and SIA.
	/// Names are stored in save files and settings, so every name must stay parseable.
	/// </summary>
	public enum NormType {
		EUROCODE,
		NAD,
		NAO,
		Eurocode21 = EUROCODE,
		EC2_allgemein = NAD,
		OE = NAO,
		// EC2_allgemein holds the German-annex formulas and OE is the Austrian annex; the general Eurocode takes SIA's
		// branch (EN-recommended v_min 0.035 k^1.5 √fck, fixed cot θ 1.67 within EN's 1..2.5), the only one left apart from them.
		SIA = EUROCODE
	}
}
