/*
 * User control that lists the IDs of the selected nodes and edges as comma-separated text. It
 * reads SelectionHandler.SelectedObjects once, when it loads. The owning window can replace the
 * intro line through SetIntroMessage.
 */
using Pollux.SelectionHandler;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaction logic for SelectedElementsControl.xaml
    /// </summary>
    public partial class SelectedElementsControl : UserControl
    {
        public SelectedElementsControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = this;

            string selectedNodeIDs = "";
            string selectedEdgeIDs = "";
            bool selectionContainsNodes = false;
            bool selectionContainsEdges = false;

            foreach (object selectedObject in SelectionHandler.SelectionHandler.SelectedObjects)
            {
                // Any selected object that is not a NodeModel is read as an EdgeModel.
                if (selectedObject is DataModel.NodeModel)
                {
                    selectedNodeIDs += String.Format("{0}, ", (selectedObject as DataModel.NodeModel).ID);
                    selectionContainsNodes = true;
                }
                else
                {
                    selectedEdgeIDs += String.Format("{0}, ", (selectedObject as DataModel.EdgeModel).ID);
                    selectionContainsEdges = true;
                }
            }

            //Remove the last ", "
            if (selectionContainsNodes)
            {
                // Example: nodes 3 and 7 build "3, 7, ", and removing the last two characters
                // leaves "3, 7". With no nodes, a placeholder is shown instead.
                selectedNodeIDs = selectedNodeIDs.Remove(selectedNodeIDs.Length - 2);
                lblSelectedNodes.Text = selectedNodeIDs;
            }
            else
            {
                lblSelectedNodes.Text = "-keine-";
            }

            if (selectionContainsEdges)
            {
                // The edge text is made visible only here; with no edges, the placeholder is set
                // but the visibility is left as it was.
                lblSelectedEdges.Visibility = Visibility.Visible;
                selectedEdgeIDs = selectedEdgeIDs.Remove(selectedEdgeIDs.Length - 2);
                lblSelectedEdges.Text = selectedEdgeIDs;
            }
            else
            {
                lblSelectedEdges.Text = "-keine-";
            }
        }

        public void SetIntroMessage(string message)
        {
            lblSelectedElementsMessage.Text = message;
        }
    }
}
