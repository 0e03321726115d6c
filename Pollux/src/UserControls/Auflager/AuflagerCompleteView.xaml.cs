/*
 * Draws the user's structural system (nodes and edges) on a zoomable canvas and overlays support
 * reactions for one selected load combination or load case along a chosen axis. The selection
 * properties, radio buttons and combo boxes all lead to Render. Render clears the canvas, redraws
 * the system, chooses a curve style by display-method index and then labels node reactions. Every
 * drawing maps model metres to pixels through the shared scaleFactor and offsets. Reaction values
 * are scaled so that the largest absolute value on any edge reaches scaleFactor pixels, measured
 * perpendicular to its edge. A button passes the current selection and display style to
 * ImageHandler and confirms with a snackbar message.
 */
using CentralDataManager;
using DataModel;
using DocWriter;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Util;

namespace Pollux.UserControls.Auflager
{
    /// <summary>
    /// Interaction logic for AuflagerCompleteView.xaml
    /// </summary>
    public partial class AuflagerCompleteView : UserControl
    {
        /// <summary>
        /// Backing field for the selected load combination; the setter redraws only when a
        /// different value is assigned.
        /// </summary>
        private LastfallKombination mSelectedLFK;
        public LastfallKombination SelectedLFK
        {
            get
            {
                return mSelectedLFK;
            }
            set
            {
                if (value != mSelectedLFK)
                {
                    mSelectedLFK = value;
                    // Before the control is loaded, Render returns at once, so assigning early
                    // only stores the value.
                    Render();
                }
            }
        }
        /// <summary>
        /// Backing field for the selected load case; it follows the same redraw-on-change rule as
        /// SelectedLFK.
        /// </summary>
        private Lastfall mSelectedLastfall;
        public Lastfall SelectedLastfall
        {
            get
            {
                return mSelectedLastfall;
            }
            set
            {
                if (value != mSelectedLastfall)
                {
                    mSelectedLastfall = value;
                    Render();
                }
            }
        }
        private AxisType mSelectedAxis;
        public AxisType SelectedAxis
        {
            get
            {
                return mSelectedAxis;
            }
            // Unlike the other two selection setters, this one redraws on every assignment, even
            // when the axis is unchanged.
            set
            {
                mSelectedAxis = value;
                Render();
            }
        }
        /// <summary>
        /// Exposes the DataManager singleton as an instance property, so bindings against this
        /// control, which is its own DataContext, can reach it.
        /// </summary>
        public DataManager DManager
        {
            get
            {
                return DataManager.Instance;
            }
        }

        /// <summary>
        /// Pixel margins added to every mapped model coordinate. With scaleFactor 50, a node at (2
        /// m, 1 m) lands at (200, 150) px.
        /// </summary>
        double xOffsetPixel = 100;
        double yOffsetPixel = 100;

        double scaleFactor = 50; // 50 pixels per meter
        double nodeDiameter = 10; // 10 pixels in diameter for the nodes

        public AuflagerCompleteView()
        {
            InitializeComponent();
            this.DataContext = this;

            // Fills the axis combo with every AxisType value; Distinct collapses enum members that
            // share one underlying value.
            cb_SelectedAxis.ItemsSource = Enum.GetValues(typeof(AxisType)).Cast<AxisType>().Distinct();

            // Each snackbar message stays visible for 1.5 s; DisplaySnackbarMessage enqueues onto
            // this queue.
            var messageQueue = new SnackbarMessageQueue(TimeSpan.FromMilliseconds(1500));
            PolluxSnackbar.MessageQueue = messageQueue;
        }

        public void Render()
        {
            // Nothing is drawn until the control is loaded and at least three user nodes exist.
            // The early return comes before the canvas is cleared, so any earlier drawing stays
            // visible.
            if (!IsLoaded || DataManager.Instance.Input.UserNodes.Count < 3)
            {
                return;
            }

            // delete all old elements
            this.ZoomControl.ZCanvas.Children.Clear();

            DataInput input = DataManager.Instance.Input;
            DataOutput output = DataManager.Instance.Output;

            // The system is drawn first, so reaction lines added afterwards appear above it in the
            // canvas child order.
            DrawInputSystem();

            // When the active mode has no combinations or load cases, only the bare system remains
            // on the canvas.
            if ((LFKRadio.IsChecked == true && input.LastfallKombinationen.Count == 0) || (LFRadio.IsChecked == true && input.Lastfälle.Count == 0))
            {
                return;
            }

            // Typed as object because CDUtil accepts either a load combination or a load case,
            // depending on the checked radio button.
            object selection;
            if (LFKRadio.IsChecked == true && mSelectedLFK != null)
            {
                selection = SelectedLFK;
            }
            else if (LFRadio.IsChecked == true && mSelectedLastfall != null)
            {
                selection = mSelectedLastfall;
            }
            else
            {
                return;
            }

            AxisType axis = (AxisType)Enum.Parse(typeof(AxisType), cb_SelectedAxis.SelectedItem.ToString());
            // Reactions along y are shown as force per length; every other axis is shown as moment
            // per length.
            if (axis == AxisType.y)
            {
                DisplayUnit.Content = "[kN/m]";
            }
            else
            {
                DisplayUnit.Content = "[kNm/m]";
            }
            // For each edge, yields a list of reaction samples taken along that edge.
            var reaktionenPerEdge = CDUtil.GetAllEdgeReactions(selection, axis);

            if (reaktionenPerEdge.Count > 0)
            {
                // Index 0 labels every sample, index 1 labels only extremes and the last sample,
                // and any other index draws one averaged band per edge.
                if (cb_DisplayMethod.SelectedIndex == 0)
                {
                    DrawFullGraph(reaktionenPerEdge, false);
                }
                else if (cb_DisplayMethod.SelectedIndex == 1)
                {
                    DrawFullGraph(reaktionenPerEdge, true);
                }
                else
                {
                    DrawAverageGraph(reaktionenPerEdge);
                }
            }

            // Node reactions are labeled after the edge curves, each label placed just above its
            // node.
            Dictionary<NodeModel, double> values = CDUtil.GetAllNodeReactions(selection, SelectedAxis);

            if (values.Count > 0)
            {
                foreach (NodeModel node in values.Keys)
                {
                    PrintNodeValue(node, values[node]);
                }
            }
        }

        /// <summary>
        /// Adds the label before positioning it: UpdateLayout measures it, so ActualHeight is
        /// known. Example: node (2,1) with a 12 px label gives left 100-6+100=194 and top
        /// 50-13.2+100=136.8. ZIndex 100 keeps it above the lines.
        /// </summary>
        private void PrintNodeValue(NodeModel node, double reaktion)
        {
            var label = GetValueLabel(reaktion);
            this.ZoomControl.ZCanvas.Children.Add(label);
            label.UpdateLayout();
            var xPos = node.X * scaleFactor - label.ActualHeight / 2 + xOffsetPixel;
            var yPos = node.Y * scaleFactor - label.ActualHeight * 1.1 + yOffsetPixel;
            Canvas.SetLeft(label, xPos);
            Canvas.SetTop(label, yPos);
            Panel.SetZIndex(label, 100);
        }

        /// <summary>
        /// Returns (min, max) over all samples of all edges. The start values are the opposite
        /// extremes, so the first sample replaces them. An edge with an empty list makes
        /// Enumerable.Max throw.
        /// </summary>
        private Tuple<double, double> GetGlobalMinMax(Dictionary<EdgeModel, List<double>> reaktionenPerEdge)
        {
            var max = double.MinValue;
            var min = double.MaxValue;
            foreach (var values in reaktionenPerEdge.Values)
            {
                max = Math.Max(max, values.Max());
                min = Math.Min(min, values.Min());
            }
            return new Tuple<double, double>(min, max);
        }

        /// <summary>
        /// Returns the unit direction (Item1, Item2) and a perpendicular unit vector (Item3 = o_y,
        /// Item4 = o_x). Example: edge (0,0)→(4,0) gives x=1, y=0, o_y=0, o_x=-1. Adding val·o_x to
        /// screen Y then moves positive values upward, because canvas Y grows downward.
        /// </summary>
        private Tuple<double, double, double, double> GetOriginAndRightAngleVector(EdgeModel edge)
        {
            double xVec = edge.EndNode.X - edge.StartNode.X; //The X delta; the distance from x1 to x2
            double yVec = edge.EndNode.Y - edge.StartNode.Y; //The Y delta; the distance from y1 to y2
            double len = Math.Sqrt((Math.Pow(xVec, 2) + (Math.Pow(yVec, 2)))); //The length of the line using Pythagorean Theorem

            // Richtungsvektor des Balken des Systems
            // wird beim zeichnen der Vektoren im späteren Verlauf wichtig
            double x = xVec / len;
            double y = yVec / len;

            // rechtwinkliger Vektor o_y
            // wird beim zeichnen der Vektoren im späteren Verlauf wichtig
            double o_y = y;
            double o_x = -x;
            // The perpendicular is built from the unit direction, so this division keeps it at
            // length one.
            len = Math.Sqrt((Math.Pow(o_y, 2) + (Math.Pow(o_x, 2))));
            o_y = o_y / len;
            o_x = o_x / len;

            // Callers unpack Item3 as o_y and Item4 as o_x, in that order.
            return new Tuple<double, double, double, double>(x, y, o_y, o_x);
        }

        /// <summary>
        /// Builds a value label rounded to one decimal, red when negative. Math.Round rounds
        /// midpoints to even, so 2.25 shows as 2.2. The background alpha of 175/255 lets lines
        /// underneath stay partly visible.
        /// </summary>
        private Label GetValueLabel(double value)
        {
            Brush background = new SolidColorBrush(Color.FromArgb(175, 255, 255, 255));

            return new Label()
            {
                Content = string.Format("{0}", Math.Round(value, 1)),
                Foreground = value < 0 ? Brushes.Red : Brushes.Black,
                FontSize = 9,
                Background = background,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0.5),
                BorderBrush = Brushes.Gray
            };
        }

        /// <summary>
        /// Draws each edge's samples as a polyline offset perpendicular to the edge, closed by
        /// lines from both end nodes. Samples are spaced evenly: a 4 m edge with 5 samples gives
        /// pixelDist = 4/4·50 = 50 px. With showOnlyMinMax set, fewer labels are printed, but the
        /// curve is the same.
        /// </summary>
        private void DrawFullGraph(Dictionary<EdgeModel, List<double>> reaktionenPerEdge, bool showOnlyMinMax)
        {
            var globalMinMax = GetGlobalMinMax(reaktionenPerEdge);

            double maxAbsValue = Math.Max(Math.Abs(globalMinMax.Item1), Math.Abs(globalMinMax.Item2));
            // One global factor keeps curve heights comparable across edges. Example: max |value|
            // 25 gives factor 2, so a value of 10 sits 20 px from the edge.
            double factor = scaleFactor / maxAbsValue;

            foreach (var edge in reaktionenPerEdge.Keys)
            {
                var values = reaktionenPerEdge[edge];
                var minValue = values.Min();
                var maxValue = values.Max();

                var parameters = GetOriginAndRightAngleVector(edge);

                double x = parameters.Item1;
                double y = parameters.Item2;
                double o_y = parameters.Item3;
                double o_x = parameters.Item4;

                double pixelDist = (edge.Length / (values.Count - 1)) * scaleFactor;
                Point endPoint = new Point();
                int count = 0;
                // If every value is zero, the factor would be infinite and 0·∞ gives NaN
                // coordinates, so the plain scale is used instead.
                if (maxAbsValue == 0)
                {
                    factor = scaleFactor;
                }

                // Rotates labels by atan(o_x/o_y) in degrees. For a vertical edge (o_x=0) this is
                // 0°. For a horizontal edge, o_x/o_y is -∞ and the angle is -90°, so the labels
                // run along the perpendicular.
                RotateTransform labelRotation = new RotateTransform(Math.Atan(o_x / o_y) * 180 / Math.PI,
                                                                       0.5,
                                                                       0.5);

                foreach (var val in values)
                {
                    Point point;

                    // The first sample sits at the start node, so the connector runs straight out
                    // from the node to the offset point.
                    if (count == 0)
                    {
                        endPoint = new Point(edge.StartNode.X * scaleFactor + xOffsetPixel, edge.StartNode.Y * scaleFactor + yOffsetPixel);

                        endPoint.X += (val * o_y * factor);
                        endPoint.Y += (val * o_x * factor);
                        var line = new Line();
                        line.X1 = edge.StartNode.X * scaleFactor + xOffsetPixel;
                        line.Y1 = edge.StartNode.Y * scaleFactor + yOffsetPixel;
                        line.X2 = endPoint.X;
                        line.Y2 = endPoint.Y;
                        line.Stroke = Brushes.Black;
                        this.ZoomControl.ZCanvas.Children.Add(line);
                        var label = GetValueLabel(val);
                        this.ZoomControl.ZCanvas.Children.Add(label);
                        label.UpdateLayout();
                        // Labels sit a further factor pixels out along the perpendicular, the
                        // distance a value of 1 would add, and are centred by half their height.
                        var xPos = endPoint.X + o_y * factor - label.ActualHeight / 2;
                        var yPos = endPoint.Y + o_x * factor - label.ActualHeight / 2;
                        Canvas.SetLeft(label, xPos);
                        Canvas.SetTop(label, yPos);
                        Panel.SetZIndex(label, 100);
                        label.LayoutTransform = labelRotation;

                        count++;
                    }
                    else
                    {
                        // Each point is computed from the start node and count, not from the
                        // previous point, so its position depends only on its index.
                        point = new Point(edge.StartNode.X * scaleFactor + xOffsetPixel, edge.StartNode.Y * scaleFactor + yOffsetPixel);
                        point.X += (count * pixelDist * x);
                        point.Y += (count * pixelDist * y);

                        point.X += (val * o_y * factor);
                        point.Y += (val * o_x * factor);

                        var line = new Line();
                        line.X1 = endPoint.X;
                        line.Y1 = endPoint.Y;
                        line.X2 = point.X;
                        line.Y2 = point.Y;
                        line.StrokeThickness = 1;
                        line.Stroke = Brushes.Black;
                        this.ZoomControl.ZCanvas.Children.Add(line);

                        // In min/max mode, only samples equal to this edge's min or max, plus the
                        // last sample, get labels; the first sample is always labeled above.
                        // Repeated equal extremes are each labeled.
                        if (showOnlyMinMax == false || val == maxValue || val == minValue || count == values.Count - 1)
                        {
                            var label = GetValueLabel(val);
                            this.ZoomControl.ZCanvas.Children.Add(label);
                            label.UpdateLayout();
                            var xPos = point.X + o_y * factor - label.ActualHeight / 2;
                            var yPos = point.Y + o_x * factor - label.ActualHeight / 2;
                            Canvas.SetLeft(label, xPos);
                            Canvas.SetTop(label, yPos);
                            Panel.SetZIndex(label, 100);
                            label.LayoutTransform = labelRotation;
                        }

                        // Carries the current point forward as the start of the next segment.
                        endPoint = point;
                        count++;
                    }
                }

                // Closes the curve from its last offset point back to the end node.
                var lastLine = new Line();
                lastLine.X1 = edge.EndNode.X * scaleFactor + xOffsetPixel;
                lastLine.Y1 = edge.EndNode.Y * scaleFactor + yOffsetPixel;
                lastLine.X2 = endPoint.X;
                lastLine.Y2 = endPoint.Y;
                lastLine.Stroke = Brushes.Black;
                this.ZoomControl.ZCanvas.Children.Add(lastLine);
            }
        }

        /// <summary>
        /// Draws only the first sample, samples equal to the edge's min or max, and the last
        /// sample. Skipped samples still advance count, so the kept points stay at their true
        /// fraction of the edge. The connectors at both nodes are black for non-negative values and
        /// red for negative ones.
        /// </summary>
        private void DrawMinMaxGraph(Dictionary<EdgeModel, List<double>> reaktionenPerEdge)
        {
            var globalMinMax = GetGlobalMinMax(reaktionenPerEdge);

            double maxAbsValue = Math.Max(Math.Abs(globalMinMax.Item1), Math.Abs(globalMinMax.Item2));
            double factor = scaleFactor / maxAbsValue;
            if (maxAbsValue == 0)
            {
                factor = scaleFactor;
            }

            foreach (var edge in reaktionenPerEdge.Keys)
            {
                var values = reaktionenPerEdge[edge];

                var parameters = GetOriginAndRightAngleVector(edge);

                double x = parameters.Item1;
                double y = parameters.Item2;
                double o_y = parameters.Item3;
                double o_x = parameters.Item4;

                double pixelDist = (edge.Length / (values.Count - 1)) * scaleFactor;
                Point endPoint = new Point();
                int count = 0;
                // Holds the last drawn sample, so the closing line at the end node takes that
                // sample's sign colour.
                double lastVal = 0;
                double min = values.Min();
                double max = values.Max();

                foreach (var val in values)
                {
                    if (count == 0)
                    {
                        endPoint = new Point(edge.StartNode.X * scaleFactor + xOffsetPixel, edge.StartNode.Y * scaleFactor + yOffsetPixel);

                        endPoint.X += (val * o_y * factor);
                        endPoint.Y += (val * o_x * factor);
                        var line = new Line();
                        line.X1 = edge.StartNode.X * scaleFactor + xOffsetPixel;
                        line.Y1 = edge.StartNode.Y * scaleFactor + yOffsetPixel;
                        line.X2 = endPoint.X;
                        line.Y2 = endPoint.Y;
                        line.Stroke = val >= 0 ? Brushes.Black : Brushes.Red;
                        this.ZoomControl.ZCanvas.Children.Add(line);

                        lastVal = val;
                        count++;
                    }
                    else
                    {
                        if (val == min || val == max || count == values.Count - 1)
                        {
                            var point = new Point(edge.StartNode.X * scaleFactor + xOffsetPixel, edge.StartNode.Y * scaleFactor + yOffsetPixel);
                            point.X += (count * pixelDist * x);
                            point.Y += (count * pixelDist * y);

                            point.X += (val * o_y * factor);
                            point.Y += (val * o_x * factor);

                            var line = new Line();
                            line.X1 = endPoint.X;
                            line.Y1 = endPoint.Y;
                            line.X2 = point.X;
                            line.Y2 = point.Y;
                            line.StrokeThickness = 1;
                            line.Stroke = Brushes.Black;
                            this.ZoomControl.ZCanvas.Children.Add(line);

                            endPoint = point;
                            lastVal = val;
                        }
                        count++;
                    }
                }

                var lastLine = new Line();
                lastLine.X1 = edge.EndNode.X * scaleFactor + xOffsetPixel;
                lastLine.Y1 = edge.EndNode.Y * scaleFactor + yOffsetPixel;
                lastLine.X2 = endPoint.X;
                lastLine.Y2 = endPoint.Y;
                lastLine.Stroke = lastVal >= 0 ? Brushes.Black : Brushes.Red;
                this.ZoomControl.ZCanvas.Children.Add(lastLine);
            }
        }

        /// <summary>
        /// Reduces each edge to its mean and draws a band: perpendicular lines at both nodes joined
        /// by a line parallel to the edge. Example: means 10 and -5 give factor 5, so the second
        /// edge's band sits -25 px out and is drawn red.
        /// </summary>
        private void DrawAverageGraph(Dictionary<EdgeModel, List<double>> reaktionenPerEdge)
        {
            var averages = new Dictionary<EdgeModel, double>();
            foreach (var key in reaktionenPerEdge.Keys)
            {
                averages.Add(key, reaktionenPerEdge[key].Average());
            }
            // Render only calls this when edges exist, so averages is never empty here.
            double maxAbsValue = Math.Max(Math.Abs(averages.Values.Max()), Math.Abs(averages.Values.Min()));
            double factor = scaleFactor / maxAbsValue;
            if (maxAbsValue == 0)
            {
                factor = scaleFactor;
            }

            foreach (var edge in averages.Keys)
            {
                var average = averages[edge];

                var parameters = GetOriginAndRightAngleVector(edge);

                double x = parameters.Item1;
                double y = parameters.Item2;
                double o_y = parameters.Item3;
                double o_x = parameters.Item4;

                var point = new Point(edge.StartNode.X * scaleFactor + xOffsetPixel, edge.StartNode.Y * scaleFactor + yOffsetPixel);
                point.X += (average * o_y * factor);
                point.Y += (average * o_x * factor);

                var line = new Line();
                line.X1 = edge.StartNode.X * scaleFactor + xOffsetPixel;
                line.Y1 = edge.StartNode.Y * scaleFactor + yOffsetPixel;
                line.X2 = point.X;
                line.Y2 = point.Y;
                line.Stroke = average >= 0 ? Brushes.Black : Brushes.Red;
                this.ZoomControl.ZCanvas.Children.Add(line);

                // Perpendicular line at the end node, offset by the same amount as the one at the
                // start node.
                var lastLine = new Line();
                lastLine.X1 = edge.EndNode.X * scaleFactor + xOffsetPixel;
                lastLine.Y1 = edge.EndNode.Y * scaleFactor + xOffsetPixel;
                lastLine.X2 = lastLine.X1 + (average * o_y * factor);
                lastLine.Y2 = lastLine.Y1 + (average * o_x * factor);
                lastLine.Stroke = average >= 0 ? Brushes.Black : Brushes.Red;
                this.ZoomControl.ZCanvas.Children.Add(lastLine);

                // The parallel line joining both offset ends shows the mean across the whole edge.
                var averageLine = new Line();
                averageLine.X1 = point.X;
                averageLine.Y1 = point.Y;
                averageLine.X2 = lastLine.X2;
                averageLine.Y2 = lastLine.Y2;
                averageLine.Stroke = average >= 0 ? Brushes.Black : Brushes.Red;
                this.ZoomControl.ZCanvas.Children.Add(averageLine);

                // Print value as Label
                var label = GetValueLabel(average);
                label.FontSize = 10;
                this.ZoomControl.ZCanvas.Children.Add(label);
                // The label's top-left corner is placed at the midpoint of the mean line, without
                // rotation.
                Canvas.SetLeft(label, (averageLine.X1 + (averageLine.X2)) / 2);
                Canvas.SetTop(label, (averageLine.Y1 + (averageLine.Y2)) / 2);
            }
        }

        /// <summary>
        /// Draws nodes as orange circles and edges as blue lines, using the same metre-to-pixel
        /// mapping as the reaction curves. Each circle is shifted by half its diameter so that it
        /// is centred on the node. The bounding box of the circles' top-left corners then sets the
        /// canvas minimum size.
        /// </summary>
        private void DrawInputSystem()
        {
            double minX, minY, maxX, maxY;

            minX = double.MaxValue;
            maxX = double.MinValue;
            minY = double.MaxValue;
            maxY = double.MinValue;

            DataInput input = DataManager.Instance.Input;

            foreach (NodeModel node in input.UserNodes)
            {
                Ellipse p = new Ellipse();
                p.Width = nodeDiameter;
                p.Height = nodeDiameter;
                p.Stroke = Brushes.Orange;
                p.StrokeThickness = 2;

                this.ZoomControl.ZCanvas.Children.Add(p);

                double x = node.X * scaleFactor + xOffsetPixel - nodeDiameter / 2;
                double y = node.Y * scaleFactor + yOffsetPixel - nodeDiameter / 2;

                Canvas.SetLeft(p, x);
                Canvas.SetTop(p, y);

                minX = Math.Min(minX, x);
                maxX = Math.Max(maxX, x);
                minY = Math.Min(minY, y);
                maxY = Math.Max(maxY, y);
            }

            foreach (EdgeModel edge in input.UserEdges)
            {
                Line myLine = new Line();
                myLine.Stroke = Brushes.DodgerBlue;
                myLine.StrokeThickness = 2;
                myLine.X1 = edge.StartNode.X * scaleFactor + xOffsetPixel;
                myLine.Y1 = edge.StartNode.Y * scaleFactor + yOffsetPixel;
                myLine.X2 = edge.EndNode.X * scaleFactor + xOffsetPixel;
                myLine.Y2 = edge.EndNode.Y * scaleFactor + yOffsetPixel;
                this.ZoomControl.ZCanvas.Children.Add(myLine);
            }

            // global parameters for systemdrawing
            var maxWidth = maxX - minX + xOffsetPixel + nodeDiameter * 2;
            var maxHeight = maxY - minY + xOffsetPixel + nodeDiameter * 2;

            this.ZoomControl.ZCanvas.MinWidth = maxWidth;
            this.ZoomControl.ZCanvas.MinHeight = maxHeight;
        }

        /// <summary>
        /// Shared handler for both mode radio buttons. It can run while the XAML is still loading,
        /// before the panels exist, hence the null guard.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (LFKPanel == null || LastfallStackPanel == null)
                return;

            if (LFKRadio.IsChecked.Value)
            {
                LFKPanel.Visibility = Visibility.Visible;
                LastfallStackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                // When switching to load cases with nothing selected, the first entry is chosen so
                // the combo is not left empty.
                if (LFCombo.SelectedIndex == -1 && LFCombo.Items.Count > 0)
                    LFCombo.SelectedIndex = 0;

                LFKPanel.Visibility = Visibility.Collapsed;
                LastfallStackPanel.Visibility = Visibility.Visible;
            }
            Render();
        }

        /// <summary>
        /// IsLoaded is already true here, so checking a radio button and assigning a selection each
        /// trigger a redraw before the final Render. Load combinations take priority over load
        /// cases.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DManager.Input.LastfallKombinationen.Count > 0)
            {
                LFKRadio.IsChecked = true;
                SelectedLFK = DManager.Input.LastfallKombinationen[0];
            }
            else if (DManager.Input.Lastfälle.Count > 0)
            {
                LFRadio.IsChecked = true;
                SelectedLastfall = DManager.Input.Lastfälle[0];
            }

            cb_DisplayMethod.SelectedIndex = 0;
            Render();
        }

        /// <summary>
        /// Shared handler for the combo boxes; any selection change simply redraws.
        /// </summary>
        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Render();
        }

        /// <summary>
        /// Adds the current view to the document only when the input system is valid. Display index
        /// 0, and any index other than 1 or 2, maps to InPlace.
        /// </summary>
        private void btnAddImage_Click(object sender, RoutedEventArgs e)
        {
            if (!DataManager.Instance.Input.IsValidSystem)
            {
                return;
            }
            SupportImageValueDisplayType dispType = SupportImageValueDisplayType.InPlace;
            if (cb_DisplayMethod.SelectedIndex == 1)
            {
                dispType = SupportImageValueDisplayType.OnlyMinMax;
            }
            else if (cb_DisplayMethod.SelectedIndex == 2)
            {
                dispType = SupportImageValueDisplayType.Mean;
            }
            // Defaults to the selected combination; it is replaced by the load case only in
            // load-case mode with a case selected.
            object selectedLoad = SelectedLFK;
            if (LFRadio.IsChecked == true && mSelectedLastfall != null)
            {
                selectedLoad = mSelectedLastfall;
            }

            if (selectedLoad != null)
            {
                // Only the load, axis and display style vary with the UI; the remaining arguments
                // are fixed for support-reaction images.
                ImageHandler.AddImage(true, new Rect(0, 0, 0, 0), DocImageType.SupportReactions, selectedLoad, LFKResultDisplayUnit.SumCurveBearingStress, ResultVisualizationType.Average, LoadVisualizationType.Unscaled, false, SelectedAxis, dispType);
                DisplaySnackbarMessage("Grafik wurde zum PDF-Dokument hinzugefügt");
            }
        }

        public void DisplaySnackbarMessage(string message)
        {
            var messageQueue = PolluxSnackbar.MessageQueue;
            // Enqueues on a thread-pool task, so the click handler returns without waiting for the
            // queue.
            Task.Factory.StartNew(() => messageQueue.Enqueue(message));
        }
    }
}
