/*
 * Dialog that shifts the current selection by XValue and YValue, either moving it in place or
 * adding an offset copy. Both paths first gather the selected nodes plus the endpoints of every
 * selected edge, so each edge is handled together with its nodes. Moving changes only node
 * coordinates. Copying creates new nodes and edges in DataManager's input and maps each original
 * node to its copy. It also duplicates the Punktlast and Linienlast entries attached to the
 * originals in every Lastfall. The embedded selection list gets its intro text once the window has
 * loaded.
 */
using CentralDataManager;
using DataModel;
using Pollux.SelectionHandler;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaction logic for MoveSelectionWindow.xaml
    /// </summary>
    public partial class MoveSelectionWindow : Window
    {
        private double mXValue;
        private double mYValue;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies subscribers, if any, that the named property changed.
        /// </summary>
        public virtual void OnPropertyChanged(string name, object newValue = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public double XValue
        {
            get { return mXValue; }
            set { if (mXValue != value) { mXValue = value; OnPropertyChanged("XValue"); } }
        }

        public double YValue
        {
            get { return mYValue; }
            set { if (mYValue != value) { mYValue = value; OnPropertyChanged("YValue"); } }
        }



        public MoveSelectionWindow()
        {
            InitializeComponent();
        }

        private void txtXPos_GotFocus(object sender, RoutedEventArgs e)
        {
            txtXPos.SelectAll();
        }

        private void txtYPos_GotFocus(object sender, RoutedEventArgs e)
        {
            txtYPos.SelectAll();
        }

        private void btnMoveSelection_Click(object sender, RoutedEventArgs e)
        {
            // A checked btnMove means move; any other state, including unset, means copy. The
            // window closes in both cases.
            if (btnMove.IsChecked == true)
            {
                MoveSelection();
            }
            else
            {
                CopySelection();
            }

            Close();
        }

        private void MoveSelection()
        {

            List<NodeModel> allNodes = new List<NodeModel>();
            List<EdgeModel> allEdges = new List<EdgeModel>();

            // Selected objects that are neither nodes nor edges are ignored.
            foreach (object selectedObject in SelectionHandler.SelectionHandler.SelectedObjects)
            {
                if (selectedObject is NodeModel)
                {
                    allNodes.Add((NodeModel)selectedObject);
                }
                else if (selectedObject is EdgeModel)
                {
                    allEdges.Add((EdgeModel)selectedObject);
                }
            }

            // Adds each edge endpoint not already listed, so a node shared by several edges, or
            // also selected directly, is shifted exactly once. Example: selected node A and edge
            // A-B with delta (1, 0) give the list [A, B], and each X grows by 1 once.
            foreach (EdgeModel edge in allEdges)
            {
                if (!allNodes.Contains(edge.StartNode))
                {
                    allNodes.Add(edge.StartNode);
                }

                if (!allNodes.Contains(edge.EndNode))
                {
                    allNodes.Add(edge.EndNode);
                }
            }

            // Only node coordinates change; the edges keep referring to the same node objects.
            foreach (NodeModel node in allNodes)
            {
                node.X += XValue;
                node.Y += YValue;
            }

            return;
        }

        private void CopySelection()
        {
            List<NodeModel> allNodes = new List<NodeModel>();
            List<EdgeModel> allEdges = new List<EdgeModel>();

            foreach (object selectedObject in SelectionHandler.SelectionHandler.SelectedObjects)
            {
                if (selectedObject is NodeModel)
                {
                    allNodes.Add((NodeModel)selectedObject);
                }
                else if (selectedObject is EdgeModel)
                {
                    allEdges.Add((EdgeModel)selectedObject);
                }
            }

            foreach (EdgeModel edge in allEdges)
            {
                if (!allNodes.Contains(edge.StartNode))
                {
                    allNodes.Add(edge.StartNode);
                }

                if (!allNodes.Contains(edge.EndNode))
                {
                    allNodes.Add(edge.EndNode);
                }
            }

            // Maps every original node to its copy so that copied edges can be wired to the new
            // nodes; every edge endpoint was added to allNodes, so the lookups below find an
            // entry.
            Dictionary<NodeModel, NodeModel> copyReferenceDict =
                new Dictionary<NodeModel, NodeModel>();

            foreach (NodeModel originalNode in allNodes)
            {
                NodeModel copy = originalNode.GetCopy();
                copy.X += XValue;
                copy.Y += YValue;

                DataManager.Instance.Input.UserNodes.Add(copy);

                //Punktlasten duplizieren
                foreach (Lastfall lf in DataManager.Instance.Input.Lastfälle)
                {
                    // ToList collects the matches first, because the loop adds to the same
                    // PointLoads collection it would otherwise still be enumerating.
                    foreach (Punktlast pl in lf.PointLoads.Where(pl => pl.Node == originalNode).ToList())
                    {
                        Punktlast copyPL = new Punktlast();
                        copyPL.Node = copy;
                        copyPL.Dw = pl.Dw;
                        copyPL.Ru = pl.Ru;
                        copyPL.Rv = pl.Rv;
                        
                        lf.PointLoads.Add(copyPL);
                    }
                }

                copyReferenceDict.Add(originalNode, copy);
            }

            foreach (EdgeModel originalEdge in allEdges)
            {
                // A new edge is built rather than cloned, so from the original only the endpoints,
                // CurrentLager's Dw, Ru and Rv, BeamOrSpring and the line loads carry over.
                EdgeModel copy = new EdgeModel();
                copy.StartNode = copyReferenceDict[originalEdge.StartNode];
                copy.EndNode = copyReferenceDict[originalEdge.EndNode];

                //Kanten kopieren
                DataManager.Instance.Input.UserEdges.Add(copy);
                copy.CurrentLager.Dw = originalEdge.CurrentLager.Dw;
                copy.CurrentLager.Ru = originalEdge.CurrentLager.Ru;
                copy.CurrentLager.Rv = originalEdge.CurrentLager.Rv;

                copy.BeamOrSpring = originalEdge.BeamOrSpring;

                //Linienlasten duplizieren
                foreach (Lastfall lf in DataManager.Instance.Input.Lastfälle)
                {
                    // Same snapshot as for the point loads, because EdgeLoads grows inside this
                    // loop.
                    foreach (Linienlast ll in lf.EdgeLoads.Where(el => el.Edge == originalEdge).ToList())
                    {
                        Linienlast copyLL = new Linienlast();
                        copyLL.Edge = copy;
                        copyLL.Dw = ll.Dw;
                        copyLL.Ru = ll.Ru;
                        copyLL.Rv = ll.Rv;

                        lf.EdgeLoads.Add(copyLL);
                    }
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds the window to itself once it has loaded; focus goes to the X box with its text
            // selected, so typing replaces it.
            this.DataContext = this;

            txtXPos.Focus();
            txtXPos.SelectAll();

            SelectedElements.SetIntroMessage("Folgende Elemente sind ausgewählt und werden um\ndelta(x) und delta(y) verschoben bzw. dupliziert:");
        }
    }
}
