/*
 * Draws one edge of the model and ties it to the shared selection. Clicks pass the edge's parent
 * model to SelectionHandler, and a handler on the static selection collection turns the click line
 * red while that parent is selected. The view model arrives through DataContext and is kept in
 * mViewModel, which the menu and click handlers read, so they rely on it having been set first.
 * The context menu shows an info header only when nothing else is selected, and each of its
 * commands adds the edge to the selection before opening a modal window that acts on the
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
    /// Interaktionslogik für VEdge.xaml
    /// </summary>
    public partial class VEdge : UserControlBase
    {
        /// <summary>
        /// Null until the DataContext becomes an EdgeVM; a later context of another type leaves the
        /// previous value in place.
        /// </summary>
        private EdgeVM mViewModel;

        public VEdge()
        {
            InitializeComponent();

            // Shows the line-load form of the shared load symbol for an edge.
            lastSymbol.LinienlastSymbol.Visibility = Visibility.Visible;

            // The selection collection is static, so this handler runs on every selection change
            // anywhere, not only on clicks on this edge. It is weak, so the collection does not
            // keep a removed edge control alive.
            System.Collections.Specialized.CollectionChangedEventManager.AddHandler(SelectionHandler.SelectionHandler.SelectedObjects, SelectedObjects_CollectionChanged);
            // The menu is refreshed each time it opens, so its header and enabled state reflect
            // the selection and load case at that moment.
            this.ContextMenuOpening+= VEdge_ContextMenuOpening;
        }

        private void VEdge_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // A load can only be added to the load case shown in the system view.
            MenuAddLoadItem.IsEnabled = ViewManager.Instance.CurrentSystemDisplayLastfall != null;
            // Ist kein anderes Objekt ausgewählt?
            if (SelectionHandler.SelectionHandler.SelectedObjects.Count == 0 || (SelectionHandler.SelectionHandler.SelectedObjects.Count == 1 && SelectionHandler.SelectionHandler.SelectedObjects[0] == mViewModel.ParentModel))
            {
                //Ja - Einblenden
                string lager = "";
                // Bearing flags take precedence over a beam or spring; with Dw and Rv set, the
                // text is "Lager: Dw Rv".
                if (mViewModel.CurrentLager.HasBearing)
                {
                    lager = "Lager: " +
                            (mViewModel.CurrentLager.Dw ? "Dw " : "") +
                            (mViewModel.CurrentLager.Ru ? "Ru " : "") +
                            (mViewModel.CurrentLager.Rv ? "Rv" : "");
                }
                else if (mViewModel.ParentModel.HasBeamOrSpring)
                {
                    lager = "Lager: " + mViewModel.ParentModel.BeamOrSpring.Name;
                }
                // For edge 3 from P1 to P2 with length 4.567 and no bearing, the header reads
                // "Linie 3 (P1 - P2) L=4.57 ".
                string headerString = $"Linie {mViewModel.ID} (P{mViewModel.ParentModel.StartNode.ID} - P{mViewModel.ParentModel.EndNode.ID}) L={Math.Round(mViewModel.ParentModel.Length, 2)} {lager}";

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
        /// Removes whichever item is first in the click line's context menu at the moment of the
        /// click.
        /// </summary>
        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            ClickLine.ContextMenu.Items.RemoveAt(0);
        }

        /// <summary>
        /// Every change to the shared selection re-evaluates this edge alone, so an edge leaving
        /// the selection turns transparent even if it was not the one clicked.
        /// </summary>
        private void SelectedObjects_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (SelectionHandler.SelectionHandler.SelectedObjects.Contains(mViewModel.ParentModel))
            {
                ClickLine.Stroke = new SolidColorBrush(Colors.Red);
            }
            else
            {
                ClickLine.Stroke = new SolidColorBrush(Colors.Transparent);
            }
        }

        /// <summary>
        /// Also hands the edge's bearing to the bearing symbol, which draws the edge's current
        /// bearing.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is EdgeVM)
            {
                mViewModel = (EdgeVM)this.DataContext;
                lagerSymbol.ActiveLager = mViewModel.CurrentLager;
            }
        }

        /// <summary>
        /// SelectionHandler decides from the Ctrl state whether the click replaces or extends the
        /// selection.
        /// </summary>
        private void Line_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool ctrlDown = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
            SelectionHandler.SelectionHandler.EdgeClicked(mViewModel.ParentModel, ctrlDown);

            if (mViewModel != null)
            {
                // Toggles on each click regardless of whether the selection handler added or
                // removed the edge.
                mViewModel.WasClicked = !mViewModel.WasClicked;
            }

            // Marking the event handled keeps elements further along the route from reacting to
            // the same click.
            e.Handled = true;
        }

        private void AddEdgeLoad_Click(object sender, RoutedEventArgs e)
        {
            // Putting this edge into the selection first lets the dialog act on it even when it
            // was not selected.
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

        private void MoveEdge_Click(object sender, RoutedEventArgs e)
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
        /// the change that turns the line red.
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
