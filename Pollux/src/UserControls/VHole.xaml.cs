/*
 * Code for a hole control that only keeps its view model: when the DataContext changes to a HoleVM
 * it is stored, and other values leave the stored one unchanged.
 */
using DataModel;
using System.Windows;
using System.Windows.Controls;
using Util;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaktionslogik für VHole.xaml
    /// </summary>
    public partial class VHole : UserControlBase
    {
        HoleVM ViewModel;
        public VHole()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && e.NewValue is HoleVM)
            {
                this.ViewModel = (HoleVM)e.NewValue;
            }
        }
    }
}
