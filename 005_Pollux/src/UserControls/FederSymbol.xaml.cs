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
            // Subscribing to the singleton keeps this control referenced for the lifetime of the
            // ViewManager.
            ViewManager.Instance.PropertyChanged += ViewManager_PropertyChanged;
        }

        private void ViewManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentSystemZoomLevel")
                UpdateScaleTransform();
        }

        /// <summary>
        /// Inverse zoom scale keeps the spring the same screen size at any canvas zoom. For
        /// example, zoom 4 gives 0.25.
        /// </summary>
        private void UpdateScaleTransform()
        {
            var scaleTransform = new ScaleTransform(1 / ViewManager.Instance.CurrentSystemZoomLevel, 1 / ViewManager.Instance.CurrentSystemZoomLevel);
            RenderTransform = scaleTransform;
        }
    }
}
