/*
 * Shows a spring symbol whose size on screen stays fixed while the system view zooms, by setting
 * its RenderTransform to one over CurrentSystemZoomLevel at construction and on each change notice
 * for that property.
 */
using Util;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace Pollux.UserControls
{
    public partial class FederSymbol : UserControl
    {
        public FederSymbol()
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
            // Both axes get the same factor, so a zoom of 4 yields 0.25 and the symbol's
            // proportions hold.
            var scaleTransform = new ScaleTransform(1 / ViewManager.Instance.CurrentSystemZoomLevel, 1 / ViewManager.Instance.CurrentSystemZoomLevel);
            RenderTransform = scaleTransform;
        }
    }
}
