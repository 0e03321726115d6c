using System.Windows;
using System.Windows.Media;

namespace Pollux.Util
{
    public static class MyVisualTreeHelper
    {
        /// <summary>
        /// Walks up the visual tree and returns the first ancestor of type T, or null if there is
        /// none.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
