using DataModel;
using Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace Pollux.UserControls
{
    public partial class LagerSymbol : UserControl
    {
        private Lager mActiveLager;

        public Lager ActiveLager
        {
            get { return mActiveLager; }
            set
            {
                // The old model's handler is detached first, so a replaced Lager no longer drives
                // this symbol. The handler is weak, so the Lager does not keep a removed symbol
                // alive.
                if (mActiveLager != value)
                {
                    if (mActiveLager != null)
                        PropertyChangedEventManager.RemoveHandler(mActiveLager, mActiveLager_PropertyChanged, string.Empty);
                    mActiveLager = value;
                    // Assigning null here throws, because value is dereferenced without a check.
                    PropertyChangedEventManager.AddHandler(mActiveLager, mActiveLager_PropertyChanged, string.Empty);
                    UpdateBearingFlags();
                }
            }
        }

        private void mActiveLager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateBearingFlags();
        }

        public LagerSymbol()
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

        /// <summary>
        /// The inverse of the system zoom keeps the symbol at a constant screen size.
        /// </summary>
        private void UpdateScaleTransform()
        {
            var scaleTransform = new ScaleTransform(1 / ViewManager.Instance.CurrentSystemZoomLevel, 1 / ViewManager.Instance.CurrentSystemZoomLevel);
            RenderTransform = scaleTransform;
        }

        /// <summary>
        /// Recolours the Dw, Ru and Rv dots from mActiveLager. Each flag that is set gives a filled black
        /// circle, otherwise a white circle with a gray outline. It requires mActiveLager to be
        /// non-null.
        /// </summary>
        private void UpdateBearingFlags()
        {
            LagerDw.Fill = mActiveLager.Dw ? Brushes.Black : Brushes.White;
            LagerRu.Fill = mActiveLager.Ru ? Brushes.Black : Brushes.White;
            LagerRv.Fill = mActiveLager.Rv ? Brushes.Black : Brushes.White;

            LagerDw.Stroke = mActiveLager.Dw ? Brushes.Black : Brushes.Gray;
            LagerRu.Stroke = mActiveLager.Ru ? Brushes.Black : Brushes.Gray;
            LagerRv.Stroke = mActiveLager.Rv ? Brushes.Black : Brushes.Gray;
        }
    }
}
