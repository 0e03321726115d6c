/*
 * Hosts a zoomable canvas in a scroll viewer. The mouse wheel changes the canvas scale and a
 * middle-button drag pans the view. When a zoom changes the scroll extent, ScrollChanged corrects
 * the offsets so the point under the mouse, or else the viewport center, stays where it was. The
 * wheel handler records these anchor points in canvas coordinates, and the layout change it causes
 * then triggers ScrollChanged, which reads them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Util;

namespace Pollux.UserControls
{
    public partial class MyZoomControl : UserControl
    {
        /// <summary>
        /// Canvas point at the viewport center after the latest wheel step; it is never cleared, so
        /// it is the fallback anchor for any later extent change.
        /// </summary>
        private Point? lastCenterPositionOnTarget;
        /// <summary>
        /// Canvas point under the mouse at the old zoom; the next ScrollChanged that qualifies uses
        /// it and then clears it.
        /// </summary>
        private Point? lastMousePositionOnTarget;
        /// <summary>
        /// Non-null only while a middle-button drag is active.
        /// </summary>
        private Point? lastDragPoint;

        public MyZoomControl()
        {
            InitializeComponent();
        }

        private void ZScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (lastDragPoint.HasValue)
            {
                Point posNow = e.GetPosition(ZScrollViewer);

                // The content follows the mouse, so the offsets move against the delta: dragging
                // 30 px to the right lowers HorizontalOffset by 30.
                double dX = posNow.X - lastDragPoint.Value.X;
                double dY = posNow.Y - lastDragPoint.Value.Y;

                lastDragPoint = posNow;

                ZScrollViewer.ScrollToHorizontalOffset(ZScrollViewer.HorizontalOffset - dX);
                ZScrollViewer.ScrollToVerticalOffset(ZScrollViewer.VerticalOffset - dY);
            }
        }

        private void ZScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Must be read before Scale changes, while it still names the point under the cursor
            // at the old zoom.
            lastMousePositionOnTarget = Mouse.GetPosition(ZCanvas);

            // The scale changes in steps of 0.2; MyZoomGrid.Scale ignores values outside the zoom
            // limits, so at a limit the wheel does nothing.
            if (e.Delta > 0) { ZCanvas.Scale += 0.20; }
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
                // viewer during a drag.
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
            lastDragPoint = null;
        }

        /// <summary>
        /// Performs the same reset as the preview handler, so the drag ends even if only one of the
        /// two handlers runs.
        /// </summary>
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
            // Only an extent change with an unchanged viewport is treated as a zoom; resizes
            // change the viewport and are skipped.
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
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

                        // Converts canvas units to scroll units; this is roughly the scale.
                        // Example: at zoom 1.0 to 1.2, the anchor at canvas x 100 now reads 83.3,
                        // so dX is -16.7; multiplied by 1.2 that is -20, so the offset grows by 20
                        // and x 100 is back under the cursor.
                        double multiplicatorX = e.ExtentWidth / ZCanvas.ActualWidth;
                        double multiplicatorY = e.ExtentHeight / ZCanvas.ActualHeight;

                        double newOffsetX = ZScrollViewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                        double newOffsetY = ZScrollViewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

                        // A NaN offset is not scrolled to, so the correction is dropped.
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
            // The canvas is never smaller than the size the view manager requires, and it fills
            // the viewer when the viewer is larger.
            ZCanvas.Width = Math.Max(ViewManager.Instance.RequiredCanvasSize.Width, e.NewSize.Width);
            ZCanvas.Height = Math.Max(ViewManager.Instance.RequiredCanvasSize.Height, e.NewSize.Height);
        }
    }
}
