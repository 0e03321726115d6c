/*
 * Draws one point of the model and ties it to the shared selection. Clicks pass the point's parent
 * model to SelectionHandler, and a handler on the static selection collection turns the ellipse
 * red while that parent is selected. The view model arrives through DataContext and is kept in
 * mViewModel, which the menu and click handlers read, so they rely on it having been set first.
 * The context menu shows an info header only when nothing else is selected, and each of its
 * commands adds the point to the selection before opening a modal window that acts on the
 * selection.
 */
using DataModel;
using Pollux.SelectionHandler;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Util;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaktionslogik für VNode.xaml
    /// </summary>
    public partial class VNode : UserControlBase
    {
        /// <summary>
        /// Null until the DataContext becomes a NodeVM; a later context of another type leaves the
        /// previous value in place.
        /// </summary>
        private NodeVM mViewModel;

        public VNode()
        {
            InitializeComponent();

            // Shows the point-load form of the shared load symbol for a node.
            lastSymbol.PunktlastSymbol.Visibility = Visibility.Visible;

            // This subscribes to the static selection collection, so it fires for every selection
            // change in the model. It is weak, so the collection does not keep a removed node
            // control alive.
            System.Collections.Specialized.CollectionChangedEventManager.AddHandler(SelectionHandler.SelectionHandler.SelectedObjects, SelectedObjects_CollectionChanged);
            // The menu is refreshed on each opening, so the header and the enabled load item match
            // the state at that moment.
            this.ContextMenuOpening += VNode_ContextMenuOpening;
        }

        private void VNode_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // A load can only be added to the load case shown in the system view.
            MenuAddLoadItem.IsEnabled = ViewManager.Instance.CurrentSystemDisplayLastfall != null;
            // Ist kein anderes Objekt ausgewählt?
            if (SelectionHandler.SelectionHandler.SelectedObjects.Count == 0 || (SelectionHandler.SelectionHandler.SelectedObjects.Count == 1 && SelectionHandler.SelectionHandler.SelectedObjects[0] == mViewModel.ParentModel))
            {
                //Ja - Einblenden
                string lager = "";
                // Bearing flags take precedence over a spring; with Dw and Ru set, the text is
                // "Lager: Dw Ru ", keeping the trailing space.
                if (mViewModel.CurrentLager.HasBearing)
                {
                    lager = "Lager: " +
                            (mViewModel.CurrentLager.Dw ? "Dw " : "") +
                            (mViewModel.CurrentLager.Ru ? "Ru " : "") +
                            (mViewModel.CurrentLager.Rv ? "Rv" : "");
                }
                else if (mViewModel.ParentModel.HasSpring)
                {
                    lager = "Lager: " + mViewModel.ParentModel.Spring.Name;
                }
                // Point 4 at (2.345, 1) with no bearing gives "Punkt 4 (2.35/1) ", since
                // coordinates are rounded to two decimals.
                string headerString = $"Punkt {mViewModel.ID} ({Math.Round(mViewModel.ParentModel.X, 2)}/{Math.Round(mViewModel.ParentModel.Y, 2)}) {lager}";

                MenuInfoItem.Header = headerString;
                MenuInfoItem.Visibility = Visibility.Visible;
            }
            else
            {
                // Nein - ausblenden
                MenuInfoItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hebt die Markierung auf wenn ein neues Selektierungsereignis eintritt
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedObjects_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Red while the parent model is in the selection and transparent otherwise, whichever
            // object caused the change.
            if (SelectionHandler.SelectionHandler.SelectedObjects.Contains(mViewModel.ParentModel))
            {
                ClickEllipse.Stroke = new SolidColorBrush(Colors.Red);
            }
            else
            {
                ClickEllipse.Stroke = new SolidColorBrush(Colors.Transparent);
            }
        }

        /// <summary>
        /// NodeClicked uses the Ctrl state to decide whether to replace or extend the selection.
        /// </summary>
        private void Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool ctrlDown = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
            SelectionHandler.SelectionHandler.NodeClicked(mViewModel.ParentModel, ctrlDown);

            if (mViewModel != null)
            {
                // Read after NodeClicked, so IsSelected mirrors the selection as it is after the
                // click rather than flipping blindly.
                mViewModel.IsSelected = SelectionHandler.SelectionHandler.SelectedObjects.Contains(mViewModel.ParentModel);
            }

            // Marking the event handled keeps elements further along the route from handling the
            // same click.
            e.Handled = true;
        }

        /// <summary>
        /// Also hands the node's bearing to the bearing symbol, which draws the node's current
        /// bearing.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is NodeVM)
            {
                mViewModel = (NodeVM)this.DataContext;
                lagerSymbol.ActiveLager = mViewModel.CurrentLager;
            }
        }

        private void AddNodalLoad_Click(object sender, RoutedEventArgs e)
        {
            // Adding the point first lets the dialog act on it even when it was not selected.
            AddToSelection();

            // The load goes into the load case shown in the system view; the menu item is disabled
            // when none is shown.
            AddLoadToSelectionWindow addLoadToSelectionWindow = new AddLoadToSelectionWindow
            {
                SelectedLastfall = (Lastfall)ViewManager.Instance.CurrentSystemDisplayLastfall,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            addLoadToSelectionWindow.ShowDialog();
        }

        private void MovePoint_Click(object sender, RoutedEventArgs e)
        {
            AddToSelection();

            MoveSelectionWindow moveSelectionWindow = new MoveSelectionWindow();
            moveSelectionWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            moveSelectionWindow.ShowDialog();
        }

        private void AddBearing_Click(object sender, RoutedEventArgs e)
        {
            AddToSelection();

            AddBearingToSelectionWindow addBearingToSelectionWindow = new AddBearingToSelectionWindow();
            addBearingToSelectionWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            addBearingToSelectionWindow.ShowDialog();
        }

        /// <summary>
        /// Adds the parent model only if it is absent, so it is never listed twice; the add raises
        /// the change that turns the ellipse red.
        /// </summary>
        private void AddToSelection()
        {
            if (!SelectionHandler.SelectionHandler.SelectedObjects.Contains(this.mViewModel.ParentModel))
            {
                SelectionHandler.SelectionHandler.SelectedObjects.Add(this.mViewModel.ParentModel);
            }
        }
    }
}
