/*
 * Draws a beam symbol that keeps the same on-screen size at any system zoom: the control scales
 * itself by the inverse of ViewManager's CurrentSystemZoomLevel once at construction and again
 * whenever that property changes.
 */
using Util;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace Pollux.UserControls
{
    public partial class BalkenSymbol : UserControl
    {
        public BalkenSymbol()
        {
            InitializeComponent();

            UpdateScaleTransform();
            // A weak handler, so the singleton does not keep a removed symbol alive.
            PropertyChangedEventManager.AddHandler(ViewManager.Instance, ViewManager_PropertyChanged, string.Empty);
        }

        private void ViewManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentSystemZoomLevel")
                UpdateScaleTransform();
        }

        private void UpdateScaleTransform()
        {
            // The inverse scale cancels the canvas zoom; at zoom 2 the symbol is drawn at 0.5, so
            // it appears unscaled.
            var scaleTransform = new ScaleTransform(1 / ViewManager.Instance.CurrentSystemZoomLevel, 1 / ViewManager.Instance.CurrentSystemZoomLevel);
            RenderTransform = scaleTransform;
        }
    }
}
