using CentralDataManager;
using DataModel;
using Pollux.UserControls.Auflager;
using Pollux.UserControls.Beam;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TriangleNet.Geometry;
using Point = System.Windows.Point;
using Util;
using System.Linq;

namespace Pollux.UserControls.ResultVisuals
{
    /// <summary>
    /// Interaktionslogik für ResultViewer.xaml
    /// </summary>
    public partial class ResultViewer : UserControl
    {
        /// <summary>
        /// aktuell gespeichertes Feergebnis
        /// </summary>
        FEResult mCurrentFEResult = null;

        /// <summary>
        /// aktuelles FEResult
        /// </summary>
        public FEResult CurrentFEResult
        {
            get { return mCurrentFEResult; }
            set
            {
                // Setting the same result again does nothing, and null is stored without a redraw,
                // so ResetResult leaves the old triangles on screen.
                if (mCurrentFEResult != value)
                {
                    mCurrentFEResult = value;
                    if (mCurrentFEResult != null) // ist das neue ergebnis vorhanden
                    {
                        // Result werden aktualisiert
                        UpdateResultVizFEObjects();
                        // Triangles werden eingefärbt
                        UpdateHeatmapColors();
                        // Legende wird aktualisiert
                        UpdateLegend();
                    }
                }
            }
        }

        public DataManager DManager
        {
            get { return DataManager.Instance; }
        }
        public ViewManager VManager
        {
            get { return ViewManager.Instance; }
        }

        /// <summary>
        /// ausgewählter Lastfall
        /// </summary>
        Lastfall mSelectedLastfall = null;

        /// <summary>
        /// ausgewählter Lastfall
        /// </summary>
        public Lastfall SelectedLastfall
        {
            get
            {
                return mSelectedLastfall;
            }
            set
            {
                if (mSelectedLastfall != value)
                {
                    mSelectedLastfall = value;
                    UpdateCurrentFEResult();
                }
            }
        }
        /// <summary>
        /// ausgewählte Lastfallkombination
        /// </summary>
        LastfallKombination mSelectedLFK = null;

        /// <summary>
        /// ausgewählte Lastfallkobination
        /// </summary>
        public LastfallKombination SelectedLFK
        {
            get
            {
                return mSelectedLFK;
            }
            set
            {
                if (mSelectedLFK != value)
                {
                    mSelectedLFK = value;
                    UpdateCurrentFEResult();
                }
            }
        }

        /// <summary>
        /// Dictionary, die alle ResultTriangle-Objekte enthält, über deren Element-ID abrufbar sind
        /// </summary>
        Dictionary<int, ResultTriangle> IDResultvisualDict = new Dictionary<int, UserControls.ResultVisuals.ResultTriangle>();

        /// <summary>
        /// initialisiert das resultview
        /// </summary>
        public ResultViewer()
        {


            // The DataContext is set before InitializeComponent so the combo box bindings to
            // DManager and the selected items resolve against this control.
            this.DataContext = this;
            InitializeComponent();

            // PropertyChanged Event vom ViewManager registrieren
            VManager.PropertyChanged += new PropertyChangedEventHandler(VManager_PropertyChanged);
        }

        /// <summary>
        /// aktualisiert den visualisierung, wenn die Variablen (Option, Min/Max Filter, anzuzeigende Resultatgröße) festgelegt wurden
        /// </summary>
        void VManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // am anfang muss das überprüft werden, sonst crasht es
            if (ResultZoomControl == null ||
                (DManager.Output.LFKErgebnisse.Count == 0 &&
                DManager.Output.LastfallErgebnisse.Count == 0))
                return;

            // aktualisiert die farben vom results wenn die anzeigende Größe sich geändert hat
            if ((e.PropertyName == "LFKDisplayUnit" && (bool)LFKRadio.IsChecked)
                || (e.PropertyName == "LFDisplayUnit" && (bool)LFRadio.IsChecked))
            {


                UpdateUnit();
                UpdateHeatmapColors();
                // Legende wird aktualisiert
                UpdateLegend();
            }

            // The filter steps below read the extremes of the shown result.
            if (this.CurrentFEResult == null)
                return;

            // wenn IsFilterEnabled aktualisiert wurde wird min/max auf die min/max wert der aktuellen Lastfallkombination gesetzt 
            if (e.PropertyName == "IsFilterEnabled")
            {
                // Turning the filter on or off resets the bounds to the rounded extremes of the
                // current result.
                FEElementResult maxElementResult = this.CurrentFEResult.MaxFEElementResult;
                FEElementResult minElementResult = this.CurrentFEResult.MinFEElementResult;

                // Values are rounded to 2 decimals so the filter fields show the same numbers that
                // the range checks below compare against.
                VManager.MinimumFilterValue = (Math.Round(minElementResult.GetValue(VManager.LFKDisplayUnit), 2));
                VManager.MaximumFilterValue = (Math.Round(maxElementResult.GetValue(VManager.LFKDisplayUnit), 2));

                // aktualisiert die farben vom results wenn man den Filter umschaltet 
                UpdateHeatmapColors();
                // Legende wird aktualisiert
                UpdateLegend();
            }

            // wenn die Value-Felder einmal aktualisiert wurden muss überprüft werden dass die Werte nicht außerhalb der range von der aktuellen Lastfallkombination 
            // max bzw min liegt nicht 
            if (e.PropertyName == "MinimumFilterValue")
            {
                // A minimum entered below the result's rounded minimum is raised back to it.
                // Setting the property raises this event again, and that second pass does the
                // redraw, so the redraw is only in the else branch.
                if (VManager.MinimumFilterValue < Math.Round(this.CurrentFEResult.MinFEElementResult.GetValue(VManager.LFKDisplayUnit), 2))
                    VManager.MinimumFilterValue = Math.Round(this.CurrentFEResult.MinFEElementResult.GetValue(VManager.LFKDisplayUnit), 2);
                else
                {

                    UpdateHeatmapColors();
                    // Legende wird aktualisiert
                    UpdateLegend();
                }
            }

            if (e.PropertyName == "MaximumFilterValue")
            {
                // Same as the minimum: a maximum above the result's rounded maximum is lowered
                // back to it, and the repeated event redraws.
                if (VManager.MaximumFilterValue > Math.Round(this.CurrentFEResult.MaxFEElementResult.GetValue(VManager.LFKDisplayUnit), 2))
                    VManager.MaximumFilterValue = Math.Round(this.CurrentFEResult.MaxFEElementResult.GetValue(VManager.LFKDisplayUnit), 2);
                else
                {
                    UpdateHeatmapColors();
                    // Legende wird aktualisiert
                    UpdateLegend();
                }
            }

        }

        /// <summary>
        /// aktualisiert das aktuelle FEResult
        /// </summary>
        private void UpdateCurrentFEResult()
        {
            // Abfrage welches ergebnis angezeigt wird 
            if (LFKRadio.IsChecked.Value)
            {
                //dann selektierte Lastfallkombination wird angezeigt
                if (SelectedLFK != null && DManager.Output.LFKErgebnisse.ContainsKey(this.mSelectedLFK))
                {

                    CurrentFEResult = DManager.Output.LFKErgebnisse[this.mSelectedLFK].FEResult;
                }

            }
            // Einzelne Lastfälle
            else
            {
                if (SelectedLastfall != null && DManager.Output.LastfallErgebnisse.ContainsKey(this.mSelectedLastfall))
                {

                    CurrentFEResult = DManager.Output.LastfallErgebnisse[this.mSelectedLastfall].FEResult;

                }
            }

        }

        /// <summary>
        /// diese Macro wird aufgerufen wenn Ergebniswerte der Rechnung erneut berechnet worden sind und nun auch dargestellt werden wollen
        /// </summary>
        public void UpdateResult()
        {
            // The result is chosen first because CreateMesh returns at once when there is no
            // result; the mesh is then rebuilt before the colour and legend steps, since those
            // return when the dictionary is empty.
            UpdateCurrentFEResult();
            CreateMesh();
            //Results aktualisieren
            UpdateResultVizFEObjects();
            //einfärben
            UpdateHeatmapColors();
            // Legende wird aktualisiert
            UpdateLegend();

        }

        /// <summary>
        /// aktualisiert die Results der Resultviszualisierungsdreiecke wenn ein velement/Berechnungsergebnis ausgetauscht wurden
        /// </summary>
        void UpdateResultVizFEObjects()
        {
            // die aktuelle Ergebnis kann nicht Null seinn
            // die Dictionary muss alle erstellten Dreieckobjekte enthalten
            if (CurrentFEResult == null || this.IDResultvisualDict.Count == 0)
            {
                return;
            }

            // für alle gespeicherten ResultTriangle Objekten speicher das neue Element
            foreach (KeyValuePair<int, ResultTriangle> kvp in this.IDResultvisualDict)
                kvp.Value.ElementResult = CurrentFEResult.FEElementResults[kvp.Key + 1];

        }

        /// <summary>
        /// erstellt das System in dassen drin die Heatmap gezeichnet wird
        /// </summary>
        void CreateSystemBackground()
        {
            var dataManager = CentralDataManager.DataManager.Instance;

            // adding nodes
            foreach (NodeModel userNode in dataManager.Input.UserNodes)
            {
                Ellipse node = new Ellipse();
                node.Width = 6;
                node.Height = 6;
                node.StrokeThickness = 0.5;
                node.Stroke = Brushes.Orange;

                node.Opacity = 1;
                ResultZoomControl.ZCanvas.Children.Add(node);

                // The ellipse is 6 wide, so moving it left and up by 3 centres it on the node.
                Canvas.SetLeft(node, (userNode.X * VManager.ScaleFactor) - 3);
                Canvas.SetTop(node, (userNode.Y * VManager.ScaleFactor) - 3);
                node.RenderTransform = new TranslateTransform(VManager.VisualTranslateX, VManager.VisualTranslateY);
            }

            //adding lines
            foreach (EdgeModel edge in dataManager.Input.UserEdges)
            {
                Line line = new Line();
                line.X1 = edge.StartNode.X * VManager.ScaleFactor;
                line.Y1 = edge.StartNode.Y * VManager.ScaleFactor;
                line.X2 = edge.EndNode.X * VManager.ScaleFactor;
                line.Y2 = edge.EndNode.Y * VManager.ScaleFactor;
                line.Stroke = Brushes.DodgerBlue;
                line.StrokeThickness = 1;
                line.Opacity = 1;

                line.RenderTransform = new TranslateTransform(VManager.VisualTranslateX, VManager.VisualTranslateY);
                ResultZoomControl.ZCanvas.Children.Add(line);
                
                // add bearing
                if (edge.HasBearing || (edge.HasBeamOrSpring && DataManager.Instance.Input.LastfallKombinationen.Count > 0))
                {
                    Line hitLine = new Line();
                    hitLine.X1 = edge.StartNode.X * VManager.ScaleFactor;
                    hitLine.Y1 = edge.StartNode.Y * VManager.ScaleFactor;
                    hitLine.X2 = edge.EndNode.X * VManager.ScaleFactor;
                    hitLine.Y2 = edge.EndNode.Y * VManager.ScaleFactor;
                    // The stroke is transparent but not null, so WPF still hit-tests it;
                    // StrokeThickness 4 sets the width of the clickable area.
                    hitLine.Stroke = Brushes.Transparent;
                    hitLine.StrokeThickness = 4;
                    hitLine.Cursor = System.Windows.Input.Cursors.Hand;

                    if (edge.HasBearing)
                        hitLine.ToolTip = string.Format("Doppelklicken um Auflager für Linie {0} anzuzeigen", edge.ID);
                    else if (edge.HasBeamOrSpring && edge.BeamOrSpring is BeamModel)
                        hitLine.ToolTip = string.Format("Doppelklicken um Balkenergebnisse für Linie {0} anzuzeigen", edge.ID);
                    else if (edge.HasBeamOrSpring && edge.BeamOrSpring is SpringModel)
                        hitLine.ToolTip = string.Format("Doppelklicken um Feder-Ergebnisse für Linie {0} anzuzeigen", edge.ID);

                    // weise hitLine das jeweilige Element zu
                    hitLine.Tag = edge;

                    hitLine.RenderTransform = new TranslateTransform(VManager.VisualTranslateX, VManager.VisualTranslateY);
                    ResultZoomControl.ZCanvas.Children.Add(hitLine);

                    hitLine.MouseDown += EdgeHitLine_MouseDown;
                }
            }

        }

        void EdgeHitLine_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2 && sender is Line)
            {
                Line line = sender as Line;

                if (line.Tag != null && line.Tag is EdgeModel)
                {
                    EdgeModel edge = (EdgeModel)line.Tag;

                    // A line with a beam or spring opens the beam window even if it also has a
                    // support.
                    if(edge.HasBeamOrSpring)
                        ShowBeamWindow(edge);
                    else if (edge.HasBearing)
                        ShowAuflagerWindow(edge);
                }


            }
        }

        public void CreateMesh()
        {
            if (this.CurrentFEResult == null)
                return;

            // gecleart alles in dem resultviz.
            ClearResultview();

            LFKResultDisplayUnit displayUnit = ViewManager.Instance.LFKDisplayUnit;

            //creates Triangles in Visaulization and add them to the Dictionary
            AddTrianglesParallel(CentralDataManager.DataManager.Instance.Output.TriangleResult.CurrentTriangles.Values.ToList());

            //add system background 
            CreateSystemBackground();
        }

        /// <summary>
        /// Resultvisu-Dreiecke werden hinzugefügt
        /// </summary>
        private void AddTrianglesParallel(List<TriangleElement> elems)
        {
            //wenn Vektorliniengröße 0 ist werden die Vektorlinien nicht gezeichnet deswegen den wert niedriger setzten für die Berechnung und Zeichung der Vektorlinien
            var zoomcanvas = ResultZoomControl.ZCanvas;

            double gridSize = GlobalSettings.Instance.VectortextGridSize;
            // A small amount is taken off a positive grid size before the grid tests below.
            if (gridSize > 0)
                gridSize -= 0.01;

            // läuft alle angegebenen TriangleElements ab. (added Triangles)
            foreach (TriangleElement tri in elems)
            {
                int triangleID = tri.ID;
                // FEElementResults is keyed one higher than the triangle ID, so triangle 0 reads
                // entry 1; the same +1 offset is used in UpdateResultVizFEObjects and
                // UpdateHeatmapColors and must stay in step across all three.
                FEElementResult result = this.CurrentFEResult.FEElementResults[triangleID + 1];

                //erstellt Dreieck
                Point point0 = new Point(tri.P0.X * ViewManager.Instance.ScaleFactor, tri.P0.Y * ViewManager.Instance.ScaleFactor);
                Point point1 = new Point(tri.P1.X * ViewManager.Instance.ScaleFactor, tri.P1.Y * ViewManager.Instance.ScaleFactor);
                Point point2 = new Point(tri.P2.X * ViewManager.Instance.ScaleFactor, tri.P2.Y * ViewManager.Instance.ScaleFactor);

                ResultTriangle triangleVisual = new ResultTriangle(point0, point1, point2);

                //führt nur aus wenn die Grid Size größer 0 ist, sonst ist der Vektortext immer sichtbar
                if (gridSize > 0)
                {
                    //Triangle original points
                    Point oldP0M = new Point(tri.P0.X, tri.P0.Y);
                    Point oldP1M = new Point(tri.P1.X, tri.P1.Y);
                    Point oldP2M = new Point(tri.P2.X, tri.P2.Y);

                    //X-Min und Y-Min bestimmen
                    double XMin = Math.Min(oldP0M.X, Math.Min(oldP1M.X, oldP2M.X));
                    double YMin = Math.Min(oldP0M.Y, Math.Min(oldP1M.Y, oldP2M.Y));
                    //wenn irgendeiner der Min-Werte(X oder Y) kleiner Null ist, dann alle drei X+-20,Y+-20, damit der Wert größer Null wird
                    if (XMin < 0)
                    {
                        oldP0M.X = oldP0M.X + 20;
                        oldP1M.X = oldP1M.X + 20;
                        oldP2M.X = oldP2M.X + 20;
                        XMin += 20;
                    }
                    if (YMin < 0)
                    {
                        oldP0M.Y = oldP0M.Y + 20;
                        oldP1M.Y = oldP1M.Y + 20;
                        oldP2M.Y = oldP2M.Y + 20;
                        YMin += 20;
                    }
                    double XMax = Math.Max(oldP0M.X, (Math.Max(oldP1M.X, oldP2M.X)));
                    double YMax = Math.Max(oldP0M.Y, (Math.Max(oldP1M.Y, oldP2M.Y)));

                    // nur wenn eine Gitterlinie in X und in Y zwischen Min- und Max-Wert des Dreiecks liegt
                    if (((int)(XMin / gridSize) < (int)(XMax / gridSize)) && ((int)(YMin / gridSize) < (int)(YMax / gridSize)))
                    {
                        // Find the xcoord, ycoord of lower left corner of grid box containing pt
                        double ptxcoord = (int)(XMax / gridSize) * gridSize;
                        double ptycoord = (int)(YMax / gridSize) * gridSize; //lower left corner
                        if (HelperMethods.IsPointInTriangle(new Point(ptxcoord, ptycoord), oldP0M, oldP1M, oldP2M))
                            triangleVisual.IsVectorTextVisible = true;
                    }
                }
                else
                    triangleVisual.IsVectorTextVisible = true;

                triangleVisual.ElementResult = result;

                // fügt Dreieck im Dictionary hinzu
                IDResultvisualDict.Add(triangleID, triangleVisual);
                zoomcanvas.Children.Add(triangleVisual);
            }

        }

        /// <summary>
        /// aktualisiert die anzeige im resultview (solve lastfall bzw lfk)
        /// </summary>
        private void DisplayType_Checked(object sender, RoutedEventArgs e)
        {
            // Checked is raised during InitializeComponent for the radio button with IsChecked
            // set, before the panels further down exist.
            if (SelectedLFKPanel == null || SelectedLastfallPanel == null)
                return;

            if ((bool)LFKRadio.IsChecked)
            {
                LFKDisplayUnit.Visibility = Visibility.Visible;
                LFDisplayUnit.Visibility = Visibility.Hidden;

                SelectedLFKPanel.Visibility = Visibility.Visible;
                SelectedLastfallPanel.Visibility = Visibility.Hidden;

                //dann selektierte Lastfallkombination wird angezeigt
                if (SelectedLFK != null && DManager.Output.LFKErgebnisse.ContainsKey(this.mSelectedLFK))
                    this.CurrentFEResult = DManager.Output.LFKErgebnisse[SelectedLFK].FEResult;
            }
            else
            {
                LFKDisplayUnit.Visibility = Visibility.Hidden;
                LFDisplayUnit.Visibility = Visibility.Visible;

                SelectedLFKPanel.Visibility = Visibility.Hidden;
                SelectedLastfallPanel.Visibility = Visibility.Visible;

                //erster Lastfall wird angezeigt
                if (LFCombo.SelectedIndex == -1 && LFCombo.Items.Count > 0)
                    LFCombo.SelectedIndex = 0;

                if (SelectedLastfall != null && DManager.Output.LastfallErgebnisse.ContainsKey(this.mSelectedLastfall))
                    this.CurrentFEResult = DManager.Output.LastfallErgebnisse[SelectedLastfall].FEResult;

                ViewManager.Instance.SetLFKDisplayUnit();
            }
        }

        /// <summary>
        /// aktualisieren färbt den Resultat bzw deren Triangles eine
        /// </summary>
        public void UpdateHeatmapColors()
        {

            if (CurrentFEResult == null || IDResultvisualDict.Count == 0)
                return;

            LFKResultDisplayUnit displayType = ViewManager.Instance.LFKDisplayUnit;
            var triangleElems = CentralDataManager.DataManager.Instance.Output.TriangleResult.CurrentTriangles;

            double max = 0;
            double min = 0;

            FEElementResult maxElement = this.CurrentFEResult.MaxFEElementResult;
            FEElementResult minElement = this.CurrentFEResult.MinFEElementResult;

            max = maxElement.GetValue(displayType);
            min = minElement.GetValue(displayType);



            // wenn der Mininum und Maximumfilter Aktiv ist so wird min und max werte sich verrändert auf den inputwert
            if (VManager.IsFilterEnabled)
            {
                max = Math.Min(VManager.MaximumFilterValue, max);
                min = Math.Max(VManager.MinimumFilterValue, min);
            }

            double diff = max - min;
            bool maxEqualsMin = (max == min);

            //alle Dreiecke werden mit ihrer Farbe eingefärbt
            foreach (TriangleElement tri in triangleElems.Values)
            {
                int triangleID = tri.ID;
                // Assumes every triangle in CurrentTriangles was added to the dictionary by
                // CreateMesh; if the mesh changed since then, this lookup throws.
                var rTri = IDResultvisualDict[triangleID];

                // Labels auch updaten falls eine änderung vorgemommen wurde
                rTri.UpdateLabels();

                //berechne Heatmap-Farbe
                var ThisResult = this.CurrentFEResult.FEElementResults[tri.ID + 1];

                //nachbar Dreiecke
                ITriangle nachbar0 = tri.BaseTriangle.GetNeighbor(0);
                ITriangle nachbar1 = tri.BaseTriangle.GetNeighbor(1);
                ITriangle nachbar2 = tri.BaseTriangle.GetNeighbor(2);

                FEElementResult res1 = null;
                FEElementResult res2 = null;
                FEElementResult res3 = null;

                // Edge triangles have fewer than three neighbours, so only neighbours that exist
                // are read; the neighbour sum and count are gathered here but the colour is built
                // from this triangle's own value alone.
                int anz = 0;
                if (nachbar0 != null)
                {
                    res1 = this.CurrentFEResult.FEElementResults[nachbar0.ID + 1];
                    anz++;
                }
                if (nachbar1 != null)
                {
                    res2 = this.CurrentFEResult.FEElementResults[nachbar1.ID + 1];
                    anz++;
                }
                if (nachbar2 != null)
                {
                    res3 = this.CurrentFEResult.FEElementResults[nachbar2.ID + 1];
                    anz++;
                }

                double thisVal = ThisResult.GetValue(displayType);
                double sumVal = 0;

                string tooltip = string.Format("ID: {0}\n{1}: {2}", ThisResult.ElementID, displayType.ToString(), thisVal);

                // addieren alle Werte zusammen und in einer variablen wird die werte gespeichert

                if (res1 != null)
                    sumVal += res1.GetValue(displayType);
                if (res2 != null)
                    sumVal += res2.GetValue(displayType);
                if (res3 != null)
                    sumVal += res3.GetValue(displayType);

                double fak = Double.NaN;

                if (!Double.IsNaN(thisVal))
                {
                    if (VManager.IsFilterEnabled)
                    {
                        // Values outside the filter band are clamped to the band edges, so they
                        // take the end colours instead of giving a factor below 0 or above 1.
                        if (thisVal < VManager.MinimumFilterValue)
                            thisVal = VManager.MinimumFilterValue;
                        else if (thisVal > VManager.MaximumFilterValue)
                            thisVal = VManager.MaximumFilterValue;
                    }
                    // Maps the value onto 0..1 between min and max for the heatmap; with min 2 and
                    // max 10 a value of 6 gives 0.5. A NaN value stays NaN here, and when max
                    // equals min this factor is not used.
                    fak = (thisVal - min) / diff;
                }
                SolidColorBrush Col;
                // When every shown value is equal the range is zero and the factor cannot be used,
                // so a fixed colour is chosen instead: the middle of the scale for an all-zero
                // result, the top of the scale otherwise.
                if (maxEqualsMin)
                {
                    if (min == 0)
                        Col = ImageHelper.GetHeatmapColorBrush(0.5);
                    else
                        Col = ImageHelper.GetHeatmapColorBrush(1);
                }
                else
                {
                    //faktor berechnen
                    Col = ImageHelper.GetHeatmapColorBrush(fak);
                }

                rTri.HeatmapColor = Col;
                rTri.SetTooltipText(tooltip);
            }
        }

        /// <summary>
        /// aktualisiert die Einheit der angezeigten Resultatgröße im resultview
        /// </summary>
        private void UpdateUnit()
        {
            if (LFKRadio.IsChecked.Value)
            {
                switch (VManager.LFKDisplayUnit)
                {
                    case LFKResultDisplayUnit.FeldBew:
                    case LFKResultDisplayUnit.FeldBem:
                    case LFKResultDisplayUnit.StützBew:
                    case LFKResultDisplayUnit.StützBem:
                        ResultUnitLabel.Content = "[cm²/m]";
                        break;
                    case LFKResultDisplayUnit.Durchstanzen:
                        ResultUnitLabel.Content = "[cm²/m²]";
                        break;
                    case LFKResultDisplayUnit.FeldM_xx:
                    case LFKResultDisplayUnit.FeldM_xxQuer:
                    case LFKResultDisplayUnit.FeldM_yy:
                    case LFKResultDisplayUnit.FeldM_yyQuer:
                    case LFKResultDisplayUnit.StützM_xx:
                        ResultUnitLabel.Content = "[kNm/m]";
                        break;
                    case LFKResultDisplayUnit.FeldV:
                    case LFKResultDisplayUnit.StützV:
                    case LFKResultDisplayUnit.StützV_MitRest:
                        ResultUnitLabel.Content = "[kN/m]";
                        break;
                    case LFKResultDisplayUnit.FeldV_Bem:
                        ResultUnitLabel.Content = "[kN/m²]";
                        break;
                    case LFKResultDisplayUnit.Setzung:
                        ResultUnitLabel.Content = "[mm]";
                        break;

                    default:
                        ResultUnitLabel.Content = "[ ]";
                        break;
                }
            }
            else if (LFRadio.IsChecked.Value)
            {
                switch (VManager.LFDisplayUnit)
                {
                    case LFResultDisplayUnit.M_xx:
                    case LFResultDisplayUnit.M_xxQuer:
                    case LFResultDisplayUnit.M_yy:
                    case LFResultDisplayUnit.M_yyQuer:
                    case LFResultDisplayUnit.MXY:
                        ResultUnitLabel.Content = "[kNm/m]";
                        break;
                    case LFResultDisplayUnit.V:
                    case LFResultDisplayUnit.Vx:
                    case LFResultDisplayUnit.Vy:
                        ResultUnitLabel.Content = "[kN/m]";
                        break;
                    case LFResultDisplayUnit.V_Bem:
                        ResultUnitLabel.Content = "[kN/m²]";
                        break;
                    case LFResultDisplayUnit.Setzung:
                        ResultUnitLabel.Content = "[mm]";
                        break;

                    default:
                        ResultUnitLabel.Content = "[ ]";
                        break;
                }
            }
        }

        /// <summary>
        /// aktualisiert die aktuelle Legende
        /// </summary>
        void UpdateLegend()
        {
            if (CurrentFEResult == null || IDResultvisualDict.Count == 0)
                return;

            Legend.CurrentFEResult = this.CurrentFEResult;
            Legend.UpdateUI();


        }

        /// <summary>
        /// löscht alle Resultate in dem aktuellen Resultview
        /// </summary>
        public void ClearResultview()
        {
            // The canvas is cleared through the Dispatcher so that it runs on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                // zuerst alle Children im Zoomview löschen
                ResultZoomControl.ZCanvas.Children.Clear();
            });

            // lösche auch die Drecke in der Dictionary raus
            IDResultvisualDict.Clear();
        }

        /// <summary>
        /// setzt das Ergebnis zurück
        /// </summary>
        public void ResetResult()
        {
            CurrentFEResult = null;
            // Prefers load combinations, then single load cases. Changing the radio button and the
            // index updates the selected result through the Checked handler and the bindings; with
            // neither present, the selections are cleared directly.
            if (DManager.Input.LastfallKombinationen.Count > 0)
            {
                LFKRadio.IsChecked = true;
                LFKCombo.SelectedIndex = 0;
            }
            else if (DManager.Input.Lastfälle.Count > 0)
            {
                LFRadio.IsChecked = true;
                LFCombo.SelectedIndex = 0;
            }
            else
            {
                this.mSelectedLastfall = null;
                this.mSelectedLFK = null;
            }


        }

        /// <summary>
        /// Öffnet ein neues AuflagerWindow mit auswählmöglichkeit der auflagerlinie
        /// </summary>
        private void ShowAuflagerWindow_Click(object sender, RoutedEventArgs e)
        {
            ShowAuflagerWindow(null);
        }
        private void ShowAuflagerWindow(EdgeModel edgeToLoad)
        {
            // At most one support window is kept; if it is open, the requested edge is selected
            // and the window is brought to the front instead of opening another.
            if (auflagerWindow != null && auflagerWindow.IsEnabled)
            {
                if (edgeToLoad != null)
                    auflagerWindow.SelectedEdge = edgeToLoad;
                auflagerWindow.Focus();
                return;

            }

            // EdgeToLoad is used only for a new window; an open window gets SelectedEdge instead,
            // as above.
            auflagerWindow = new Auflager.AuflagerWindow();

            // only sets up selected edge if AuflagerWindow is loaded the first time
            if (edgeToLoad != null)
                auflagerWindow.EdgeToLoad = edgeToLoad;

            //registriert das closing event vom fenster damit nicht noch das objekt im speicher verweilt
            auflagerWindow.Closed += new EventHandler(AuflagerWindow_Closed);

            auflagerWindow.SelectedLFK = mSelectedLFK;
            auflagerWindow.Show();
        }
        AuflagerWindow auflagerWindow = null;
        private void AuflagerWindow_Closed(object sender, EventArgs e)
        {
            //unregister closing event
            auflagerWindow.Closed -= new EventHandler(AuflagerWindow_Closed);
            //globale variable des geschlossenen Objekts auf null damit das GC das geschlossene fenster löscht
            auflagerWindow = null;
        }

        private void btnShowBalkenWindow_Click(object sender, RoutedEventArgs e)
        {
            ShowBeamWindow(null);
        }
        private void ShowBeamWindow(EdgeModel edgeToLoad)
        {
            // At most one beam window is kept, in the same way as the support window.
            if (beamWindow != null && beamWindow.IsEnabled)
            {
                if (edgeToLoad != null)
                    beamWindow.SelectedEdge = edgeToLoad;

                beamWindow.Focus();
                return;
            }

            beamWindow = new UserControls.Beam.BeamWindow();
            // only sets up selected edge if BeamWindow is loaded the first time
            if (edgeToLoad != null)
                beamWindow.EdgeToLoad = edgeToLoad;

            beamWindow.Show();
            beamWindow.Closed += BeamWindow_Closed;
        }
        BeamWindow beamWindow = null;
        private void BeamWindow_Closed(object sender, EventArgs e)
        {
            beamWindow.Closed -= BeamWindow_Closed;
            beamWindow = null;
        }

        /// <summary>
        /// Closing a window raises its Closed handler, which sets the field back to null.
        /// </summary>
        public void CloseAllWindows()
        {
            if(auflagerWindow != null)
            {
                auflagerWindow.Close();
            }
            if(beamWindow != null)
            {
                beamWindow.Close();
            }
        }
    }
}
