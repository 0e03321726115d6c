/*
 * Lets the user pan ZCanvas inside ZScrollViewer by dragging with the middle button and zoom it
 * with the wheel. The wheel handler remembers the mouse position on the canvas, changes Scale and
 * resizes the canvas from the size recorded at load; the resulting extent change raises
 * ScrollChanged, which moves the scroll offsets so that remembered point ends up under the mouse
 * again. Middle-button down records a drag point and captures the mouse, each move scrolls by the
 * delta, and release clears the point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pollux.UserControls
{
	using System;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for ZoomControlBase.xaml
	/// </summary>
	public partial class ZoomControlBase : UserControl
	{
		/// <summary>
		/// Viewport centre in canvas coordinates, taken at each wheel zoom; ScrollChanged falls
		/// back to it only when no mouse position is pending.
		/// </summary>
		private Nullable<Point> lastCenterPositionOnTarget;

		/// <summary>
		/// Canvas point under the mouse before a wheel zoom, used once and cleared by the next
		/// extent change.
		/// </summary>
		private Nullable<Point> lastMousePositionOnTarget;

		/// <summary>
		/// Set only while a middle-button drag runs; its presence is what makes MouseMove pan.
		/// </summary>
		private Nullable<Point> lastDragPoint;

		/// <summary>
		/// Canvas size at load, the base Scale multiplies.
		/// </summary>
		private double originalWidth;

		private double originalHeight;

		public ZoomControlBase()
		{
			// activate gui
			InitializeComponent();
		}

		private void ZScrollViewer_MouseMove(object sender, MouseEventArgs e)
		{
			// drag canvas with center mouse button
			if (this.lastDragPoint.HasValue)
			{
				Point posNow = e.GetPosition(ZScrollViewer);

				// With drag point (100,50) and mouse at (110,45), dX is 10 and dY is -5, so the
				// offsets become 10 lower and 5 higher and the content follows the mouse.
				double dX = posNow.X - this.lastDragPoint.Value.X;
				double dY = posNow.Y - this.lastDragPoint.Value.Y;

				this.lastDragPoint = posNow;

				ZScrollViewer.ScrollToHorizontalOffset(ZScrollViewer.HorizontalOffset - dX);
				ZScrollViewer.ScrollToVerticalOffset(ZScrollViewer.VerticalOffset - dY);
			}
		}

		private void ZScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			lastMousePositionOnTarget = Mouse.GetPosition(ZCanvas);

			// A zero delta changes nothing; the Scale setter clamps each 0.2 step.
			if (e.Delta > 0)
			{
				ZCanvas.Scale += 0.2;
			}
			if (e.Delta < 0)
			{
				ZCanvas.Scale -= 0.2;
			}

			Point centerOfViewport = new Point(ZScrollViewer.ViewportWidth / 2,
											   ZScrollViewer.ViewportHeight / 2);

			lastCenterPositionOnTarget = ZScrollViewer.TranslatePoint(centerOfViewport, ZCanvas);

			// With an original width of 800 and Scale 1.2 the canvas becomes 960 wide.
			ZCanvas.Width = originalWidth * ZCanvas.Scale;
			ZCanvas.Height = originalHeight * ZCanvas.Scale;

			e.Handled = true;
		}

		/// <summary>
		/// drag canvas with center mouse button
		/// </summary>
		private void ZScrollViewer_PreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Middle)
				return;

			Point posNow = e.GetPosition(ZScrollViewer);

			// The drag starts only for presses inside the viewport area.
			if (posNow.X <= ZScrollViewer.ViewportWidth && posNow.Y < ZScrollViewer.ViewportHeight)
			{
				ZScrollViewer.Cursor = Cursors.SizeAll;
				this.lastDragPoint = posNow;

				Mouse.Capture(ZScrollViewer);
			}
		}

		/// <summary>
		/// drag canvas with center mouse button
		/// </summary>
		private void ZScrollViewer_PreviewMouseButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Middle)
				return;

			ZScrollViewer.Cursor = Cursors.Arrow;
			ZScrollViewer.ReleaseMouseCapture();
			this.lastDragPoint = null;
		}

		void ZScrollViewer_MouseButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Middle)
				return;

			ZScrollViewer.Cursor = Cursors.Arrow;
			ZScrollViewer.ReleaseMouseCapture();

			this.lastDragPoint = null;
		}

		private void ZScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
			{
				// Reacting only when the extent changed but the viewport did not limits this to
				// zoom steps, not window resizes.
				if (e.ViewportHeightChange == 0 && e.ViewportWidthChange == 0)
				{
					Point? targetBefore = null;
					Point? targetNow = null;

					if (!this.lastMousePositionOnTarget.HasValue)
					{
						if (this.lastCenterPositionOnTarget.HasValue)
						{
							Point centerOfViewport = new Point(ZScrollViewer.ViewportWidth / 2,
															   ZScrollViewer.ViewportHeight / 2);
							Point centerOfTargetNow =
								ZScrollViewer.TranslatePoint(centerOfViewport, ZCanvas);

							targetBefore = lastCenterPositionOnTarget;
							targetNow = centerOfTargetNow;
						}
					}
					else
					{
						targetBefore = this.lastMousePositionOnTarget;
						targetNow = Mouse.GetPosition(ZCanvas);

						lastMousePositionOnTarget = null;
					}

					if (targetBefore.HasValue)
					{
						double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
						double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

						// Converts canvas pixels to extent units: extent 960 over actual width 800
						// gives 1.2, so a 10-pixel drift shifts the offset by 12.
						double multiplicatorX = e.ExtentWidth / this.ZCanvas.ActualWidth;
						double multiplicatorY = e.ExtentHeight / this.ZCanvas.ActualHeight;

						double newOffsetX = ZScrollViewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
						double newOffsetY = ZScrollViewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

						// A zero ActualWidth or ActualHeight makes the ratio NaN.
						if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
							return;

						ZScrollViewer.ScrollToHorizontalOffset(newOffsetX);
						ZScrollViewer.ScrollToVerticalOffset(newOffsetY);
					}
				}
			}
		}

		void ZScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// The canvas starts exactly as large as the viewer.
			ZCanvas.Width = ZScrollViewer.ActualWidth;
			ZCanvas.Height = ZScrollViewer.ActualHeight;
			
			originalWidth = ZCanvas.Width;
			originalHeight = ZCanvas.Height;
		}
	}
}
