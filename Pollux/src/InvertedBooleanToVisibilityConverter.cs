/*
 * Turns a boolean into a Visibility the opposite way round: true collapses the element and false
 * shows it. Null and non-boolean input count as false and therefore give Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pollux
{
    public sealed class InvertedBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool boolValue = false;
            bool isVisible = false;
            if (value is bool)
            {
                boolValue = (bool)value;
            }
            else if (value is bool?)
            {
                bool? nullable = (bool?)value;
                boolValue = nullable.HasValue ? nullable.Value : false;
            }

            isVisible = !boolValue;

            if (isVisible)
            {
                return Visibility.Visible;
            }
            else
            {
                // Collapsed rather than Hidden, so the hidden element takes no layout space.
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Back-conversion gives false only for Visible; Collapsed, Hidden or any
            // non-Visibility value give true.
            return !(value is Visibility && (Visibility)value == Visibility.Visible);
        }
    }
}
