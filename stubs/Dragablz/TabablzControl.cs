// Stand-in for Dragablz (TabablzControl, AddLocationHint): a plain TabControl without tab dragging.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://dragablz.net/winfx/xaml/dragablz", "Dragablz")]

namespace Dragablz
{
    public enum AddLocationHint { First, Last }

    public class TabablzControl : TabControl
    {
        /// <summary>
        /// Number of leading tabs that stay in place. This stand-in lets no tab be dragged, so all
        /// tabs keep their place whatever the count is.
        /// </summary>
        public int FixedHeaderCount { get; set; }

        /// <summary>
        /// Adds <paramref name="item"/> to the TabablzControl whose Items hold the tab item
        /// <paramref name="nearItem"/>: at the front for First, at the end for Last.
        /// </summary>
        public static void AddItem(object item, object nearItem, AddLocationHint addLocationHint)
        {
            var owner = ItemsControl.ItemsControlFromItemContainer(nearItem as DependencyObject) as TabablzControl;
            if (owner == null)
                throw new ArgumentException("The item is in no TabablzControl.", nameof(nearItem));
            owner.Items.Insert(addLocationHint == AddLocationHint.First ? 0 : owner.Items.Count, item);
        }
    }
}
