/*
 * Draws a line chart of the reactions along one selected edge, for either a load case or a load
 * case combination. The owner sets SelectedEdge, SelectedAxis and one of SelectedLastfall or
 * SelectedLFK, then calls Visualize; the setters only store values and draw nothing. Visualize
 * fetches the reaction values from CDUtil. GenerateLineGraph turns them into two series, the
 * rounded values and their weighted mean, with distance labels along the edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CentralDataManager;
using LiveCharts;
using LiveCharts.Wpf;
using LiveCharts.Defaults;
using LiveCharts.Configurations;
using DataModel;
using Util;

namespace Pollux.UserControls.Auflager
{
    /// <summary>
    /// Interaktionslogik für AuflagerView.xaml
    /// </summary>
    public partial class AuflagerView : UserControl
    {
        #region Properties

        public string[] Labels { get; set; }
        public Func<double, string> YFormatter { get; set; }

        /// <summary>
        /// Storing a new edge does not redraw; Visualize must be called afterwards.
        /// </summary>
        public EdgeModel SelectedEdge
        {
            get => mSelectedEdge;
            set
            {
                if(mSelectedEdge != value)
                {
                    mSelectedEdge = value;
				}
			}
        }
        private EdgeModel mSelectedEdge;

        /// <summary>
        /// Setting a combination clears the load case, so at most one of the two is non-null and
        /// Visualize uses whichever was set last.
        /// </summary>
        public LastfallKombination SelectedLFK
        {
            get => mSelectedLFK;
            set
            {
                mSelectedLFK = value;
                mSelectedLastfall = null;
            }
        }
        private LastfallKombination mSelectedLFK;

        /// <summary>
        /// Works like SelectedLFK in reverse: choosing a load case discards any selected
        /// combination.
        /// </summary>
        public Lastfall SelectedLastfall
        {
            get { return mSelectedLastfall; }
            set
            {
                mSelectedLastfall = value;
                mSelectedLFK = null;
            }
        }
        private Lastfall mSelectedLastfall;

        public AxisType SelectedAxis
        {
            get => mSelectedAxis;
            set
            {
                mSelectedAxis = value;
            }
        }
        private AxisType mSelectedAxis;

        #endregion 

        #region Constructor

        public AuflagerView()
        {
            YFormatter = value => value.ToString();
            InitializeComponent();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns without touching the chart when no edge or case is chosen, or when the chosen
        /// case has no stored result, so the previous graph stays visible.
        /// </summary>
        public void Visualize()
        {
            if (mSelectedEdge == null || (mSelectedLastfall == null && mSelectedLFK == null))
                return;

            DataManager dManager = DataManager.Instance;

            if(mSelectedLastfall != null && !dManager.Output.LastfallErgebnisse.ContainsKey(mSelectedLastfall))
                return;


            if (mSelectedLFK != null && !dManager.Output.LFKErgebnisse.ContainsKey(mSelectedLFK))
                return;

            Dictionary<int, double> reactions;
            if (mSelectedLastfall != null)
                reactions = CDUtil.GetReactionsForEdge(mSelectedEdge, mSelectedLastfall, mSelectedAxis);
            else
                reactions = CDUtil.GetReactionsForEdge(mSelectedEdge, mSelectedLFK, mSelectedAxis);

            GenerateLineGraph(reactions, mSelectedEdge.Length);
        }


        /// <summary>
        /// Takes the dictionary values in enumeration order as equally spaced points from the edge
        /// start to its end, giving Count - 1 intervals, so at least two values are needed.
        /// </summary>
        private void GenerateLineGraph(Dictionary<int, double> reactions, double edgeLength)
        {

            double[] averageValues = new double[reactions.Count];
            double[] roundedValues = new double[reactions.Count];

            string[] labels = new string[reactions.Count];

            double averagePoints = Math.Round(reactions.Values.Sum() / (reactions.Count - 1), 2);

            // durchschnitt mit wichtung (0,5* Randwert, 1* Wert Mittelwert)
            double averageWithWeight = 0;
            // cnt marks the first and last values, which sit on the two edge ends.
            int cnt = 0;
            foreach (double xp in reactions.Values)
            {
                if (cnt == 0 || cnt == reactions.Count - 1)
                {
                    averageWithWeight += xp / 2;
                }
                else
                {
                    averageWithWeight += xp;
                }
                cnt++;
            }
            // End values count half and the sum is divided by Count - 1, the mean over the edge;
            // for values 1, 2, 3 this gives (0.5 + 2 + 1.5) / 2 = 2.00.
            averagePoints = Math.Round((averageWithWeight / (reactions.Count - 1)), 2);

            //Punkte auslesen

            double[] values = reactions.Values.ToArray();

            //Index
            int i = 0;

            //Abstand;
            double distance = edgeLength / (reactions.Count - 1);
            // Labels advance by edgeLength / (Count - 1); an edge of 4 m with five values gives 0
            // m, 1 m, 2 m, 3 m and 4 m.
            double dis = 0;

            // values and reactions.Values enumerate in the same order, so values[i] is the current
            // point; the mean is repeated at every index to draw a flat line.
            foreach (double pos in reactions.Values)
            {
                averageValues[i] = averagePoints;
                // Values are rounded to two decimals for display, so 3.14159 becomes 3.14.
                roundedValues[i] = Math.Round(values[i], 2);

                labels[i] = (Math.Round(dis, 2)).ToString() + " m";
                dis += distance;

                i++;
            }

            // Both series share this tooltip text, which shows the point's Y value.
            Func<ChartPoint, string> labelPoint = chartPoint => string.Format("{0} kN/m", chartPoint.Y);

            // The first series plots the rounded reactions with diamond markers, the second plots
            // the weighted mean as a line without markers; both are unfilled and unsmoothed.
            SeriesCollection seriesCollection = new SeriesCollection
            {
                new LineSeries
                {
                    LineSmoothness = 0,
                    PointGeometry = DefaultGeometries.Diamond,
                    Title = "Wert",
                    Foreground = Brushes.DodgerBlue,
                    Values = new ChartValues<double>(roundedValues),
                    PointForeground = Brushes.DodgerBlue,
                    PointGeometrySize = 10,
                    Fill = Brushes.Transparent,
                    LabelPoint = labelPoint
                },
                new LineSeries

                {
                    Title = "Durchschnitt",
                    LineSmoothness = 0,
                    Foreground = Brushes.Orange,
                    PointGeometry = DefaultGeometries.None,
                    Values = new ChartValues<double>(averageValues),
                    Fill = Brushes.Transparent,
                    LabelPoint = labelPoint
                },
            };

            XAxis.Labels = labels;

            MyLiveChart.Series = seriesCollection;

            // Verschiebung shows [kN/m] on the value axis; any other axis type shows [kNm/m].
            UnitAxis.Title = SelectedAxis == AxisType.Verschiebung ? "[kN/m]" : "[kNm/m]";
        }

        #endregion
    }
}
