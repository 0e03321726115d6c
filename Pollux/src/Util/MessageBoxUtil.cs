using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Pollux.Util
{
    public static class MessageBoxUtil
    {
        /// <summary>
        /// Converts a GDI icon (e.g. SystemIcons.Warning) into a WPF ImageSource.
        /// </summary>
        public static ImageSource ToImageSource(Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
