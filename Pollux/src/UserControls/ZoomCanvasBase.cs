/*
 * A canvas zoomed through a layout scale transform, built once the control is initialized; Scale
 * clamps each new value to the view manager's zoom limits and writes it to both axes.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Pollux.UserControls
{
    using System;
    using System.Windows.Media;
    using System.Windows;
    using System.Windows.Controls;

    using global::Util;

    class ZoomCanvasBase : Canvas
    {
        public double Scale
        {
            get { return mScale; }
            set
            {
                if (value < ViewManager.Instance.MinZoomLevel)
                    value = ViewManager.Instance.MinZoomLevel;
                else if (value > ViewManager.Instance.MaxZoomLevel)
                    value = ViewManager.Instance.MaxZoomLevel;

                // Returning on an unchanged value skips reassigning the transform, so repeated
                // wheel steps past a limit do nothing.
                if (value == mScale)
                    return;

                mScale = value;

                mCanvasScaleTransform.ScaleX = mScale;
                mCanvasScaleTransform.ScaleY = mScale;
                // As a layout transform the scale changes the size used for measure and arrange,
                // which the enclosing scroll viewer sees as a new extent.
                this.LayoutTransform = mCanvasScaleTransform;
            }
        }

        private double mScale = 1.0;

        private ScaleTransform mCanvasScaleTransform;

        public ZoomCanvasBase()
        {
            this.Initialized += ZoomCanvasBase_Initialized;
        }

        void ZoomCanvasBase_Initialized(object sender, EventArgs e)
        {
            this.RenderTransformOrigin = new Point(0.5, 0.5);

            mCanvasScaleTransform = new ScaleTransform(1.0, 1.0);
            this.LayoutTransform = mCanvasScaleTransform;
        }
    }
}
