using System;
using Util;

namespace Pollux.Util
{
    /// <summary>
    /// Programmweite Ereignisse
    /// </summary>
    public class PolluxEvents
    {
        public static PolluxEvents Instance { get; } = new PolluxEvents();

        /// <summary>
        /// Raised when a rubber-band selection ends; the corners are in pixels of the drag canvas.
        /// </summary>
        public event EventHandler<PolluxEventArgs> OnDragSelectionFinished;

        public void RaiseOnDragSelectionFinishedEvent(object sender, double left, double top, double right, double bottom)
        {
            OnDragSelectionFinished?.Invoke(sender, new PolluxEventArgs { X1 = left, Y1 = top, X2 = right, Y2 = bottom });
        }
    }
}
