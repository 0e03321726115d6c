/*
 * Edits one load case: the control binds to the Lastfall, lets the user add and remove its area,
 * line and point loads, and can delete the load case from the main view model. The constructor
 * locks the name and type and hides the delete button for the master load case, showing its
 * self-weight section instead. Deleting walks all load combinations, asks once if any of them uses
 * the case, strips it from every combination and then removes it from the list of load cases.
 */
using DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Util;
using System.Windows;
using NuGet;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaction logic for LastfallEditor.xaml
    /// </summary>
    public partial class LastfallEditor : UserControl
    {
        Lastfall mCurrentLastfall;
        public Lastfall CurrentLastfall
        {
            get { return mCurrentLastfall; }
        }

        MainViewModel mMainVM;
        public MainViewModel MainVM
        {
            get { return mMainVM; }
        }

        /// <summary>
        /// Leaves the view model and load case null, so MainVM stays null and btnDeleteLf_Click
        /// does nothing.
        /// </summary>
        public LastfallEditor()
        {
            InitializeComponent();
        }

        public LastfallEditor(MainViewModel vm,Lastfall lastfall)
        {
            
            mMainVM = vm;
            mCurrentLastfall = lastfall;
            // DataContext is set before InitializeComponent so the XAML bindings find the Lastfall
            // as soon as they are created.
            DataContext = lastfall;
            InitializeComponent();
            if (lastfall.IstMasterlastfall)
            {
                EigengewichtUI.Visibility = System.Windows.Visibility.Visible;
                btnDeleteLf.Visibility = Visibility.Collapsed;
                LFNameTextBox.IsEnabled = false;
                LastfallArt_Combo.IsEnabled = false;
            }
            else
            {
                EigengewichtUI.Visibility = System.Windows.Visibility.Collapsed;
                btnDeleteLf.Visibility = Visibility.Visible;
                LFNameTextBox.IsEnabled = true;
                LastfallArt_Combo.IsEnabled = true;
            }
        }

        /// <summary>
        /// The clicked button's DataContext is the row's load; the type check makes the handler
        /// ignore any other context.
        /// </summary>
        private void DeleteSurfaceLoad_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is Flächenlast)
            {
                Flächenlast selectedItem = (Flächenlast)(sender as Button).DataContext;
                mCurrentLastfall.BodyLoads.Remove(selectedItem);
            }
        }

        private void DeleteEdgeLoad_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is Linienlast)
            {
                Linienlast selectedItem = (Linienlast)(sender as Button).DataContext;
                mCurrentLastfall.EdgeLoads.Remove(selectedItem);
            }
        }

        private void DeletePointLoad_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is Punktlast)
            {
                Punktlast selectedItem = (Punktlast)(sender as Button).DataContext;
                mCurrentLastfall.PointLoads.Remove(selectedItem);
            }
        }

        private void NodeGrid_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            // Starts editing on the first click into a cell, skipping cells whose column has no
            // header.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                if ((e.OriginalSource as DataGridCell).Column.Header == null)
                    return;
                (sender as DataGrid).BeginEdit(e);
            }
        }

        private void NeueFlächenlast_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            mCurrentLastfall.BodyLoads.Add(new Flächenlast());
        }

        private void NeueLinienlast_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            mCurrentLastfall.EdgeLoads.Add(new Linienlast());
        }

        private void NeuePunktlast_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            mCurrentLastfall.PointLoads.Add(new Punktlast());
        }

        private void btnDeleteLf_Click(object sender, RoutedEventArgs e)
        {
            if (MainVM != null)
            {
                if (MainVM.Lastfälle.Contains(CurrentLastfall))
                {
                    // ask makes the confirmation appear only once, at the first combination that
                    // uses this load case; Yes leaves the inner loop, while No, Cancel or closing
                    // the box return before anything is removed.
                    bool ask = false;
                    foreach (var kombination in MainVM.LastfallKombinationen)
                    {
                        foreach (var lastfallMitFaktor in kombination.LastfälleMitFaktor)
                        {
                            if (lastfallMitFaktor.CurrentLastfall == CurrentLastfall)
                            {
                                if (!ask)
                                {
                                    ask = true;
                                    if (MessageBox.Show("Der zu löschende Lastfall wird in einer oder mehreren Lastfallkombinationen verwendet. Wenn Sie diesen Lastfall löschen wird er auch aus allen Lastfallkombinationen entfernt.\n\nSoll der Lastfall gelöscht werden?", "Lastfall Löschen", MessageBoxButton.YesNoCancel) != MessageBoxResult.Yes)
                                        return;
                                    else
                                        break;
                                }
                            }
                        }
                        // Removal runs after the inner loop, so the list is not changed while it
                        // is being enumerated; it also removes repeated references and does
                        // nothing in combinations that lack the case.
                        kombination.LastfälleMitFaktor.RemoveAll(lmf => lmf.CurrentLastfall == CurrentLastfall);
                    }
                    // The load case itself goes only after every combination has been cleared of
                    // it.
                    MainVM.Lastfälle.Remove(CurrentLastfall);
                }
            }
        }
    }
}
