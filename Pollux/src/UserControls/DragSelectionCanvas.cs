using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Pollux.UserControls
{
    using System;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows;
    using System.Windows.Controls;

    using Util;

    class DragSelectionCanvas : Canvas
    {
        private Point mouseDragStart;
        
        private bool isMousePressed;
        
        private Rectangle SelectionRect;

        public DragSelectionCanvas()
        {
            this.Initialized += DragSelectionCanvas_Initialized;
        }

        /// <summary>
        /// Handlers and the rectangle are set up on Initialized rather than in the constructor,
        /// after XAML properties have been applied.
        /// </summary>
        void DragSelectionCanvas_Initialized(object sender, EventArgs e)
        {
            this.MouseLeftButtonDown += DragSelectionCanvas_MouseLeftButtonDown;
            this.MouseMove += DragSelectionCanvas_MouseMove;
            this.MouseLeftButtonUp += DragSelectionCanvas_MouseLeftButtonUp;

            // A transparent background makes the whole canvas area hit-testable, so mouse events
            // arrive even over empty space.
            Background = Brushes.Transparent;
            AddRectangle();
        }

        /// <summary>
        /// Processing event when mouse left button is pressed.
        /// </summary>
        private void DragSelectionCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // collect the mouse position at the time the left mouse button is pushed
            mouseDragStart = e.GetPosition(this);

            isMousePressed = true;
            // The release is received even outside the canvas.
            CaptureMouse();

            // set the selection rectangle's position at the mouse position
            SetLeft(SelectionRect, mouseDragStart.X);
            SetTop(SelectionRect, mouseDragStart.Y);
            SelectionRect.Width = 0.0;
            SelectionRect.Height = 0.0;
            SelectionRect.Visibility = Visibility.Visible;

            // Left unhandled so other listeners on the route still receive the press.
            e.Handled = false;
        }

        /// <summary>
        /// Processing event when mouse is pressed and mouse moves.
        /// </summary>
        private void DragSelectionCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // is left button pressed down?
            if (!isMousePressed)
                return;

            // get left, right, top and bottom values from drag rectangle
            Point p = e.GetPosition(this);
            // Min/Max normalise the rectangle so dragging left or upward still gives non-negative
            // width and height.
            double left = Math.Min(p.X, mouseDragStart.X);
            double top = Math.Min(p.Y, mouseDragStart.Y);
            double right = Math.Max(p.X, mouseDragStart.X);
            double bottom = Math.Max(p.Y, mouseDragStart.Y);

            // update Selection Rectangle
            SetLeft(SelectionRect, left);
            SetTop(SelectionRect, top);
            SelectionRect.Width = right - left;
            SelectionRect.Height = bottom - top;
        }

        /// <summary>
        /// Processing event where left mouse button is released.
        /// </summary>
        private void DragSelectionCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release without a press on this canvas is no drag.
            if (!isMousePressed)
                return;

            // set to false (so moving mouse over canvas after selection has finished will not drag points)
            isMousePressed = false;
            ReleaseMouseCapture();

            // hide rect
            SelectionRect.Visibility = Visibility.Hidden;

            // get left, right, top and bottom values from drag rectangle
            Point p = e.GetPosition(this);
            // Bounds are recomputed from the release point, so the reported rectangle matches the
            // final mouse position even without a last MouseMove.
            double left = Math.Min(p.X, mouseDragStart.X);
            double top = Math.Min(p.Y, mouseDragStart.Y);
            double right = Math.Max(p.X, mouseDragStart.X);
            double bottom = Math.Max(p.Y, mouseDragStart.Y);

            // notify listeners about the finished drag selection
            PolluxEvents.Instance.RaiseOnDragSelectionFinishedEvent(this, left, top, right, bottom);
        }

        /// <summary>
        /// add a rectangle for selection
        /// </summary>
        private void AddRectangle()
		{
			// The initial position and size are placeholders; the rectangle starts collapsed and
			// is repositioned on every button press.
			SelectionRect = new Rectangle();
			SetLeft(SelectionRect, 100);
			SetTop(SelectionRect, 100);
            SelectionRect.Width = 100;
			SelectionRect.Height = 100;
			SelectionRect.Fill = Brushes.Teal;
			SelectionRect.Opacity = 0.3;
			SelectionRect.Stroke = Brushes.Teal;
			SelectionRect.StrokeThickness = 3;
			SelectionRect.Visibility = Visibility.Collapsed;
			Children.Add(SelectionRect);
		}
	}
}
