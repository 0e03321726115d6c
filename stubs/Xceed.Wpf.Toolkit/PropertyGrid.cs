// Stand-in for the PropertyGrid of Xceed.Wpf.Toolkit (Extended WPF Toolkit) and its PropertyOrderAttribute, in plain WPF.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid")]

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>
    /// Position of a property in the grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// Lists the public properties of <see cref="SelectedObject"/> by PropertyOrder, each with its
    /// DisplayName and an editor bound two-way to it: a CheckBox for bool, a ComboBox for
    /// enums and a TextBox (numbers in the current culture) for the rest. The Description of the
    /// property being edited is shown below the list.
    /// </summary>
    public class PropertyGrid : UserControl
    {
        private readonly Grid mRows = new Grid { Margin = new Thickness(4) };
        private readonly TextBlock mDescription = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(6), MinHeight = 40 };
        private object mSelectedObject;

        public PropertyGrid()
        {
            mRows.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mRows.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var panel = new DockPanel();
            var description = new Border { BorderBrush = SystemColors.ControlDarkBrush, BorderThickness = new Thickness(0, 1, 0, 0), Child = mDescription };
            DockPanel.SetDock(description, Dock.Bottom);
            panel.Children.Add(description);
            panel.Children.Add(new ScrollViewer { Content = mRows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;
        }

        public object SelectedObject
        {
            get => mSelectedObject;
            set
            {
                mSelectedObject = value;
                BuildRows();
            }
        }

        private void BuildRows()
        {
            var properties = TypeDescriptor.GetProperties(mSelectedObject).Cast<PropertyDescriptor>()
                .OrderBy(p => ((PropertyOrderAttribute)p.Attributes[typeof(PropertyOrderAttribute)]).Order)
                .ThenBy(p => p.DisplayName);
            foreach (PropertyDescriptor property in properties)
            {
                int row = mRows.RowDefinitions.Count;
                mRows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var name = new TextBlock { Text = property.DisplayName, Margin = new Thickness(2, 4, 8, 4), VerticalAlignment = VerticalAlignment.Center };
                FrameworkElement editor = CreateEditor(property);
                editor.Margin = new Thickness(2);
                editor.GotKeyboardFocus += (s, e) => mDescription.Text = property.DisplayName + "\n" + property.Description;
                Grid.SetRow(name, row);
                Grid.SetRow(editor, row);
                Grid.SetColumn(editor, 1);
                mRows.Children.Add(name);
                mRows.Children.Add(editor);
            }
        }

        private FrameworkElement CreateEditor(PropertyDescriptor property)
        {
            var binding = new Binding(property.Name) { Source = mSelectedObject, ConverterCulture = CultureInfo.CurrentCulture };
            if (property.PropertyType == typeof(bool))
            {
                var checkBox = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, binding);
                return checkBox;
            }
            if (property.PropertyType.IsEnum)
            {
                // Distinct: an enum name that aliases another value would show twice.
                var comboBox = new ComboBox { ItemsSource = Enum.GetValues(property.PropertyType).Cast<object>().Distinct().ToList() };
                comboBox.SetBinding(Selector.SelectedItemProperty, binding);
                return comboBox;
            }
            var textBox = new TextBox();
            textBox.SetBinding(TextBox.TextProperty, binding);
            return textBox;
        }
    }
}
