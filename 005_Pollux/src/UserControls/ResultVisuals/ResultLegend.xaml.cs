using CentralDataManager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Util;

namespace Pollux.UserControls.ResultVisuals
{
    /// <summary>
    /// Interaktionslogik für ResultLegend.xaml
    /// </summary>
    public partial class ResultLegend : UserControl
    {
        public FEResult CurrentFEResult;

        public ResultLegend()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills eight legend rows evenly spaced from min to max in seven steps. For example, min
        /// -14 and max 0 gives a step of 2 and labels -14, -12, ..., 0.
        /// </summary>
        public void UpdateUI()
        {
            LFKResultDisplayUnit resultDisplayUnit = ViewManager.Instance.LFKDisplayUnit;
            // The x and y components of the element extremes are combined so that undirected units
            // cover both.
            double max1 = CurrentFEResult.MaxFEElementResult.GetValue(resultDisplayUnit, 'x');
            double max2 = CurrentFEResult.MaxFEElementResult.GetValue(resultDisplayUnit, 'y');
            double min1 = CurrentFEResult.MinFEElementResult.GetValue(resultDisplayUnit, 'x');
            double min2 = CurrentFEResult.MinFEElementResult.GetValue(resultDisplayUnit, 'y');

            double max = Math.Max(max1, max2);
            double min = Math.Min(min1, min2);

            // These directional units use only the x component, and the next branch uses only y,
            // so the legend matches the plotted quantity.
            if (resultDisplayUnit == LFKResultDisplayUnit.Normalkraft_x || resultDisplayUnit == LFKResultDisplayUnit.Moment_z ||
                resultDisplayUnit == LFKResultDisplayUnit.Gleitung_xy || resultDisplayUnit == LFKResultDisplayUnit.Schubkraft_x)
            {
                max = max1;
                min = min1;
            }
            else if (resultDisplayUnit == LFKResultDisplayUnit.Normalkraft_y || resultDisplayUnit == LFKResultDisplayUnit.Moment_x ||
                resultDisplayUnit == LFKResultDisplayUnit.Gleitung_yz || resultDisplayUnit == LFKResultDisplayUnit.Schubkraft_y)
            {
                max = max2;
                min = min2;
            }

            // With the filter on, the range is narrowed to the filter bounds. Values outside them
            // are not represented in the legend.
            if (ViewManager.Instance.IsFilterEnabled)
            {
                max = Math.Min(ViewManager.Instance.MaximumFilterValue, max);
                min = Math.Max(ViewManager.Instance.MinimumFilterValue, min);
            }

            double rangeAll = max - min;
            // The range is divided by 7 rather than 8 so that the last row lands exactly on max.
            double rngTicket = rangeAll / 7;
            double fillt = min;

            // An infinite step, which comes from infinite extremes, turns every label and colour
            // input into NaN instead of infinite numbers.
            if (double.IsInfinity(Math.Abs(rngTicket)))
            {
                fillt = double.NaN;
            }

            // (fillt - min) / rangeAll maps each row to 0..1 on the heatmap scale. The first row
            // is 0 and the last is 1.
            Border1.Background = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Border1.BorderBrush = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            // Labels are formatted with the application's culture, not the thread culture.
            Text1.Text = Math.Round(fillt, 2).ToString(Globals.CurrentCulture);

            fillt += rngTicket;
            Border2.Background = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Border2.BorderBrush = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Text2.Text = Math.Round(fillt, 2).ToString(Globals.CurrentCulture);

            fillt += rngTicket;
            Border3.Background = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Border3.BorderBrush = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Text3.Text = Math.Round(fillt, 2).ToString(Globals.CurrentCulture);

            fillt += rngTicket;
            Border4.Background = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Border4.BorderBrush = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Text4.Text = Math.Round(fillt, 2).ToString(Globals.CurrentCulture);

            fillt += rngTicket;
            Border5.Background = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Border5.BorderBrush = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Text5.Text = Math.Round(fillt, 2).ToString(Globals.CurrentCulture);

            fillt += rngTicket;
            Border6.Background = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Border6.BorderBrush = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Text6.Text = Math.Round(fillt, 2).ToString(Globals.CurrentCulture);

            fillt += rngTicket;
            Border7.Background = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Border7.BorderBrush = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Text7.Text = Math.Round(fillt, 2).ToString(Globals.CurrentCulture);

            fillt += rngTicket;
            Border8.Background = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Border8.BorderBrush = ImageHelper.GetHeatmapColorBrush((fillt - min) / rangeAll);
            Text8.Text = Math.Round(fillt, 2).ToString(Globals.CurrentCulture);
        }
    }
}
