/*
 * Provides a zoomable drawing canvas that applies its zoom as a LayoutTransform, keeps it in step
 * with either the system or the result zoom level of ViewManager, reports the mouse position in
 * model coordinates and paints an optional tiled background grid. Setup happens in the Initialized
 * handler, which creates the shared ScaleTransform, subscribes to ViewManager and GlobalSettings,
 * hooks mouse movement and builds the background; the Scale setter relies on that transform
 * existing. Zoom changes flow both ways: setting Scale writes to ViewManager, and ViewManager
 * changes set Scale.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using Util;
using NuGet;

namespace Pollux.UserControls
{
    class MyZoomCanvas : Canvas
    {
        public bool IsSystemCanvas
        {
            get { return (bool)GetValue(IsSystemCanvasProperty); }
            set { SetValue(IsSystemCanvasProperty, value); }
        }

        /// <summary>
        /// Chooses which ViewManager zoom level this canvas follows and updates: true for the
        /// system view, false (the default) for the result view.
        /// </summary>
        public static readonly DependencyProperty IsSystemCanvasProperty =
            DependencyProperty.Register("IsSystemCanvas", typeof(bool), typeof(MyZoomCanvas), new PropertyMetadata(false));

        double mScale = 1;
        /// <summary>
        /// Clamps the requested zoom into ViewManager's MinZoomLevel to MaxZoomLevel range before
        /// comparing; with limits of 0.1 and 10, a request of 20 becomes 10, and a second request
        /// of 20 then returns early as unchanged.
        /// </summary>
        public double Scale
        {
            get { return mScale; }
            set
            {
                if (value < ViewManager.Instance.MinZoomLevel)
                    value = ViewManager.Instance.MinZoomLevel;
                else if (value > ViewManager.Instance.MaxZoomLevel)
                    value = ViewManager.Instance.MaxZoomLevel;

                if (value == mScale)
                    return;

                mScale = value;
                mCanvasScaleTransform.ScaleX = mScale;
                mCanvasScaleTransform.ScaleY = mScale;

                LayoutTransform = mCanvasScaleTransform;

                // The zoom is pushed to the matching ViewManager property only when it differs.
                // The echo back through ViewManager_PropertyChanged then hits the equality return,
                // which stops the loop.
                if (IsSystemCanvas)
                {
                    if (mScale != ViewManager.Instance.CurrentSystemZoomLevel)
                        ViewManager.Instance.CurrentSystemZoomLevel = mScale;
                }
                else
                {
                    if (mScale != ViewManager.Instance.CurrentResultZoomLevel)
                        ViewManager.Instance.CurrentResultZoomLevel = mScale;
                }
            }
        }



        /// <summary>
        /// Created in the Initialized handler, so Scale must not be set before that event has run.
        /// </summary>
        ScaleTransform mCanvasScaleTransform;

        public MyZoomCanvas()
        {
            Initialized += MyZoomCanvas_Initialized;
        }

        private void MyZoomCanvas_Initialized(object sender, EventArgs e)
        {
            RenderTransformOrigin = new Point(0.5, 0.5);
            mCanvasScaleTransform = new ScaleTransform(1, 1);
            LayoutTransform = mCanvasScaleTransform;
            GlobalSettings.Instance.PropertyChanged += GlobalSettings_PropertyChanged;
            ViewManager.Instance.PropertyChanged += ViewManager_PropertyChanged;

            this.MouseMove += MyZoomCanvas_MouseMove;

            SetupBackground();

        }

        /// <summary>
        /// GetPosition relative to the canvas yields its local coordinates, before the zoom
        /// transform, so only translation and ScaleFactor are undone; with X 250, VisualTranslateX
        /// 50 and ScaleFactor 100 the cursor X becomes 2.0.
        /// </summary>
        private void MyZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            Point canvasPos = e.GetPosition(this);

            double xCG = canvasPos.X;
            double yCG = canvasPos.Y;

            xCG -= ViewManager.Instance.VisualTranslateX;
            yCG -= ViewManager.Instance.VisualTranslateY;

            xCG /= ViewManager.Instance.ScaleFactor;
            yCG /= ViewManager.Instance.ScaleFactor;

            xCG = Math.Round(xCG, 1);
            yCG = Math.Round(yCG, 1);

            Point newCursorPosition = new Point(xCG, yCG);

            ViewManager.Instance.CursorPosition = newCursorPosition;

        }

        /// <summary>
        /// Each canvas hears both zoom properties but follows only the one matching IsSystemCanvas.
        /// </summary>
        private void ViewManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentSystemZoomLevel")
                if (IsSystemCanvas)
                    Scale = ViewManager.Instance.CurrentSystemZoomLevel;
            if (e.PropertyName == "CurrentResultZoomLevel")
                if (!IsSystemCanvas)
                    Scale = ViewManager.Instance.CurrentResultZoomLevel;
        }

        private void GlobalSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BackgroundGridSize" ||
                e.PropertyName == "IsBackgroundGridVisible")
            {
                SetupBackground();
            }
        }

        private void SetupBackground()
        {
            // Tile edge in canvas units is the grid size times ScaleFactor, so a grid size of 0.5
            // at ScaleFactor 100 gives tiles 50 units wide.
            double size = GlobalSettings.Instance.BackgroundGridSize * ViewManager.Instance.ScaleFactor;
            VisualBrush vBrush = new VisualBrush()
            {
                Viewport = new Rect(-0.3, -0.3, size, size),
                ViewportUnits = BrushMappingMode.Absolute,
                TileMode = TileMode.Tile,
                Stretch = Stretch.Fill
            };
            Grid gridOnCanvas = new Grid()
            {
                Width = 9999,
                Height = 9999,
            };

            gridOnCanvas.Children.Add(new Rectangle()
            {
                Width = 1,
                Height = 0.03,
                Fill = new SolidColorBrush(Colors.LightGray),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            });

            gridOnCanvas.Children.Add(new Rectangle()
            {
                Height = 1,
                Width = 0.03,
                Fill = new SolidColorBrush(Colors.LightGray),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            });

            vBrush.Visual = gridOnCanvas;
            Background = vBrush;

            // A hidden grid keeps the rebuilt brush and only sets its opacity to zero.
            if (!GlobalSettings.Instance.IsBackgroundGridVisible)
            {
                Background.Opacity = 0;
                return;
            }
            Background.Opacity = 1;
        }
    }
}
