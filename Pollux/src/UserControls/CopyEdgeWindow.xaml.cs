/*
 * A dialog that creates a shifted copy of OriginalEdge, where XValue and YValue are offsets added
 * to both end nodes. Each change to an offset refreshes a preview label through
 * UpdateResultingValues. The copy button computes the same two points and passes them, with the
 * two checkbox choices, to DataManager.Instance.CloneEdge. OriginalEdge must be assigned before
 * the window is shown, because the click handler uses it without a check.
 */
using System;
using System.Windows;
using System.ComponentModel;

using CentralDataManager;
using DataModel;
using Util;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaktionslogik für CopyEdgeWindow.xaml
    /// </summary>
    public partial class CopyEdgeWindow : Window, INotifyPropertyChanged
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
        /// Offsets in X and Y, applied equally to the start and end of the edge.
        /// </summary>
        private double mXValue;
        private double mYValue;
        #endregion

        #region Properties

        // Single edge, that is copied
        public EdgeModel OriginalEdge { get; set; }

        public double XValue
        {
            get => mXValue;
            set
            {
                // Each real change redraws the preview, so the label follows typing without a
                // separate update call.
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
        public CopyEdgeWindow()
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

            // The preview is called once here because the setters refresh only on a change. With
            // both offsets still 0, it shows the original coordinates.
            UpdateResultingValues();

            if (OriginalEdge != null)
            {
                OriginalEdgeMessage.Content = string.Format("Erzeugen einer Kopie von Linie {0} (P{1}/P{2})", OriginalEdge.ID, OriginalEdge.StartNode.ID, OriginalEdge.EndNode.ID);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

       

        private void UpdateResultingValues()
        {
            // Example: start at (0/0), end at (5/0) and offsets 2 and 1 give the text P1(2/1),
            // P2(7/1). Without an OriginalEdge the label stays as it is.
            if(OriginalEdge != null)
            {
                var startNode = new Point(OriginalEdge.StartNode.X + XValue, OriginalEdge.StartNode.Y + YValue);
                var endNode = new Point(OriginalEdge.EndNode.X + XValue, OriginalEdge.EndNode.Y + YValue);

                var newText = string.Format("P1({0}/{1}), P2({2}/{3})", startNode.X, startNode.Y, endNode.X, endNode.Y);

                lblNewLineCoordinates.Content = newText;
            }
        }

        private void btnDialogCopyNode_Click(object sender, RoutedEventArgs e)
        {
            bool copyLoads; bool copyBearings;

            // An unset checkbox, where IsChecked is null, counts as false.
            copyLoads = chkCopyLoads.IsChecked == true;
            copyBearings = chkCopyBearings.IsChecked == true;

            Point newStartNode = new Point(OriginalEdge.StartNode.X + XValue, OriginalEdge.StartNode.Y + YValue);
            Point newEndNode = new Point(OriginalEdge.EndNode.X + XValue, OriginalEdge.EndNode.Y + YValue);

            // Bearings are passed before loads.
            DataManager.Instance.CloneEdge(OriginalEdge, newStartNode, newEndNode, copyBearings, copyLoads);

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
