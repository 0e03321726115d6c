// Stand-in for the LiveCharts core (namespaces LiveCharts, LiveCharts.Defaults, LiveCharts.Configurations): values, series collection, legend location.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using LiveCharts.Wpf;

namespace LiveCharts
{
    /// <summary>
    /// The values of one series, read by the chart as numbers.
    /// </summary>
    public interface IChartValues : IEnumerable
    {
    }

    public class ChartValues<T> : List<T>, IChartValues
    {
        public ChartValues(IEnumerable<T> values) : base(values)
        {
        }
    }

    /// <summary>
    /// One plotted point, handed to <see cref="LineSeries.LabelPoint"/>.
    /// </summary>
    public class ChartPoint
    {
        public double Y { get; set; }
    }

    public class SeriesCollection : List<LineSeries>
    {
    }

    public enum LegendLocation { Top, Right }
}

namespace LiveCharts.Defaults
{
    /// <summary>
    /// Line colours for series that set no Stroke, taken in turn by series index.
    /// </summary>
    internal static class DefaultPalette
    {
        private static readonly Brush[] mBrushes = { Brushes.SteelBlue, Brushes.IndianRed, Brushes.SeaGreen, Brushes.DarkOrange, Brushes.MediumPurple };

        public static Brush Get(int index)
        {
            return mBrushes[index % mBrushes.Length];
        }
    }
}

namespace LiveCharts.Configurations
{
    /// <summary>
    /// Maps one entry of an <see cref="IChartValues"/> to the number that is plotted.
    /// </summary>
    internal static class ValueMapper
    {
        public static double ToDouble(object value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
