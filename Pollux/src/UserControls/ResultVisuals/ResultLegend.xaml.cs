/*
 * Fills an eight-row colour legend for finite element results. UpdateUI takes a minimum and
 * maximum from CurrentFEResult for the display unit chosen in the view manager, narrows them to
 * the active filter if one is on, and spreads eight evenly spaced values from minimum to maximum
 * over the rows. Each row gets a heatmap brush for its relative position and a label rounded to
 * two decimals. CurrentFEResult must be assigned before UpdateUI runs, and UpdateUI has to be
 * called again after the result, unit or filter changes, since nothing in this class reacts to
 * those changes.
 */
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
        /// <summary>
        /// The result whose extremes set the legend range; UpdateUI reads it without a null check.
        /// </summary>
        public FEResult CurrentFEResult;

        public ResultLegend()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Values come from the maximum and minimum element results, each read as an x and a y
        /// component for the current unit.
        /// </summary>
        public void UpdateUI()
        {
            LFKResultDisplayUnit resultDisplayUnit = ViewManager.Instance.LFKDisplayUnit;
            double maxX = CurrentFEResult.MaxFEElementResult.GetValue(resultDisplayUnit, 'x');
            double maxY = CurrentFEResult.MaxFEElementResult.GetValue(resultDisplayUnit, 'y');
            double minX = CurrentFEResult.MinFEElementResult.GetValue(resultDisplayUnit, 'x');
            double minY = CurrentFEResult.MinFEElementResult.GetValue(resultDisplayUnit, 'y');

            // For units not listed below, the legend spans both components: maxX 12 and maxY 9
            // with minX -2 and minY -5 give 12 down to -5.
            double max = Math.Max(maxX, maxY);
            double min = Math.Min(minX, minY);

            // Units tied to x use only the x extremes, so the legend ignores the y component.
            if (resultDisplayUnit == LFKResultDisplayUnit.Normalkraft_x || resultDisplayUnit == LFKResultDisplayUnit.Moment_z ||
                resultDisplayUnit == LFKResultDisplayUnit.Gleitung_xy || resultDisplayUnit == LFKResultDisplayUnit.Schubkraft_x)
            {
                max = maxX;
                min = minX;
            }
            else if (resultDisplayUnit == LFKResultDisplayUnit.Normalkraft_y || resultDisplayUnit == LFKResultDisplayUnit.Moment_x ||
                resultDisplayUnit == LFKResultDisplayUnit.Gleitung_yz || resultDisplayUnit == LFKResultDisplayUnit.Schubkraft_y)
            {
                max = maxY;
                min = minY;
            }

            // The filter can only narrow the range: data max 12 with filter max 8 gives 8, and a
            // filter min below the data min leaves the data min.
            if (ViewManager.Instance.IsFilterEnabled)
            {
                max = Math.Min(ViewManager.Instance.MaximumFilterValue, max);
                min = Math.Max(ViewManager.Instance.MinimumFilterValue, min);
            }

            // Seven steps give eight rows that run from min to max: min -3.5 and max 10.5 give
            // range 14, step 2 and rows -3.5, -1.5, 0.5, … 10.5.
            double rangeAll = max - min;
            double tickStep = rangeAll / 7;
            double tickValue = min;

            // An infinite step sets the start to NaN, and NaN stays NaN through every later
            // addition, so all eight rows get NaN.
            if (double.IsInfinity(Math.Abs(tickStep)))
            {
                tickValue = double.NaN;
            }

            // (tickValue - min) / rangeAll maps each row to 0..1 on the heatmap scale. The first row
            // is 0 and the last is 1.
            Border1.Background = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Border1.BorderBrush = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            // Rounded to two decimals and formatted with the application culture, so the decimal
            // separator follows Globals.CurrentCulture.
            Text1.Text = Math.Round(tickValue, 2).ToString(Globals.CurrentCulture);

            // Each row adds one step, so row k holds min + k·step and its colour position is k/7,
            // for example 3/7 ≈ 0.43 for the fourth row.
            tickValue += tickStep;
            Border2.Background = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Border2.BorderBrush = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Text2.Text = Math.Round(tickValue, 2).ToString(Globals.CurrentCulture);

            tickValue += tickStep;
            Border3.Background = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Border3.BorderBrush = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Text3.Text = Math.Round(tickValue, 2).ToString(Globals.CurrentCulture);

            tickValue += tickStep;
            Border4.Background = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Border4.BorderBrush = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Text4.Text = Math.Round(tickValue, 2).ToString(Globals.CurrentCulture);

            tickValue += tickStep;
            Border5.Background = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Border5.BorderBrush = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Text5.Text = Math.Round(tickValue, 2).ToString(Globals.CurrentCulture);

            tickValue += tickStep;
            Border6.Background = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Border6.BorderBrush = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Text6.Text = Math.Round(tickValue, 2).ToString(Globals.CurrentCulture);

            tickValue += tickStep;
            Border7.Background = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Border7.BorderBrush = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Text7.Text = Math.Round(tickValue, 2).ToString(Globals.CurrentCulture);

            tickValue += tickStep;
            // The eighth row sits at min + 7·step, which is max up to floating rounding, so its
            // colour position is 1.
            Border8.Background = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Border8.BorderBrush = ImageHelper.GetHeatmapColorBrush((tickValue - min) / rangeAll);
            Text8.Text = Math.Round(tickValue, 2).ToString(Globals.CurrentCulture);
        }
    }
}
