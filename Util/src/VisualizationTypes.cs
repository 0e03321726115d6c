namespace Util {
	// The UI and the libraries spell these differently; aliases give both names one value, so the value the UI sets
	// reaches the branch the library tests.

	/// <summary>Graphik draws the bearing line pattern, Symbol the support symbols.</summary>
	public enum BearingVisualizationType { Graphik, Symbol, None, BearingLoadPattern = Graphik, Supports = Symbol }

	/// <summary>Filling = opaque heatmap, Vector = heatmap half transparent with vectors, Ghost = vectors only.</summary>
	public enum ResultVisualizationType { Filling, Vector, Ghost, Average, VectorField, Heatmap = Filling, Both = Vector, Vectors = Ghost }

	/// <summary>Display of support reaction values along the edges.</summary>
	public enum SupportImageValueDisplayType { InPlace, OnlyMinMax, Mean, FromTipToTip = InPlace, Value = InPlace, MinMaxValues = OnlyMinMax, OnlyAverageValues = Mean }

	public enum LoadVisualizationType { Graphic, Icon, None, Arrows, Unscaled }

	/// <summary>The result text sizes; Smaller, Larger and Larger2 (50 %, 125 %, 150 %) share the next sizes the result view knows.</summary>
	public enum FontsizeLevel { VerySmall, Smallest, Small, Medium, Large, Largest, Smaller = Small, Larger = Large, Larger2 = Largest }

	/// <summary>Reaction component: Z the vertical force, X the moment about x (the UI labels y and Verschiebung as force).</summary>
	public enum AxisType { Z, X, Verschiebung = Z, y = Z, XAxis = X }
}
