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
            // The handler ties this control to the singleton and is never removed.
            ViewManager.Instance.PropertyChanged += ViewManager_PropertyChanged;
        }

        private void ViewManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentSystemZoomLevel")
                UpdateScaleTransform();
        }

        /// <summary>
        /// Scaling by the inverse zoom keeps the symbol the same on-screen size. At zoom 2 the
        /// scale is 0.5. A zoom of zero would give an infinite scale.
        /// </summary>
        private void UpdateScaleTransform()
        {
            var scaleTransform = new ScaleTransform(1 / ViewManager.Instance.CurrentSystemZoomLevel, 1 / ViewManager.Instance.CurrentSystemZoomLevel);
            RenderTransform = scaleTransform;
        }
    }
}
