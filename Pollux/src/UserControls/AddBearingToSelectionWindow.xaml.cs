/*
 * A dialog that edits the support conditions of the current selection, either its nodes or its
 * edges, chosen with two radio buttons. On load it picks the element kind. UpdateView then sets
 * the three bearing checkboxes to true, false or mixed from the elements' CurrentLager flags, and
 * preselects a spring or beam that all of them share. The checkbox click handler and the edge
 * combo handler refuse or clear checked bearings while a spring or beam is selected. The add
 * button writes the checkbox states and the chosen spring or beam onto every selected element of
 * the active kind, then closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using CentralDataManager;
using DataModel;
using Pollux.SelectionHandler;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaction logic for AddBearingToSelectionWindow.xaml
    /// </summary>
    public partial class AddBearingToSelectionWindow
    {
        /// <summary>
        /// If this is set before UpdateCollections runs, its spring collections are reused;
        /// otherwise the window builds its own from DataManager.
        /// </summary>
        public MainViewModel MainVM { get; set; }

        /// <summary>
        /// With no view model, UpdateCollections builds the combo sources itself. The collections
        /// are plain auto-properties without change notification, so they are filled before
        /// DataContext is set and the XAML is loaded.
        /// </summary>
        public AddBearingToSelectionWindow()
        {
            this.UpdateCollections();

            this.DataContext = this;

            this.InitializeComponent();
        }

        /// <summary>
        /// MainVM is assigned first so that UpdateCollections takes its collections instead of
        /// building new ones.
        /// </summary>
        public AddBearingToSelectionWindow(MainViewModel mainVm)
        {
            this.MainVM = mainVm;

            this.UpdateCollections();

            this.DataContext = this;

            this.InitializeComponent();
        }

        #region Events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Wenn keine Knoten gewählt sind, Kantenlager als Standard verwenden
            if(SelectionHandler.SelectionHandler.SelectedObjects.Where(o => o is NodeModel).Count() == 0)
            {
                this.radioEdges.IsChecked = true;
                this.radioNodes.IsEnabled = false;
            }
            else if(SelectionHandler.SelectionHandler.SelectedObjects.Where(o => o is EdgeModel).Count() == 0)
            {
                this.radioNodes.IsChecked = true;
                this.radioEdges.IsEnabled = false;
            }
            else
            {
                // Both kinds are selected: nodes are the default and both radio buttons stay
                // enabled.
                this.radioNodes.IsChecked = true;
            }

            // In the collections built by UpdateCollections, index 0 is the empty entry;
            // UpdateView may then replace it with a spring shared by all selected elements.
            this.comboNodeSpring.SelectedIndex = 0;
            this.comboEdgeSpring.SelectedIndex = 0;

            this.UpdateView();
        }

        public CompositeCollection NodeSpringCollection { get; set; }
        public CompositeCollection EdgeSpringCollection { get; set; }

        /// <summary>
        /// With a view model, its collections are used as they are. Otherwise each
        /// CompositeCollection gets the empty model as its first item, followed by
        /// CollectionContainers that wrap the DataManager input lists: node springs for nodes, edge
        /// springs and then beams for edges. The combo therefore shows the empty choice at index 0.
        /// </summary>
        private void UpdateCollections()
        {
            if(this.MainVM != null)
            {
                this.NodeSpringCollection = this.MainVM.NodeSpringCollection;
                this.EdgeSpringCollection = this.MainVM.EdgeSpringCollection;
            }
            else
            {
                this.NodeSpringCollection = new CompositeCollection();

                //Empty Spring als erstes ein
                this.NodeSpringCollection.Add(SpringModel.EmptySpring);

                CollectionContainer nodeSpringContainer = new CollectionContainer();
                nodeSpringContainer.Collection = DataManager.Instance.Input.NodeSprings;

                this.NodeSpringCollection.Add(nodeSpringContainer);

                

                this.EdgeSpringCollection = new CompositeCollection();

                //Empty Spring/Beam als erstes ein
                this.EdgeSpringCollection.Add(BeamOrSpring.EmptyModel);

                CollectionContainer edgeSpringContainer = new CollectionContainer();
                edgeSpringContainer.Collection = DataManager.Instance.Input.EdgeSprings;
                
                this.EdgeSpringCollection.Add(edgeSpringContainer);

                CollectionContainer beamContainer = new CollectionContainer();
                beamContainer.Collection = DataManager.Instance.Input.Beams;

                this.EdgeSpringCollection.Add(beamContainer);
            }
        }

        //Überprüft ob alle ausgewählten Lager einheitlich sind. Bspw. wenn mehrere Knoten ausgewählt wurden, sind alle in z gestützt oder nur bei einem der Knoten
        private void UpdateBearingCheckboxes()
        {
            // Both lists are taken from the selection, but only the one matching the active radio
            // button is evaluated.
            var selectedNodes = SelectionHandler.SelectionHandler.SelectedObjects.Where(n => n is NodeModel).ToList();
            var selectedEdges = SelectionHandler.SelectionHandler.SelectedObjects.Where(e => e is EdgeModel).ToList();

            List<object> elements;
            List<object> dws;
            List<object> rus;
            List<object> rvs;

            if (this.radioNodes.IsChecked == true)
            {
                elements = selectedNodes;

                // Each flag is counted separately, so one element can appear in several of these
                // lists.
                dws = selectedNodes.Where(n => (n as NodeModel).CurrentLager.Dw == true).ToList();
                rus = selectedNodes.Where(n => (n as NodeModel).CurrentLager.Ru == true).ToList();
                rvs = selectedNodes.Where(n => (n as NodeModel).CurrentLager.Rv == true).ToList();
            }
            else
            {
                elements = selectedEdges;

                dws = selectedEdges.Where(n => (n as EdgeModel).CurrentLager.Dw == true).ToList();
                rus = selectedEdges.Where(n => (n as EdgeModel).CurrentLager.Ru == true).ToList();
                rvs = selectedEdges.Where(n => (n as EdgeModel).CurrentLager.Rv == true).ToList();
            }

            //Wenn der jeweilige Wert von keinem Element auf true ist, deaktivieren
            if (dws.Count == 0)
            {
                this.chkDw.IsChecked = false;
            }
            // Wenn der Auflagerwert für alle Elemente gleich true ist, aktivieren
            else if (dws.Count == elements.Count)
            {
                this.chkDw.IsChecked = true;
            }
            //Wenn der Wert nur bei einigen Elementen true ist, auf unentschlossen setzen
            else
            {
                // Example: three nodes are selected and two have Dw true. dws.Count is 2, which is
                // neither 0 nor 3, so the box shows the mixed state. With no elements of the
                // active kind, the count is 0 and the box is unchecked.
                this.chkDw.IsChecked = null;
            }

            // Ru and Rv follow the same three-way rule as Dw.
            if (rus.Count == 0)
            {
                this.chkRu.IsChecked = false;
            }

            else if (rus.Count == elements.Count)
            {
                this.chkRu.IsChecked = true;
            }

            else
            {
                this.chkRu.IsChecked = null;
            }

            if (rvs.Count == 0)
            {
                this.chkRv.IsChecked = false;
            }

            else if (rvs.Count == elements.Count)
            {
                this.chkRv.IsChecked = true;
            }

            else
            {
                this.chkRv.IsChecked = null;
            }
        }

        /// <summary>
        /// Serves either radio button; UpdateView reads which one is checked.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateView();
        }

        private void UpdateView()
        {
            // The checkboxes show the new element kind before a shared spring is chosen for it.
            this.UpdateBearingCheckboxes();

            if(this.radioNodes.IsChecked == true)
            {
                // Both kinds share the same three checkboxes and only the labels change: Ru and Rv
                // mean rotation about x and y for nodes, and about the longitudinal and transverse
                // axis for edges.
                this.chkDw.Content = "Lager in z";
                this.chkRu.Content = "Lager um x";
                this.chkRv.Content = "Lager um y";

                this.NodeSpringPanel.Visibility = Visibility.Visible;
                this.EdgeSpringPanel.Visibility = Visibility.Collapsed;

                this.VerifyNodeBearings();
            }
            else
            {
                this.chkDw.Content = "Lager in z";
                this.chkRu.Content = "Lager um Längsachse";
                this.chkRv.Content = "Lager um Querachse";

                this.NodeSpringPanel.Visibility = Visibility.Collapsed;
                this.EdgeSpringPanel.Visibility = Visibility.Visible;

                this.VerifyEdgeBearings();
            }
        }

        /// <summary>
        /// Takes the first edge's BeamOrSpring as the reference and compares each further edge with
        /// !=, stopping at the first mismatch. The combo changes only when all match and the shared
        /// value is not the empty model; otherwise it keeps its current selection. With no edges
        /// selected, the reference stays null and the selection is set to null.
        /// </summary>
        private void VerifyEdgeBearings()
        {
            var selectedEdges = SelectionHandler.SelectionHandler.SelectedObjects.Where(n => n is EdgeModel).ToList();

            BeamOrSpring equalSpring = null;
            bool equalSpringsInSelected = true;

            foreach(EdgeModel em in selectedEdges)
            {
                if(equalSpring == null)
                {
                    equalSpring = em.BeamOrSpring;
                }
                else
                {
                    if(em.BeamOrSpring != equalSpring)
                    {
                        equalSpringsInSelected = false;
                        break;
                    }
                }
            }


            //Combobox nur setzen, wenn alle gleich und nicht Empty sind
            if(equalSpringsInSelected && equalSpring != BeamOrSpring.EmptyModel)
            {
                this.comboEdgeSpring.SelectedItem = equalSpring;
            }
        }

        /// <summary>
        /// Same comparison as VerifyEdgeBearings, applied to each node's Spring and checked against
        /// SpringModel.EmptySpring.
        /// </summary>
        private void VerifyNodeBearings()
        {
            var selectedNodes = SelectionHandler.SelectionHandler.SelectedObjects.Where(n => n is NodeModel).ToList();

            SpringModel equalSpring = null;
            bool equalSpringsInSelected = true;

            foreach (NodeModel node in selectedNodes)
            {
                if (equalSpring == null)
                {
                    equalSpring = node.Spring;
                }
                else
                {
                    if (node.Spring != equalSpring)
                    {
                        equalSpringsInSelected = false;
                        break;
                    }
                }
            }


            //Combobox nur setzen, wenn alle gleich und nicht Empty sind
            if (equalSpringsInSelected && equalSpring != SpringModel.EmptySpring)
            {
                this.comboNodeSpring.SelectedItem = equalSpring;
            }
        }

        /// <summary>
        /// Only elements of the kind chosen by the radio buttons are changed; other elements in the
        /// selection are left alone. Each one receives the combo's selected item, so choosing the
        /// empty entry assigns the empty model in place of any spring or beam it had.
        /// </summary>
        private void btnAddBearing_Click(object sender, RoutedEventArgs e)
        {
            //Bei Auflagerknoten, Lagertyp zuweisen
            if(this.radioNodes.IsChecked == true)
            {
                // A mixed (null) checkbox state leaves each element's own value as it is.
                foreach (NodeModel node in SelectionHandler.SelectionHandler.SelectedObjects.Where(n => n is NodeModel))
                {
                    node.CurrentLager.Dw = this.chkDw.IsChecked ?? node.CurrentLager.Dw;
                    node.CurrentLager.Ru = this.chkRu.IsChecked ?? node.CurrentLager.Ru;
                    node.CurrentLager.Rv = this.chkRv.IsChecked ?? node.CurrentLager.Rv;

                    // The cast yields null if the combo has no selection.
                    node.Spring = (SpringModel)this.comboNodeSpring.SelectedItem;
                }
            }
            else
            {
                foreach (EdgeModel em in SelectionHandler.SelectionHandler.SelectedObjects.Where(ed => ed is EdgeModel))
                {
                    em.CurrentLager.Dw = this.chkDw.IsChecked ?? em.CurrentLager.Dw;
                    em.CurrentLager.Ru = this.chkRu.IsChecked ?? em.CurrentLager.Ru;
                    em.CurrentLager.Rv = this.chkRv.IsChecked ?? em.CurrentLager.Rv;

                    em.BeamOrSpring = (BeamOrSpring)this.comboEdgeSpring.SelectedItem;
                }
            }

            this.Close();
        }

        /// <summary>
        /// Closes without touching the selection.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Index 0 is the empty entry, so only a real spring or beam triggers the check. Only boxes
        /// that are true are cleared; a mixed (null) box is left as it is.
        /// </summary>
        private void comboEdgeSpring_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Also runs while the window loads and Verify*Bearings sets a spring; the checkboxes
            // then already show the elements whose spring it is.
            if((sender as System.Windows.Controls.ComboBox).SelectedIndex != 0)
            {
                if(this.chkDw.IsChecked == true || this.chkRu.IsChecked ==true || this.chkRv.IsChecked == true)
                {
                    MessageBox.Show("Die gleichzeitige Verwendung einer Feder oder eines Balkens mit anderen Lagerbedingungen ist nicht möglich. Die aktivierten Lager werden daher nun deaktiviert.", "Feder/Balken hinzufügen", MessageBoxButton.OK);
                    this.chkDw.IsChecked = false;
                    this.chkRu.IsChecked = false;
                    this.chkRv.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Replaces the checkbox's own toggling and acts on the sender rather than on chkDw itself.
        /// A checked box is always unchecked. An unchecked or mixed box becomes checked only while
        /// the active combo is at index 0; otherwise a message is shown and the box keeps its
        /// state. Example: a mixed box with the combo at index 0 becomes true.
        /// </summary>
        private void chkDw_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var currentCheckbox = (System.Windows.Controls.CheckBox)sender;
            var activeSpringCombo = this.radioNodes.IsChecked == true ? this.comboNodeSpring : this.comboEdgeSpring;

            if (currentCheckbox.IsChecked == true)
            {
                //Wenn die Box schon  aktiv ist, dann deaktivieren wir sie
                currentCheckbox.IsChecked = false;
            }

                //Wenn eine Feder oder ein Balken gewählt ist, ist kein weiteres Lager möglich
            else if (activeSpringCombo.SelectedIndex != 0)
            {
                MessageBox.Show("Die gleichzeitige Verwendung einer Feder oder eines Balkens mit anderen Lagerbedingungen ist nicht möglich.", "Hinweis");
            }
            else
            {
                currentCheckbox.IsChecked = true;
            }

            // Marking the event handled stops the default click toggle, so clicking can never
            // produce the mixed state.
            e.Handled = true;
        }
        #endregion
    }
}
