using System;

namespace Util {
	/// <summary>
	/// The two corners (X1, Y1) and (X2, Y2) of a finished drag selection, in pixels of the drag canvas.
	/// </summary>
	public class PolluxEventArgs : EventArgs {
		public double X1, Y1, X2, Y2;
	}
}
