/*
 * A dialog that moves OriginalEdge by the offsets XValue and YValue. Each offset change refreshes
 * a preview label of the two shifted end points. The confirm button adds the offsets directly to X
 * and Y of the edge's StartNode and EndNode objects, so the edge is changed in place rather than
 * cloned. OriginalEdge must be assigned before the window is shown.
 */
using System.Windows;
using System.ComponentModel;
using DataModel;


namespace Pollux.UserControls
{
    /// <summary>
    /// Interaktionslogik für MoveEdgeWindow.xaml
    /// </summary>
    public partial class MoveEdgeWindow : Window, INotifyPropertyChanged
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
        /// Offsets applied equally to both end nodes on confirm.
        /// </summary>
        private double mXValue;
        private double mYValue;
        #endregion

        #region Properties

        // Single edge, that is being translated
        public EdgeModel OriginalEdge { get; set; }

        public double XValue
        {
            get => mXValue;
            set
            {
                if (mXValue != value)
                {
                    mXValue = value;
                    OnPropertyChanged(nameof(XValue));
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

        #endregion

        #region Constructor
        public MoveEdgeWindow()
        {
            this.DataContext = this;
            InitializeComponent();
        }
        #endregion

        #region Eventhandling

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtXPos.Focus();
            txtXPos.SelectAll();

            // The preview first shows the unshifted coordinates, since both offsets start at 0 and
            // the setters refresh only on a change.
            UpdateResultingValues();

            if (OriginalEdge != null)
            {
                OriginalEdgeMessage.Content = string.Format("Verschieben von Linie {0} (P{1}/P{2})", OriginalEdge.ID, OriginalEdge.StartNode.ID, OriginalEdge.EndNode.ID);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }



        /// <summary>
        /// This is only a preview; nothing moves until the confirm button is clicked. Example: ends
        /// at (1/1) and (4/1) with offsets 0 and 2 give P1(1/3), P2(4/3).
        /// </summary>
        private void UpdateResultingValues()
        {
            if (OriginalEdge != null)
            {
                var startNode = new Point(OriginalEdge.StartNode.X + XValue, OriginalEdge.StartNode.Y + YValue);
                var endNode = new Point(OriginalEdge.EndNode.X + XValue, OriginalEdge.EndNode.Y + YValue);

                var newText = string.Format("P1({0}/{1}), P2({2}/{3})", startNode.X, startNode.Y, endNode.X, endNode.Y);

                lblNewLineCoordinates.Content = newText;
            }
        }

        private void btnDialogCopyNode_Click(object sender, RoutedEventArgs e)
        {
            // The node objects themselves change, so anything else that refers to these nodes sees
            // the new coordinates. Cancelling leaves them untouched.
            OriginalEdge.StartNode.X += XValue;
            OriginalEdge.StartNode.Y += YValue;

            OriginalEdge.EndNode.X += XValue;
            OriginalEdge.EndNode.Y += YValue;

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
