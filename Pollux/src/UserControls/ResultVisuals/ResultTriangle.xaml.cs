/*
 * A WPF control that draws one finite-element result triangle, fills it with a heatmap brush, and
 * can overlay an L-shaped pair of vector lines with two value labels. The constructor builds the
 * polygon and line geometry once, then listens to the ViewManager singleton, whose property
 * changes are routed to SetMode, UpdateLabels, UpdateFontSize and UpdateFilterBehavior. The mode
 * sets the brush opacity (1 for Filling, 0.5 for Vector, 0 for Ghost) and whether lines and labels
 * show. IsVectorTextVisible overrides both: while it is false, they stay collapsed. ElementResult
 * must be set before labels are refreshed in a non-Filling mode, because UpdateLabels reads it
 * directly.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Util;
using CentralDataManager;
using Util.PropertyChanged;
using DataModel;
using System.Windows.Threading;

namespace Pollux.UserControls.ResultVisuals
{
    /// <summary>
    /// Interaction logic for ResultTriangle.xaml
    /// </summary>
    public partial class ResultTriangle : UserControlBase, INotifyPropertyChanged
    {


        /// <summary>
        /// Length of each of the two vector strokes in canvas units; with 2 the L rises 2 units and
        /// then runs 2 units right.
        /// </summary>
        private double VectorLineLength = 2;

        /// <summary>
        /// Defaults to false, and while false both visibility setters collapse lines and labels
        /// whatever is requested; it is only read when those setters run.
        /// </summary>
        public bool IsVectorTextVisible;
        /// <summary>
        /// Bottom end of the vertical stroke; UpdateLabelPosition uses its Y for the label tops.
        /// </summary>
        private Point vectorLineStartPoint;
        /// <summary>
        /// Corner where both strokes meet; UpdateLabelPosition uses its X for the label left edge.
        /// </summary>
        private Point vectorLineMidPoint;



        public Brush HeatmapColor
        {
            get
            {
                return mHeatmapColor;
            }
            set
            {
                // Reference comparison, so assigning the same brush again does nothing.
                if (mHeatmapColor != value)
                {
                    mHeatmapColor = value;

                    // The brush passed in is changed in place and then frozen, so it must not
                    // already be frozen; SetMode passes a fresh Clone for that reason. Opacity
                    // comes from currentMode at the moment of assignment.
                    if (currentMode == ResultVisualizationType.Filling)
                    {
                        mHeatmapColor.Opacity = 1f;
                    }
                    else if (currentMode == ResultVisualizationType.Vector)
                    {
                        mHeatmapColor.Opacity = 0.5f;
                    }
                    else if (currentMode == ResultVisualizationType.Ghost)
                    {
                        mHeatmapColor.Opacity = 0f;
                    }

                    // Frozen brushes are immutable, so later mode changes clone this one instead
                    // of editing it.
                    mHeatmapColor.Freeze();
                    // OnPropertyChanged ignores the value argument and raises only the name, which
                    // the XAML bindings against this control pick up.
                    OnPropertyChanged("HeatmapColor", mHeatmapColor);
                }
            }
        }

        private Brush mHeatmapColor = Brushes.White;

        public ResultTriangle(Point p0, Point p1, Point p2)
        {
            InitializeComponent();

            // The tooltip follows the mouse; its placeholder content is meant to be replaced
            // through SetTooltipText.
            var tooltip = new ToolTip();
            tooltip.Content = "AAA";
            tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
            this.ToolTip = tooltip;
            // IsVectorTextVisible is still false here, so the lines start collapsed.
            SetVectorPathVisibility(false);

            // XAML bindings such as HeatmapColor resolve against this control itself.
            this.DataContext = this;
            UpdateGeometry(p0, p1, p2);
            // Subscribes to the shared ViewManager so mode, unit, filter and font changes reach
            // every triangle; weakly, so the singleton does not keep a removed triangle alive.
            PropertyChangedEventManager.AddHandler(ViewManager.Instance, ViewManager_PropertyChanged, string.Empty);
        }

        public void SetTooltipText(string text)
        {
            // When no tooltip exists, this creates an empty one and returns, so the given text is
            // not applied on this call.
            if (this.ToolTip == null)
            {
                var tooltip = new ToolTip();
                tooltip.Content = "";
                tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                this.ToolTip = tooltip;
                return;
            }

            (this.ToolTip as ToolTip).Content = text;
        }

        public CentralDataManager.FEElementResult ElementResult
        {
            get
            {
                return mElementResult;
            }
            set
            {
                // UpdateLabels returns early in Filling mode; otherwise it reads this value, so it
                // must not be null in Vector or Ghost mode.
                mElementResult = value;
                UpdateLabels();
                UpdateFilterBehavior();
            }
        }

        CentralDataManager.FEElementResult mElementResult;


        /// <summary>
        /// The subscription uses an empty property name, so this handler receives every ViewManager
        /// change and filters by name string.
        /// </summary>
        private void ViewManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ResVizType")
            {
                SetMode(ViewManager.Instance.ResVizType);
                UpdateFilterBehavior();
            }
            else if (e.PropertyName == "LFKDisplayUnit")
            {
                // In Filling mode the labels are hidden, so they are not recomputed here; SetMode
                // calls UpdateLabels when it switches to Vector or Ghost.
                if (currentMode == ResultVisualizationType.Vector || currentMode == ResultVisualizationType.Ghost)
                {
                    UpdateLabels();
                }

                UpdateFilterBehavior();
            }
            else if (e.PropertyName == "IsFilterEnabled" || e.PropertyName == "MinimumFilterValue" || e.PropertyName == "MaximumFilterValue")
            {
                UpdateFilterBehavior();
            }
            else if (e.PropertyName == "FontSize")
            {
                UpdateFontSize(ViewManager.Instance.FontSize);
            }
        }

        private void UpdateFilterBehavior()
        {
        }


        private void UpdateGeometry(Point p0, Point p1, Point p2)
        {
            var points = new PointCollection(3);
            points.Add(p0);
            points.Add(p1);
            points.Add(p2);

            // Freezing makes the point list immutable once it is handed to the polygon.
            points.Freeze();
            Triangle.Points = points;

            var triangleCenter = HelperMethods.GetTriangleCenter(p0, p1, p2, -0.3, -0.3);

            // Y grows downward in WPF, so the stroke goes up from start to corner and then right.
            // With center (10,10) and length 2: start (9,11), corner (9,9), end (11,9).
            Point lineAstart = new Point(triangleCenter.X - VectorLineLength / 2, triangleCenter.Y + VectorLineLength / 2);
            Point lineAEnd = new Point(lineAstart.X, lineAstart.Y - VectorLineLength);
            Point lineBEnd = new Point(lineAEnd.X + VectorLineLength, lineAEnd.Y);

            vectorLineStartPoint = lineAstart;
            vectorLineMidPoint = lineAEnd;

            VectorLine1.X1 = lineAstart.X;
            VectorLine1.Y1 = lineAstart.Y;
            VectorLine1.X2 = lineAEnd.X;
            VectorLine1.Y2 = lineAEnd.Y;

            VectorLine2.X1 = lineAEnd.X;
            VectorLine2.Y1 = lineAEnd.Y;
            VectorLine2.X2 = lineBEnd.X;
            VectorLine2.Y2 = lineBEnd.Y;
            

            // Labels are anchored to the points just computed, so they must be placed after them.
            UpdateLabelPosition();
        }

        public void UpdateLabels()
        {
            // Reads the ViewManager mode rather than currentMode, because SetMode calls this
            // method before it updates currentMode.
            if(ViewManager.Instance.ResVizType == ResultVisualizationType.Filling)
            {
                return;
            }
            
            var displayUnit = ViewManager.Instance.LFKDisplayUnit;

            // Rounding to two decimals means a component below 0.005 in magnitude counts as zero
            // in the tests below; for example, 0.004 becomes 0.
            var xValue = Math.Round(ElementResult.GetValue(displayUnit, 'x'), 2);
            var yValue = Math.Round(ElementResult.GetValue(displayUnit, 'y'), 2);

            // Single-axis units show only x, with a space in the second label and the lines
            // hidden. If x is 0 for such a unit, the next branch runs; for example, N with x 0 and
            // y 3 shows both values and the lines.
            if (HasDisplayunitOnlyXAxis(displayUnit) && xValue != 0)
            {
                // Formatting uses Globals.CurrentCulture, so the decimal separator follows that
                // culture.
                VectorValueText.UnicodeString = xValue.ToString(Globals.CurrentCulture);
                VectorValueText2.UnicodeString = " ";
                SetVectorPathVisibility(false);
                SetVectorTextVisibility(true);


            }
            else if ( (xValue != 0 || yValue != 0) )
            {
                VectorValueText.UnicodeString = xValue.ToString(Globals.CurrentCulture);
                VectorValueText2.UnicodeString = yValue.ToString(Globals.CurrentCulture);
                SetVectorPathVisibility(true);
                SetVectorTextVisibility(true);
            }
            else
            {
                // Both components round to zero, so lines and labels are hidden and the text is
                // blanked with a space.
                SetVectorPathVisibility(false);
                SetVectorTextVisibility(false);
                VectorValueText.UnicodeString = " ";
                VectorValueText2.UnicodeString = " ";
            }
        }

        private void UpdateLabelPosition()
        {
            // The second label sits one em below the first, so it moves with the font size. With
            // em size 3, the first label's top is vectorLineStartPoint.Y - 1.8 and the second's
            // is vectorLineStartPoint.Y + 1.
            double glyphOffset = VectorValueText.FontRenderingEmSize;


            // Both labels sit 0.4 units right of the corner.
            Canvas.SetLeft(VectorValueText, vectorLineMidPoint.X + 0.4);
            Canvas.SetTop(VectorValueText, vectorLineStartPoint.Y - 1.8);

            Canvas.SetLeft(VectorValueText2, vectorLineMidPoint.X + 0.4);
            Canvas.SetTop(VectorValueText2, vectorLineStartPoint.Y + glyphOffset - 2);
        }


        private void UpdateFontSize(FontsizeLevel newLevel)
        {
            // This default of 3 applies to any level not listed in the switch.
            double emSize = 3.0;
            switch (newLevel)
            {
                case FontsizeLevel.VerySmall:
                    emSize = 1;
                    break;
                case FontsizeLevel.Smallest:
                    emSize = 2;
                    break;
                case FontsizeLevel.Small:
                    emSize = 3;
                    break;
                case FontsizeLevel.Medium:
                    emSize = 4;
                    break;
                case FontsizeLevel.Large:
                    emSize = 5;
                    break;
                case FontsizeLevel.Largest:
                    emSize = 6;
                    break;
            }
            
            VectorValueText.FontRenderingEmSize = emSize;
            VectorValueText2.FontRenderingEmSize = emSize;
            
            // The second label's top depends on the em size, so it must be repositioned after a
            // size change.
            UpdateLabelPosition();
        }

        /// <summary>
        /// Starts at the enum's default value, and SetMode returns early on an equal mode, so a
        /// first request for that same value changes nothing.
        /// </summary>
        private ResultVisualizationType currentMode;

        public void SetMode(ResultVisualizationType newMode)
        {
            if (newMode == currentMode)
                return;
            Brush newBrush = null;

            if (newMode == ResultVisualizationType.Filling)
            {
                // The current brush is frozen by the HeatmapColor setter, so its opacity is
                // changed on a copy.
                newBrush = HeatmapColor.Clone();
                newBrush.Opacity = 1;

                SetVectorPathVisibility(false);
                SetVectorTextVisibility(false);
            }
            else if (newMode == ResultVisualizationType.Vector)
            {
                newBrush = HeatmapColor.Clone();
                newBrush.Opacity = 0.5;

                SetVectorPathVisibility(true);
                SetVectorTextVisibility(true);
                UpdateLabels();
            }
            else if (newMode == ResultVisualizationType.Ghost)
            {
                newBrush = HeatmapColor.Clone();
                newBrush.Opacity = 0;

                SetVectorPathVisibility(true);
                SetVectorTextVisibility(true);
                UpdateLabels();
            }

            // currentMode is set before HeatmapColor, so the setter applies the new mode's
            // opacity.
            currentMode = newMode;
            HeatmapColor = newBrush;
        }

        private void SetVectorPathVisibility(bool isVisible)
        {
            // Collapsed rather than Hidden, so hidden elements take no layout space.
            Visibility isVisibleVisibility = (isVisible == true ? Visibility.Visible : Visibility.Collapsed);
            if(IsVectorTextVisible == false)
            {
                isVisibleVisibility = Visibility.Collapsed;
            }
            VectorLine1.Visibility = isVisibleVisibility;
            VectorLine2.Visibility = isVisibleVisibility;
        }

        private void SetVectorTextVisibility(bool isVisible)
        {
            Visibility isVisibleVisibility = (isVisible == true ? Visibility.Visible : Visibility.Collapsed);
            if (IsVectorTextVisible == false)
            {
                isVisibleVisibility = Visibility.Collapsed;
            }
            VectorValueText.Visibility = isVisibleVisibility;
            VectorValueText2.Visibility = isVisibleVisibility;
        }

        public event PropertyChangedEventHandler PropertyChanged;


        public virtual void OnPropertyChanged(string name, object newValue = null)
        {
            // Copying to a local means the handler list cannot change between the null check and
            // the call.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        private void ResultTriangle_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the global mode once the control is loaded, so triangles created before a
            // mode change still match it.
            SetMode(ViewManager.Instance.ResVizType);
        }

        /// <summary>
        /// These units carry only an x component; for every other unit both x and y are shown.
        /// </summary>
        private bool HasDisplayunitOnlyXAxis(LFKResultDisplayUnit displayUnit)
        {
            return (displayUnit == LFKResultDisplayUnit.N || displayUnit == LFKResultDisplayUnit.Nm ||
                displayUnit == LFKResultDisplayUnit.ABSN || displayUnit == LFKResultDisplayUnit.ABSNm ||
                displayUnit == LFKResultDisplayUnit.Deg || displayUnit == LFKResultDisplayUnit.kN ||
                displayUnit ==LFKResultDisplayUnit.kNm);

        }
    }
    

}
