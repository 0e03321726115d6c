/*
 * Pairs a scroll viewer with a zoomable canvas. Wheel steps rescale the canvas and a middle-button
 * drag pans the view. When a zoom changes the scroll extent, the offsets are corrected so the
 * point under the mouse, or else the viewport center, stays in place. The wheel handler stores
 * these anchors in canvas coordinates and ScrollChanged uses them, so the wheel step must come
 * before the layout change it causes. The canvas size follows the viewer size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Util;

namespace Pollux.UserControls
{
    public partial class ZoomGridControl : UserControl
    {
        /// <summary>
        /// Viewport center in canvas coordinates after the latest wheel step; it is kept, so it
        /// anchors any later zoom-driven extent change that has no mouse anchor.
        /// </summary>
        private Point? lastCenterPositionOnTarget;
        /// <summary>
        /// Mouse point on the canvas at the old zoom; cleared once ScrollChanged uses it.
        /// </summary>
        private Point? lastMousePositionOnTarget;
        /// <summary>
        /// Set only during a middle-button drag; MouseMove ignores movement while it is null.
        /// </summary>
        private Point? lastDragPoint;

        public ZoomGridControl()
        {
            InitializeComponent();
        }

        private void ZScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (lastDragPoint.HasValue)
            {
                Point posNow = e.GetPosition(ZScrollViewer);

                double dX = posNow.X - lastDragPoint.Value.X;
                double dY = posNow.Y - lastDragPoint.Value.Y;

                lastDragPoint = posNow;

                // The offsets move against the mouse delta so the content follows the cursor.
                ZScrollViewer.ScrollToHorizontalOffset(ZScrollViewer.HorizontalOffset - dX);
                ZScrollViewer.ScrollToVerticalOffset(ZScrollViewer.VerticalOffset - dY);
            }
        }

        private void ZScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            lastMousePositionOnTarget = Mouse.GetPosition(ZCanvas);

            // Zooming in adds 0.1 and zooming out subtracts 0.2, so one notch in and then one out
            // lands 0.1 below the start: 1.0 becomes 1.1, then 0.9.
            if (e.Delta > 0) { ZCanvas.Scale += 0.1; }
            if (e.Delta < 0) { ZCanvas.Scale -= 0.20; }

            Point centerOfViewport = new Point(ZScrollViewer.ViewportWidth / 2, ZScrollViewer.ViewportHeight / 2);
            lastCenterPositionOnTarget = ZScrollViewer.TranslatePoint(centerOfViewport, ZCanvas);

            e.Handled = true;
        }

        private void ZScrollViewer_PreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Middle)
            {
                return;
            }

            Point posNow = e.GetPosition(ZScrollViewer);

            if (posNow.X <= ZScrollViewer.ViewportWidth && posNow.Y < ZScrollViewer.ViewportHeight) //make sure we still can use the scrollbars
            {
                ZScrollViewer.Cursor = Cursors.SizeAll;
                lastDragPoint = posNow;
                // Capture keeps move and release events arriving while the cursor is outside the
                // viewer.
                Mouse.Capture(ZScrollViewer);
            }
        }

        private void ZScrollViewer_PreviewMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Middle)
            {
                return;
            }

            ZScrollViewer.Cursor = Cursors.Arrow;
            ZScrollViewer.ReleaseMouseCapture();
            // Clearing the point stops panning in MouseMove.
            lastDragPoint = null;
        }

        private void ZScrollViewer_MouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Middle)
            {
                return;
            }

            ZScrollViewer.Cursor = Cursors.Arrow;
            ZScrollViewer.ReleaseMouseCapture();
            lastDragPoint = null;
        }

        private void ZScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                // A changed extent with an unchanged viewport means a zoom; resizes change the
                // viewport and are left alone.
                if (e.ViewportHeightChange == 0 && e.ViewportWidthChange == 0)
                {
                    Point? targetBefore = null;
                    Point? targetNow = null;

                    if (!lastMousePositionOnTarget.HasValue)
                    {
                        if (lastCenterPositionOnTarget.HasValue)
                        {
                            Point centerOfViewport = new Point(ZScrollViewer.ViewportWidth / 2, ZScrollViewer.ViewportHeight / 2);
                            Point centerOfTargetNow = ZScrollViewer.TranslatePoint(centerOfViewport, ZCanvas);

                            targetBefore = lastCenterPositionOnTarget;
                            targetNow = centerOfTargetNow;
                        }
                    }
                    else
                    {
                        targetBefore = lastMousePositionOnTarget;
                        targetNow = Mouse.GetPosition(ZCanvas);
                        lastMousePositionOnTarget = null;
                    }

                    if (targetBefore.HasValue)
                    {
                        double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                        double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                        // Converts canvas units to scroll units using the explicit Width that
                        // SizeChanged sets. Example: at zoom 1.0 to 1.1, the anchor at canvas x
                        // 110 now reads 100, so dX is -10; at a ratio near 1.1 the offset grows by
                        // 11, which puts x 110 back under the mouse.
                        double multiplicatorX = e.ExtentWidth / ZCanvas.Width;
                        double multiplicatorY = e.ExtentHeight / ZCanvas.Height;

                        double newOffsetX = ZScrollViewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                        double newOffsetY = ZScrollViewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

                        // A NaN offset is not scrolled to; the correction is skipped.
                        if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                        {
                            return;
                        }

                        ZScrollViewer.ScrollToHorizontalOffset(newOffsetX);
                        ZScrollViewer.ScrollToVerticalOffset(newOffsetY);
                    }
                }
            }
        }

        private void ZScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The canvas is the viewer size less 45 units on each axis: for example, an 800×600
            // viewer gives a 755×555 canvas.
            ZCanvas.Width = e.NewSize.Width - 45;
            ZCanvas.Height = e.NewSize.Height - 45;
        }
    }
}
