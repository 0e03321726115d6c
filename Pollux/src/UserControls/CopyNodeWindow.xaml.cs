/*
 * A dialog that copies OriginalNode to a new position, given either directly (absolute) or as
 * offsets from the original (relative). In relative mode, XValue and YValue are offsets, and
 * UpdateResultingValues writes the original coordinate plus the offset into ResultingXValue and
 * ResultingYValue, which the extra boxes display. In absolute mode those boxes are hidden and the
 * typed values are the target. The copy button parses whichever pair of boxes holds the final
 * coordinate and hands it, with the checkbox choices, to DataManager.Instance.CloneNode.
 */
using System.Windows;
using System.ComponentModel;

using CentralDataManager;
using DataModel;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaktionslogik für CopyNodeWindow.xaml
    /// </summary>
    public partial class CopyNodeWindow : Window, INotifyPropertyChanged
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
        /// The typed values are absolute coordinates or offsets, depending on the mode.
        /// </summary>
        private double mXValue;
        private double mYValue;

        /// <summary>
        /// The computed target of a relative copy. In this file only UpdateResultingValues writes
        /// these.
        /// </summary>
        private double mResultingXValue;
        private double mResultingYValue;
        #endregion

        #region Properties

        // Single node, that is copied or being translated
        public NodeModel OriginalNode { get; set; }


        // Translation of the new node for the X, Y Coordinate (only when CopyTypeRelative!)
        public double XValue
        {
            get => mXValue;
            set
            {
                if (mXValue != value)
                {
                    mXValue = value;
                    OnPropertyChanged(nameof(XValue));
                    // This recomputes only in relative mode. In absolute mode the call does
                    // nothing.
                    UpdateResultingValues();
                }
            }
        }

        public double YValue
        {
            get => mYValue;
            set
            {
                if (mYValue != value)
                {
                    mYValue = value;
                    OnPropertyChanged(nameof(YValue));
                    UpdateResultingValues();
                }
            }
        }

        public double ResultingXValue
        {
            get => mResultingXValue;
            set
            {
                if (mResultingXValue != value)
                {
                    mResultingXValue = value;
                    OnPropertyChanged(nameof(ResultingXValue));
                }
            }
        }

        public double ResultingYValue
        {
            get => mResultingYValue;
            set
            {
                if (mResultingYValue != value)
                {
                    mResultingYValue = value;
                    OnPropertyChanged(nameof(ResultingYValue));
                }
            }
        }

        #endregion

        #region Constructor
        public CopyNodeWindow()
        {
            this.DataContext = this;
            InitializeComponent();
        }
        #endregion

        #region Eventhandling

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Each opening starts in absolute mode.
            radioCopyTypeAbsolute.IsChecked = true;

            txtXPos.Focus();
            txtXPos.SelectAll();

            if (OriginalNode != null)
            {
                OriginalNodeMessage.Content = string.Format("Erzeugen einer Kopie von Punkt {0} ({1}/{2})", OriginalNode.ID, OriginalNode.X, OriginalNode.Y);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

       

        private void UpdateResultingValues()
        {
            // Example: OriginalNode at (2/3) with offsets 1 and -1 gives resulting values 3 and 2.
            // In relative mode OriginalNode must not be null.
            if (radioCopyTypeRelative.IsChecked == true)
            {
                ResultingXValue = OriginalNode.X + XValue;
                ResultingYValue = OriginalNode.Y + YValue;
            }
        }

        /// <summary>
        /// This also handles the absolute button. The else branch covers every state in which
        /// absolute is not checked.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (radioCopyTypeAbsolute.IsChecked == true)
            {
                txtResultingXPos.Visibility = Visibility.Hidden;
                txtResultingYPos.Visibility = Visibility.Hidden;

                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtXPos, "X-Koordinate der Kopie");
                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtYPos, "Y-Koordinate der Kopie");
            }
            else
            {
                txtResultingXPos.Visibility = Visibility.Visible;
                txtResultingYPos.Visibility = Visibility.Visible;

                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtXPos, "Delta(x)");
                MaterialDesignThemes.Wpf.HintAssist.SetHint(txtYPos, "Delta(y)");

                // Recomputing on the switch makes the resulting boxes show the current offsets at
                // once, since no offset change has happened to trigger it.
                UpdateResultingValues();
            }
        }


        /// <summary>
        /// The coordinate is read from the text boxes rather than from the bound properties.
        /// double.Parse uses the current culture; empty or badly formatted text is reported and
        /// nothing is copied.
        /// </summary>
        private void btnDialogCopyNode_Click(object sender, RoutedEventArgs e)
        {
            bool copyLoads; bool copyBearings;

            copyLoads = chkCopyLoads.IsChecked == true;
            copyBearings = chkCopyBearings.IsChecked == true;

            // The point starts at (0/0) and both parses overwrite it before it is used.
            Point newCoordinate = new Point();

            try
            {
                if (radioCopyTypeAbsolute.IsChecked == true)
                {
                    newCoordinate.X = double.Parse(txtXPos.Text);
                    newCoordinate.Y = double.Parse(txtYPos.Text);
                }
                else
                {
                    // Relative mode parses the text of the resulting boxes, which normally holds
                    // the value last written by UpdateResultingValues.
                    newCoordinate.X = double.Parse(txtResultingXPos.Text);
                    newCoordinate.Y = double.Parse(txtResultingYPos.Text);
                }
            }
            catch (System.FormatException)
            {
                MessageBox.Show("Bitte geben Sie gültige Koordinaten an.", "Ungültige Werte", MessageBoxButton.OK);
                return;
            }

            // Bearings are passed before loads, in the same order as CloneEdge.
            DataManager.Instance.CloneNode(OriginalNode, newCoordinate, copyBearings, copyLoads);

            Close();
        }

        private void txtXPos_GotFocus(object sender, RoutedEventArgs e)
        {
            txtXPos.SelectAll();
        }
        private void txtYPos_GotFocus(object sender, RoutedEventArgs e)
        {
            txtYPos.SelectAll();
        }

        #endregion
    }
}
