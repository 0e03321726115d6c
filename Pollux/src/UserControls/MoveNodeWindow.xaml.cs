/*
 * Dialog that moves a single node, either to typed absolute coordinates or by a typed offset. In
 * relative mode, every change of XValue or YValue recomputes ResultingXValue and ResultingYValue
 * from OriginalNode's position and raises change notifications for binding. The header text is
 * shown only when OriginalNode is set, and relative mode reads its position. Confirming parses
 * whichever boxes are visible and writes the new position directly into OriginalNode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaction logic for MoveNodeWindow.xaml
    /// </summary>
    public partial class MoveNodeWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private double mXValue;
        private double mYValue;
        private double mResultingXValue;
        private double mResultingYValue;

        /// <summary>
        /// Raises PropertyChanged for the given property name whenever there are subscribers.
        /// </summary>
        public virtual void OnPropertyChanged(string name, object newValue = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public DataModel.NodeModel OriginalNode { get; set; }
        public double XValue
        {
            get
            {
                return mXValue;
            }

            set
            {
                // Only a real change notifies listeners and recomputes the result.
                if (mXValue != value)
                {
                    mXValue = value;
                    OnPropertyChanged("XValue");
                    UpdateResultingValues();
                }
            }
        }
        public double YValue
        {
            get
            {
                return mYValue;
            }

            set
            {
                if (mYValue != value)
                {
                    mYValue = value;
                    OnPropertyChanged("YValue");
                    UpdateResultingValues();
                }
            }
        }
        public double ResultingXValue
        {
            get
            {
                return mResultingXValue;
            }

            set
            {
                if (mResultingXValue != value)
                {
                    mResultingXValue = value;
                    OnPropertyChanged("ResultingXValue");
                }
            }
        }
        public double ResultingYValue
        {
            get
            {
                return mResultingYValue;
            }

            set
            {
                if (mResultingYValue != value)
                {
                    mResultingYValue = value;
                    OnPropertyChanged("ResultingYValue");
                }
            }
        }

        public MoveNodeWindow()
        {
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads already resolve against this window.
            this.DataContext = this;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Absolute mode is the starting state; the X box gets focus with its content selected,
            // so typing replaces it.
            radioCopyTypeAbsolute.IsChecked = true;
            txtXPos.Focus();
            txtXPos.SelectAll();

            if (OriginalNode != null)
            {
                OriginalNodeMessage.Content = String.Format("Verschieben von Punkt {0} ({1}/{2})", OriginalNode.ID, OriginalNode.X, OriginalNode.Y);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void UpdateResultingValues()
        {
            // Results are computed only in relative mode; in absolute mode they keep their last
            // values and stay hidden. Example: a node at (2, 3) with XValue 1 and YValue -1 gives
            // ResultingXValue 3 and ResultingYValue 2.
            if (radioCopyTypeRelative.IsChecked == true)
            {
                ResultingXValue = OriginalNode.X + XValue;
                ResultingYValue = OriginalNode.Y + YValue;
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Absolute mode hides the result boxes and labels the inputs as new coordinates.
            // Relative mode shows the result boxes, labels the inputs as deltas and recomputes at
            // once, so the results match any deltas typed earlier.
            if (radioCopyTypeAbsolute.IsChecked == true)
            {
                txtResultingXPos.Visibility = Visibility.Collapsed;
                txtResultingYPos.Visibility = Visibility.Collapsed;
                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtXPos, "Neue X-Koordinate");
                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtYPos, "Neue Y-Koordinate");
            }
            else
            {
                txtResultingXPos.Visibility = Visibility.Visible;
                txtResultingYPos.Visibility = Visibility.Visible;
                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtXPos, "Delta(x)");
                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtYPos, "Delta(y)");
                UpdateResultingValues();
            }
        }

        /// <summary>
        /// Reads the target position from the visible text boxes: the input boxes in absolute mode,
        /// or the computed result boxes in relative mode. It then writes that position to
        /// OriginalNode; text that is not a number is reported and the node stays.
        /// </summary>
        private void btnDialogCopyNode_Click(object sender, RoutedEventArgs e)
        {
            var newPosition = new System.Windows.Point();

            try
            {
                // Reads the box text rather than the properties, so the displayed value is what
                // gets used; double.Parse follows the current culture's number format.
                if (radioCopyTypeAbsolute.IsChecked == true)
                {
                    newPosition.X = double.Parse(txtXPos.Text);
                    newPosition.Y = double.Parse(txtYPos.Text);
                }
                else
                {
                    newPosition.X = double.Parse(txtResultingXPos.Text);
                    newPosition.Y = double.Parse(txtResultingYPos.Text);
                }
            }
            catch (FormatException)
            {
                // Invalid input leaves both the node and the dialog unchanged, so the user can
                // correct it.
                MessageBox.Show("Bitte geben Sie gültige Koordinaten an.", "Ungültige Werte", MessageBoxButton.OK);
                return;
            }


            OriginalNode.X = newPosition.X;
            OriginalNode.Y = newPosition.Y;

            Close();
        }

        private void txtXPos_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all on focus lets a new value overwrite the old one instead of being
            // appended to it.
            txtXPos.SelectAll();
        }

        private void txtYPos_GotFocus(object sender, RoutedEventArgs e)
        {
            txtYPos.SelectAll();
        }
    }
}
