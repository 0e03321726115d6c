/*
 * Base class for the model controls; each new instance is shifted by the view manager's
 * translation as read when it is built.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Util;

namespace Pollux.UserControls
{
    public class UserControlBase : ContentControl
    {
        public UserControlBase()
        {
            this.RenderTransform = new TranslateTransform(ViewManager.Instance.VisualTranslateX, ViewManager.Instance.VisualTranslateY);
        }
    }
}
