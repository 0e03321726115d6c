/*
 * Edits one load combination: the user picks a Lastfall from a source list to append it as a
 * LastfallMitFaktor, removes a selected entry from the target list, or deletes the whole
 * combination from the main view model. The control is its own DataContext, so its bindings reach
 * the combination and the view model through its two properties.
 */
using DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaction logic for LastfallKombinator.xaml
    /// </summary>
    public partial class LastfallKombinator : UserControl
    {
        LastfallKombination mLFKombination;
        public LastfallKombination LFKombination
        {
            get { return mLFKombination; }
            set
            {
                if (mLFKombination != value)
                {
                    mLFKombination = value;
                }
            }
        }

        MainViewModel mMainVM;
        public MainViewModel MainVM
        {
            get { return mMainVM; }
            set
            {
                if (mMainVM != value)
                {
                    mMainVM = value;
                }
            }
        }

        /// <summary>
        /// Both properties are set before InitializeComponent; they raise no change notice, so
        /// values assigned after the XAML bindings resolve would not reach the view.
        /// </summary>
        public LastfallKombinator(LastfallKombination lfk, MainViewModel mainVM)
        {
            this.MainVM = mainVM;
            DataContext = this;
            LFKombination = lfk;

            InitializeComponent();
        }

        /// <summary>
        /// A new entry keeps the factor LastfallMitFaktor starts with, and nothing here checks
        /// whether the Lastfall is already in the combination.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            Lastfall selectedLastfall = (Lastfall)LastfallSource.SelectedItem;

            if (selectedLastfall == null)
                return;

            LastfallMitFaktor lastfallmitfaktor = new LastfallMitFaktor();
            lastfallmitfaktor.CurrentLastfall = selectedLastfall;

            LFKombination.LastfälleMitFaktor.Add(lastfallmitfaktor);
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            LastfallMitFaktor lastfallmitfaktor = (LastfallMitFaktor)LastfallTarget.SelectedItem;

            if (lastfallmitfaktor == null)
                return;

            LFKombination.LastfälleMitFaktor.Remove(lastfallmitfaktor);
        }

        /// <summary>
        /// Nothing happens when no view model was given or the combination is no longer in its
        /// list.
        /// </summary>
        private void btnDeleteLfk_Click(object sender, RoutedEventArgs e)
        {
            if (MainVM != null)
            {
                if (MainVM.LastfallKombinationen.Contains(LFKombination))
                {
                    MainVM.LastfallKombinationen.Remove(LFKombination);
                }
            }
        }
    }
}
