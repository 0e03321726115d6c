/*
 * A grid that zooms through a layout transform, so its measured size, and with it the enclosing
 * scroll extent, grows with the scale. Each accepted scale is published to the view manager as the
 * system zoom level. The grid also paints a tiled background of grid lines sized from the global
 * settings, and rebuilds it when those settings change.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Util;

namespace Pollux.UserControls
{
    class MyZoomGrid : Grid
    {

        public double Scale
        {
            get
            {
                return mScale;
            }
            set
            {
                // Out-of-range values are ignored, not clamped, so the scale keeps its last valid
                // value.
                if (value < ViewManager.Instance.MinZoomLevel || value > ViewManager.Instance.MaxZoomLevel)
                    return;

                mScale = value;
                mCanvasScaleTransform.ScaleX = mScale;
                mCanvasScaleTransform.ScaleY = mScale;

                this.LayoutTransform = mCanvasScaleTransform;
                // LastSymbol listens for this property to counter-scale itself.
                ViewManager.Instance.CurrentSystemZoomLevel = mScale;
            }
        }

        public MyZoomGrid()
        {
            Margin = new Thickness(10);
            this.RenderTransformOrigin = new Point(0.5, 0.5);
            mCanvasScaleTransform = new ScaleTransform(1, 1);
            this.LayoutTransform = mCanvasScaleTransform;

            // One auto-sized row and one auto-sized column, so the grid takes the size of its
            // content.
            RowDefinition rowDefinition = new RowDefinition();
            rowDefinition.Height = GridLength.Auto;
            ColumnDefinition colDef = new ColumnDefinition();
            colDef.Width = GridLength.Auto;

            ColumnDefinitions.Add(colDef);
            RowDefinitions.Add(rowDefinition);
            SetupBackground();
            // Rebuilds the grid background whenever the grid size or visibility setting changes;
            // weakly, so the settings do not keep a grid alive after its view is gone.
            PropertyChangedEventManager.AddHandler(GlobalSettings.Instance, GlobalSettings_PropertyChanged, string.Empty);
        }

        private void GlobalSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BackgroundGridSize" || e.PropertyName == "IsBackgroundGridVisible")
            {
                SetupBackground();
            }
        }

        private void SetupBackground()
        {
            if (!GlobalSettings.Instance.IsBackgroundGridVisible)
            {
                // Hiding only fades the existing brush to transparent; showing the grid again
                // builds a new brush at full opacity.
                if (this.Background != null)
                    this.Background.Opacity = 0.0;
                return;
            }

            // Line spacing in absolute units: for example, a grid size of 10 at a scale factor of
            // 1.5 puts a line every 15 units.
            double dotDistance = GlobalSettings.Instance.BackgroundGridSize *
                                 ViewManager.Instance.ScaleFactor;

            var gridBrush = new VisualBrush
            {
                Viewport = new Rect(1.9, -0.1, dotDistance, dotDistance),
                ViewportUnits = BrushMappingMode.Absolute,
                TileMode = TileMode.Tile,
                Stretch = Stretch.Fill
            };

            Grid visual = new Grid { Width = 9999, Height = 9999 };

            // Thin strokes along the top and left edges of each tile; repeated by tiling, they
            // form the grid lines.
            visual.Children.Add(new System.Windows.Shapes.Rectangle() { Width = 1, Height = 0.03, Fill = new SolidColorBrush(Colors.LightGray), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top });

            visual.Children.Add(new System.Windows.Shapes.Rectangle() { Height = 1, Width = 0.03, Fill = new SolidColorBrush(Colors.LightGray), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top });

            gridBrush.Visual = visual;

            this.Background = gridBrush;
        }
        private double mScale = 1.0;
        private ScaleTransform mCanvasScaleTransform;
    }
}
