// Stand-in for Dragablz (TabablzControl, AddLocationHint): a plain TabControl without tab dragging.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://dragablz.net/winfx/xaml/dragablz", "Dragablz")]

namespace Dragablz
{
    public enum AddLocationHint { First }

    public class TabablzControl : TabControl
    {
        /// <summary>
        /// Number of leading tabs that stay in place. This stand-in lets no tab be dragged, so all
        /// tabs keep their place whatever the count is.
        /// </summary>
        public int FixedHeaderCount { get; set; }

        /// <summary>
        /// Adds <paramref name="item"/> at the front of the TabablzControl whose Items hold the tab
        /// item <paramref name="nearItem"/>.
        /// </summary>
        public static void AddItem(object item, object nearItem, AddLocationHint addLocationHint)
        {
            ItemsControl.ItemsControlFromItemContainer((DependencyObject)nearItem).Items.Insert(0, item);
        }
    }
}
