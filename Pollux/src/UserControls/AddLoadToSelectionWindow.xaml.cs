/*
 * A dialog that applies one set of load values, Dw, Ru and Rv, to the selected nodes and edges
 * within SelectedLastfall. When it loads, it scans SelectionHandler.SelectedObjects to decide
 * which radio buttons are checked and enabled. RadioButton_Checked switches the hints and, for a
 * single selected object, fills the fields from that object's existing load. The confirm button
 * writes the bound values into SelectedLastfall, updating an existing load or adding a new one.
 * SelectedLastfall must be set before the window is shown, because the handlers read it without a
 * null check.
 */
using System.Linq;
using System.Windows;
using System.ComponentModel;

using CentralDataManager;
using DataModel;
using Pollux.SelectionHandler;
using Util;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaktionslogik für AddLoadToSelectionWindow.xaml
    /// </summary>
    public partial class AddLoadToSelectionWindow : System.Windows.Window, INotifyPropertyChanged
    {
        #region PropertyChanged handling
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string name, object newValue = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Variables


        /// <summary>
        /// Backing fields start at 0, so an object gets zero values unless the user types something
        /// or a prefill replaces them.
        /// </summary>
        private double mDw;
        private double mRu;
        private double mRv;

        #endregion

        #region Properties

        public double Dw
        {
            get => mDw;
            set
            {
                // An unchanged value raises no PropertyChanged, so prefilling the same number
                // leaves the bindings quiet.
                if (mDw != value)
                {
                    mDw = value;
                    OnPropertyChanged(nameof(Dw));
                }
            }
        }

        public double Ru
        {
            get => mRu;
            set
            {
                if (mRu != value)
                {
                    mRu = value;
                    OnPropertyChanged(nameof(Ru));
                }
            }
        }

        public double Rv
        {
            get => mRv;
            set
            {
                if (mRv != value)
                {
                    mRv = value;
                    OnPropertyChanged(nameof(Rv));
                }
            }
        }

        /// <summary>
        /// The Lastfall whose PointLoads and EdgeLoads this dialog reads and changes. The caller
        /// assigns it.
        /// </summary>
        public Lastfall SelectedLastfall { get; set; }

        #endregion

        #region Constructor
        public AddLoadToSelectionWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region Eventhandling


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Form data binding
            this.DataContext = this;

            bool nodesInSelection = false;
            bool edgesInSelection = false;

            // Any object that is not a NodeModel counts as an edge here. The loop stops once both
            // kinds are seen. With an empty selection both flags stay false, so both radio buttons
            // end up unchecked and disabled.
            foreach (var o in SelectionHandler.SelectionHandler.SelectedObjects)
            {
                if (o is NodeModel)
                {
                    nodesInSelection = true;
                }
                else
                {
                    edgesInSelection = true;
                }

                if (nodesInSelection && edgesInSelection)
                {
                    break;
                }
            }

            radioEdges.IsChecked = edgesInSelection;
            radioNodes.IsChecked = nodesInSelection;

            radioNodes.IsEnabled = nodesInSelection;
            radioEdges.IsEnabled = edgesInSelection;

            // A null Name shows as an empty label.
            lblSelectedLf.Content = SelectedLastfall.Name ?? "";


        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Node mode shows the third field and uses point-load units. The else branch hides
            // that field and uses per-length units. An IsChecked of null matches neither branch,
            // so nothing changes.
            if (radioNodes.IsChecked == true)
            {
                txtLoadDialogRv.Visibility = Visibility.Visible;
                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtLoadDialogDw, "Last Richtung z [kN]");
                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtLoadDialogRu, "Moment um x [kNm]");

                // Prefll if Node selected
                if (SelectionHandler.SelectionHandler.SelectedObjects.Count == 1)
                {
                    // With one selected object, node mode can only be checked when that object is
                    // a node, because Window_Loaded enables the node button only then.
                    var selectedSingleNode = (NodeModel)SelectionHandler.SelectionHandler.SelectedObjects[0];

                    // Only the first point load on this node is copied into the fields. If there
                    // is none, the fields keep their current values.
                    var l = SelectedLastfall.PointLoads.Where(p => p.Node == selectedSingleNode).FirstOrDefault();
                    if (l != null)
                    {
                        Dw = l.Dw;
                        Ru = l.Ru;
                        Rv = l.Rv;
                    }
                }


            }
            else if (radioNodes.IsChecked == false)
            {
                txtLoadDialogRv.Visibility = Visibility.Hidden;
                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtLoadDialogDw, "Last Richtung z [kN/m]");
                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtLoadDialogRu, "Moment um Längsachse [kNm/m]");

                // Prefll if Edge selected
                if (SelectionHandler.SelectionHandler.SelectedObjects.Count == 1)
                {
                    // This is the same prefill for a single edge, taken from its first matching
                    // entry in EdgeLoads.
                    var selectedSingleEdge = (EdgeModel)SelectionHandler.SelectionHandler.SelectedObjects[0];

                    var l = SelectedLastfall.EdgeLoads.Where(edgeLoad => edgeLoad.Edge == selectedSingleEdge).FirstOrDefault();
                    if (l != null)
                    {
                        Dw = l.Dw;
                        Ru = l.Ru;
                        Rv = l.Rv;
                    }
                }
            }
        }

        private void btnAddLoad_Click(object sender, RoutedEventArgs e)
        {
            // Every selected node and edge gets the same values, whichever radio button is
            // checked. Objects of any other type are skipped.
            foreach (var o in SelectionHandler.SelectionHandler.SelectedObjects)
            {
                if (o is NodeModel)
                {
                    var node = (NodeModel)o;

                    // Looking up an existing load first means that repeated use updates the first
                    // matching load instead of adding a second one for the same node.
                    var load = SelectedLastfall.PointLoads.Where(x => x.Node == node).FirstOrDefault();

                    // If Load is already there, set the loads from dialog
                    if(load != null)
                    {
                        load.Dw = Dw;
                        load.Ru = Ru;
                        load.Rv = Rv;
                    }
                    else
                    {
                        // If null, create a new Loadobject and add it to the lastfall
                        var newLoad = new Punktlast
                        { Dw = Dw, Ru = Ru, Rv = Rv, Node = node };

                        SelectedLastfall.PointLoads.Add(newLoad);
                    }
   
                }
                else if (o is EdgeModel)
                {
                    var edge = (EdgeModel)o;

                    // Edges follow the same update-or-add rule against EdgeLoads, with a
                    // Linienlast as the new entry.
                    var load = SelectedLastfall.EdgeLoads.Where(x => x.Edge == edge).FirstOrDefault();

                    // If Load is already there, set the loads from dialog
                    if (load != null)
                    {
                        load.Dw = Dw;
                        load.Ru = Ru;
                        load.Rv = Rv;
                    }
                    else
                    {
                        // If null, create a new Loadobject and add it to the lastfall
                        var newLoad = new Linienlast() {
                            Dw = Dw,
                            Ru = Ru,
                            Rv = Rv,
                            Edge = edge
                        };

                        SelectedLastfall.EdgeLoads.Add(newLoad);
                    }
                }
            }


            // DialogResult is not set. The changes already sit directly in SelectedLastfall.
            Close();

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling leaves SelectedLastfall untouched and discards the typed values.
            Close();
        }

        #endregion
    }
}
