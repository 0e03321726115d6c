/*
 * Keeps this symbol the same size on screen by scaling it by the inverse of the system zoom level.
 * The scale is set once at construction and again each time the view manager reports a change to
 * CurrentSystemZoomLevel.
 */
using System.ComponentModel;
using System.Windows.Media;
using Util;

namespace Pollux.UserControls
{
    public partial class LastSymbol : System.Windows.Controls.UserControl
    {
        public LastSymbol()
        {
            InitializeComponent();

            UpdateScaleTransform();
            // A weak handler, so the singleton does not keep a removed symbol alive.
            PropertyChangedEventManager.AddHandler(ViewManager.Instance, ViewManager_PropertyChanged, string.Empty);
        }

        private void ViewManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentSystemZoomLevel")
            {
                UpdateScaleTransform();
            }
        }

        private void UpdateScaleTransform()
        {
            // Scales by the inverse of the zoom: at zoom 2.0 the scale is 0.5, which undoes the
            // magnification the zoomed grid applies.
            ScaleTransform scale = new ScaleTransform(1 / ViewManager.Instance.CurrentSystemZoomLevel,
                                                      1 / ViewManager.Instance.CurrentSystemZoomLevel);

            this.RenderTransform = scale;
        }
    }
}
