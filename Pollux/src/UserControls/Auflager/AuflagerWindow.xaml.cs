/*
 * Shows support reactions for a chosen load case or load case combination: a grid of reactions at
 * nodes with bearings or springs, and a chart of reactions along a chosen edge. The edge, axis,
 * case and combination setters call UpdateVisuals. UpdateVisuals refills the node grid from the
 * stored results and hands the current choices to the embedded AuflagerView before asking it to
 * draw. On load the window picks the first combination, otherwise the first load case, then lists
 * edges with bearings or springs and selects one.
 */
using System;
using CentralDataManager;
using System.Linq;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using LiveCharts;
using LiveCharts.Wpf;
using LiveCharts.Defaults;
using DataModel;
using Dragablz;
using Util;

namespace Pollux.UserControls.Auflager
{
    /// <summary>
    /// Interaktionslogik für AuflagerWindow.xaml
    /// </summary>
    public partial class AuflagerWindow : Window
    {
        #region Properties

        #region Accessors

        /// <summary>
        /// Returns DataManager.Instance on every access.
        /// </summary>
        public CentralDataManager.DataManager DManager
        {
            get { return CentralDataManager.DataManager.Instance; }
        }

        /// <summary>
        /// Redraws only when the value changes; assigning the current combination again does
        /// nothing.
        /// </summary>
        public LastfallKombination SelectedLFK
        {
            get { return mSelectedLFK; }
            set
            {
                if (value != mSelectedLFK)
                {
                    mSelectedLFK = value;
                    UpdateVisuals();
                }
            }
        }
        private LastfallKombination mSelectedLFK;

        public Lastfall SelectedLastfall
        {
            get { return mSelectedLastfall; }
            set
            {
                if (value != mSelectedLastfall)
                {
                    mSelectedLastfall = value;
                    UpdateVisuals();
                }
            }
        }
        private Lastfall mSelectedLastfall;

        /// <summary>
        /// UpdateNodeGrid clears and refills this instance instead of replacing it, so anything
        /// bound to it sees the changes.
        /// </summary>
        private ObservableCollection<NodeWithReaction> mNodesWithReactions = new ObservableCollection<NodeWithReaction>();
        public ObservableCollection<NodeWithReaction> NodesWithReactions
        {
            get { return mNodesWithReactions; }
            private set { mNodesWithReactions = value; }
        }

        private ObservableCollection<EdgeModel> mEdgesWithBearings = new ObservableCollection<EdgeModel>();
        public ObservableCollection<EdgeModel> EdgesWithBearings
        {
            get { return mEdgesWithBearings; }
            private set { mEdgesWithBearings = value; }
        }

        /// <summary>
        /// Also moves the edge combo's selection to the new edge before redrawing; an unchanged
        /// value skips both steps.
        /// </summary>
        public EdgeModel SelectedEdge
        {
            get => mSelectedEdge;
            set
            {
                if(mSelectedEdge != value)
                {
                    mSelectedEdge = value;
                    cb_SelectedEdge.SelectedItem = value;
                    UpdateVisuals();
                }
            }
        }
        private EdgeModel mSelectedEdge;

        /// <summary>
        /// Edge to preselect when the window loads; it is used only if it is among
        /// EdgesWithBearings, and it is reset to null afterwards.
        /// </summary>
        public EdgeModel EdgeToLoad { get; set; }

        /// <summary>
        /// Unlike the other setters, this one redraws on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public AxisType SelectedAxis
        {
            get => mSelectedAxis;
            set
            {
                mSelectedAxis = value;
                UpdateVisuals();
            }
        }
        private AxisType mSelectedAxis;
        #endregion

        #endregion

        #region Constructor

        public AuflagerWindow()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this window's own properties.
            this.DataContext = this;

            // The axis combo is filled from each AxisType value once (aliases share a value) instead of through a binding.
            cb_SelectedAxis.ItemsSource = Enum.GetValues(typeof(AxisType)).Cast<AxisType>().Distinct();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the list from scratch: an edge qualifies if it has a bearing or if its
        /// beam-or-spring object is a SpringModel.
        /// </summary>
        private void fillEdgesWithBearings()
        {
            EdgesWithBearings.Clear();

            foreach (EdgeModel edge in DManager.Input.UserEdges)
            {
                if (edge.HasBearing)
                {
                    EdgesWithBearings.Add(edge);
                    continue;
                }
                else if (edge.HasBeamOrSpring && (edge.BeamOrSpring is SpringModel))
                {
                    EdgesWithBearings.Add(edge);
				}
            }
        }

        /// <summary>
        /// Order matters here. The chart gets the edge and axis first, then only the item matching
        /// the checked radio button, whose setter clears the other choice, and only then Visualize.
        /// The start-end label changes only when the edge and both its nodes exist; otherwise it
        /// keeps its old text.
        /// </summary>
        public void UpdateVisuals()
        {
            UpdateNodeGrid();
            AuflagerLineChart.SelectedEdge = SelectedEdge;
            AuflagerLineChart.SelectedAxis = SelectedAxis;
            if (LFKRadio.IsChecked.Value)
                AuflagerLineChart.SelectedLFK = SelectedLFK;
            else
                AuflagerLineChart.SelectedLastfall = SelectedLastfall;
            AuflagerLineChart.Visualize();

            if(SelectedEdge != null && SelectedEdge.StartNode != null && SelectedEdge.EndNode != null)
                lblStartEndPoint.Content = string.Format("{0} - {1}",SelectedEdge.StartNode.ID, SelectedEdge.EndNode.ID);
        }

        /// <summary>
        /// Picks the result of the combination or load case that matches the checked radio button.
        /// When none is stored, the grid stays empty and the grid and message keep their previous
        /// visibility.
        /// </summary>
        private void UpdateNodeGrid()
        {
            NodesWithReactions.Clear();
            OOFEMResult oofemErgebnis = null;

            if (LFKRadio.IsChecked.Value)
            {
                if (mSelectedLFK != null && DManager.Output.LFKErgebnisse.ContainsKey(mSelectedLFK))
                    oofemErgebnis = DManager.Output.LFKErgebnisse[mSelectedLFK].OOFEMResult;
            }
            else
            {
                if (mSelectedLastfall != null && DManager.Output.LastfallErgebnisse.ContainsKey(mSelectedLastfall))
                    oofemErgebnis = DManager.Output.LastfallErgebnisse[mSelectedLastfall].OOFEMResult;
            }

            if (oofemErgebnis == null)
                return;

            foreach(NodeModel node in DManager.Input.UserNodes)
            {
                if(node.HasBearing || node.HasSpring)
                {
                    // The lookup by node ID expects a result entry for every node with a bearing
                    // or spring.
                    OOFEMNodeResult nodeRes = oofemErgebnis.NodeResults[node.ID];
                    NodeWithReaction n = new NodeWithReaction();
                    n.ID = node.ID;
                    // Reactions of Dof3, Dof4 and Dof5 are multiplied by 1000 and rounded to two
                    // decimals, so 0.0123456 becomes 12.35.
                    n.ReactionDw = Math.Round(nodeRes.Dof3.Reaction * 1000, 2);
                    n.ReactionRu = Math.Round(nodeRes.Dof4.Reaction * 1000, 2);
                    n.ReactionRv = Math.Round(nodeRes.Dof5.Reaction * 1000, 2);
                    NodesWithReactions.Add(n);

                }
            }

            // With no supported nodes, the grid is hidden and a message is shown in its place.
            if (NodesWithReactions.Count == 0)
            {
                dtgrdPunktAuflager.Visibility = Visibility.Hidden;
                labelNoNodeMessge.Visibility = Visibility.Visible;
            }
            else
            {
                dtgrdPunktAuflager.Visibility = Visibility.Visible;
                labelNoNodeMessge.Visibility = Visibility.Hidden;
            }

        }


        #endregion

        #region EventHandlers

        /// <summary>
        /// A combination is preferred over a single load case; assigning it through the setter
        /// already triggers a redraw.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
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
            else
            {
                MessageBox.Show("Es wurden keine Lastfälle definiert. Bitte erstellen Sie mindestens einen Lastfall, um gültige Ergebnisse zu erhalten", "Keine Lastfälle vorhanden", MessageBoxButton.OK);
                Close();
            }

            fillEdgesWithBearings();

            // The SelectedEdge setter redraws only when the edge changes, so the explicit
            // UpdateVisuals also covers an edge that was already selected.
            if (EdgesWithBearings.Count > 0)
            {
                if(EdgeToLoad != null && EdgesWithBearings.Contains(EdgeToLoad))
                {
                    SelectedEdge = EdgeToLoad;
                    EdgeToLoad = null;
				}
                else
                {
                    SelectedEdge = EdgesWithBearings[0];
                }
                UpdateVisuals();
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The handler can fire while the XAML is still loading, before these panels exist, so
            // it returns early in that case.
            if (LFKPanel == null || LastfallStackPanel == null)
                return;

            if (LFKRadio.IsChecked.Value)
            {
                LFKPanel.Visibility = Visibility.Visible;
                LastfallStackPanel.Visibility = Visibility.Hidden;
            }
            else
            {
                // When switching to load cases with none chosen, the first entry of LFCombo is
                // selected.
                if (LFCombo.SelectedIndex == -1 && LFCombo.Items.Count > 0)
                {
                    LFCombo.SelectedIndex = 0;
                }
                LFKPanel.Visibility = Visibility.Hidden;
                LastfallStackPanel.Visibility = Visibility.Visible;
            }
            UpdateVisuals();

        }
        #endregion


    }

    /// <summary>
    /// One row of the node reaction grid; UpdateNodeGrid stores the three values already scaled and
    /// rounded.
    /// </summary>
    public class NodeWithReaction
    {
        public int ID { get; set; }
        public double ReactionDw { get; set; }
        public double ReactionRu { get; set; }
        public double ReactionRv { get; set; }
    }
}
