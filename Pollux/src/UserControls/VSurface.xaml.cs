/*
 * A surface control with no logic of its own; it loads its XAML and takes the base class's
 * translation.
 */
using System.Windows;
using System.Windows.Controls;
using Util;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaktionslogik für VSurface.xaml
    /// </summary>
    public partial class VSurface : UserControlBase
    {
        public VSurface()
        {
            InitializeComponent();
        }
    }
}
