/*
 * Shows the design results for one beam edge under one load-case combination as four line charts:
 * As, asw, Vd,z and Md,y. The constructor preselects the first combination, and on load the window
 * gathers the user edges that carry a beam and picks either EdgeToLoad or the first such edge.
 * Setting either selection property redraws through UpdateView, which does nothing until both a
 * combination and an edge are set. UpdateView fetches the result for that pair and rebuilds every
 * chart's series and x-axis labels from it.
 */
using DataModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using CentralDataManager;
using System;
using System.Linq;
using System.Windows.Media;
using LiveCharts;
using LiveCharts.Wpf;

namespace Pollux.UserControls.Beam
{
    /// <summary>
    /// Interaktionslogik für BeamWindow.xaml
    /// </summary>
    /// 
    public partial class BeamWindow : Window
    {
        /// <summary>
        /// Reads the shared DataManager instance on each access instead of keeping a copy.
        /// </summary>
        public CentralDataManager.DataManager DManager { get { return CentralDataManager.DataManager.Instance; } }

        private LastfallKombination mSelectedLFK;

        private EdgeModel mSelectedEdge;

        /// <summary>
        /// The setter redraws only when the combination actually changes, so reassigning the same
        /// object costs nothing.
        /// </summary>
        public LastfallKombination SelectedLFK
        {
            get { return mSelectedLFK; }
            set
            {
                if (value != mSelectedLFK)
                {
                    mSelectedLFK = value;
                    UpdateView();
                }
            }
        }

        public EdgeModel SelectedEdge
        {
            get { return mSelectedEdge; }
            set
            {
                if (mSelectedEdge != value)
                {
                    mSelectedEdge = value;
                    // Keeps the combo box in step when the edge is set from code; if the combo box
                    // writes its selection back, the inequality check above stops the loop.
                    cb_SelectedEdge.SelectedItem = value;
                    UpdateView();
                }
            }
        }

        /// <summary>
        /// An edge a caller may set before the window loads, so that it opens on that edge;
        /// Window_Loaded uses it only if it is among the beam edges, then clears it.
        /// </summary>
        public EdgeModel EdgeToLoad { get; set; }

        private ObservableCollection<EdgeModel> mEdgesWithBeams = new ObservableCollection<EdgeModel>();
        public ObservableCollection<EdgeModel> EdgesWithBeams
        {
            get { return mEdgesWithBeams; }
            private set
            {
                mEdgesWithBeams = value;
            }
        }

        // Chart
         public Func<double, string> PositiveValueFormatter { get; set; }
         public Func<double, string> InverseSignFormatter { get; set; }

        public BeamWindow()
        {
            InitializeComponent();

            if (DManager.Input.LastfallKombinationen.Count > 0)
            {
                SelectedLFK = DManager.Input.LastfallKombinationen[0];
            }

            // Rounds to two decimals before dropping the sign, so -3.456 is shown as 3.46.
            PositiveValueFormatter = value =>
            {
                return Math.Abs(Math.Round(value, 2)).ToString();
            };
            // Flips the sign of an axis value, so 2.5 is shown as -2.5.
            InverseSignFormatter = value => (-1 * value).ToString();

            // Set last, after the selection and formatters exist, so bindings read finished
            // values.
            this.DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Add all edge beams
            fillEdgesWithBeams();

            // Set previewed edge
            if (EdgesWithBeams.Count > 0)
            {
                // An EdgeToLoad without a beam, or missing from the list, falls back to the first
                // beam edge.
                if (EdgeToLoad != null && EdgesWithBeams.Contains(EdgeToLoad))
                {
                    SelectedEdge = EdgeToLoad;

                    // Remove the edge to let it be
                    EdgeToLoad = null;
                }

                else
                    SelectedEdge = EdgesWithBeams[0];
            }

            // Update View
            UpdateView();
        }



        /// <summary>
        /// Fill selectable edges with all edges with a beam
        /// </summary>
        private void fillEdgesWithBeams()
        {
            // Clearing first keeps a second Loaded event from adding the edges twice.
            EdgesWithBeams.Clear();
            foreach (var edge in DManager.Input.UserEdges)
            {
                // Edges whose BeamOrSpring is not a BeamModel, such as springs, are left out.
                if (edge.HasBeamOrSpring && edge.BeamOrSpring is BeamModel)
                    EdgesWithBeams.Add(edge);
            }
        }

        private void UpdateView()
        {
            // In the constructor SelectedEdge is still null, so the first real draw happens once
            // Window_Loaded picks an edge.
            if (SelectedLFK == null || SelectedEdge == null)
                return;


            lblStartEndPoint.Content = String.Format("{0} - {1}", SelectedEdge.StartNode.ID, SelectedEdge.EndNode.ID);

            // One result object feeds all four charts and their axis labels.
            var result = CDUtil.GetBeamResultForBeam(SelectedEdge, SelectedLFK);


            // LIVECHARTS

            // Create AsMainSeries
            Func<ChartPoint, string> PlainPointLabel = chartPoint => string.Format("{0}", chartPoint.Y);
            // The As series shows point values without sign, and Md,y shows them negated, so a
            // point at -12 reads as 12.
            Func<ChartPoint, string> AbsolutePointLabel = chartPoint => string.Format("{0}", Math.Abs(chartPoint.Y));
            Func<ChartPoint, string> NegatedPointLabel = chartPoint => (-1 * chartPoint.Y).ToString();

            SeriesCollection AsMainSeries = new SeriesCollection
            {
                new LineSeries
                {
                    // A smoothness of 0 draws the As series as straight segments, while the other
                    // three series use 0.3.
                    LineSmoothness = 0,
                    PointGeometry = DefaultGeometries.Diamond,
                    PointGeometrySize = 5,
                    Title = "As",
                    Foreground = Brushes.DodgerBlue,
                    Values = new ChartValues<double>(result.AsmainBeamChartValues),
                    PointForeground = Brushes.DodgerBlue,
                    Fill = Brushes.Transparent,
                    Stroke = Brushes.DodgerBlue,
                    LabelPoint = AbsolutePointLabel
                }
            };
            SeriesCollection AswSeries = new SeriesCollection
            {
                new LineSeries
                {
                    LineSmoothness = 0.3,
                    PointGeometry = DefaultGeometries.Diamond,
                    Title = "asw",
                    Foreground = Brushes.Orange,
                    Values = new ChartValues<double>(result.AswBeamChartValues),
                    PointForeground = Brushes.Orange,
                    PointGeometrySize = 5,
                    Stroke = Brushes.Orange,
                    Fill = Brushes.Transparent,
                    LabelPoint = PlainPointLabel
                }
            };

            SeriesCollection V1Series = new SeriesCollection
            {

                new LineSeries
                {
                    LineSmoothness = 0.3,
                    PointGeometry = DefaultGeometries.Diamond,
                    Title = "Vd,z",
                    Foreground = Brushes.Black,
                    Values = new ChartValues<double>(result.V1BeamChartValues),
                    PointForeground = Brushes.Black,
                    PointGeometrySize = 5,
                    Stroke = Brushes.Black,
                    Fill = Brushes.Transparent,
                    LabelPoint = PlainPointLabel
                }
            };
            SeriesCollection MySeries = new SeriesCollection
            {
                new LineSeries
                {
                    LineSmoothness = 0.3,
                    PointGeometry = DefaultGeometries.Diamond,
                    Title = "Md,y",
                    Foreground = Brushes.DarkGreen,
                    Values = new ChartValues<double>(result.MyBeamChartValues),
                    PointForeground = Brushes.DarkGreen,
                    Stroke = Brushes.DarkGreen,
                    PointGeometrySize = 5,
                    Fill = Brushes.Transparent,
                    LabelPoint = NegatedPointLabel
                }
            };
            
            // Assigning new collections replaces the old series in full, so nothing from the
            // previous edge or combination stays on the charts.
            AsMainChart.Series = AsMainSeries;
            AswChart.Series = AswSeries;
            V1Chart.Series = V1Series;
            MyChart.Series = MySeries;


            // All four x-axes share the same label list, so the charts line up point for point.
            AsMainXAxis.Labels = result.XAxisLabels;
            AswXAxis.Labels = result.XAxisLabels;
            V1XAxis.Labels = result.XAxisLabels;
            MyXAxis.Labels = result.XAxisLabels;
        }

        private void UpdateLiveChart()
        {
        }
    }
}
