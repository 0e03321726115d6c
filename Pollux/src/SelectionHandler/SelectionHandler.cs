/*
 * Keeps one shared, static selection of nodes and edges and changes it in response to clicks, drag
 * rectangles and clear requests. A plain click replaces the selection with the clicked item, a
 * Ctrl-click toggles it, and a drag adds everything inside the rectangle. Because SelectedObjects
 * is an observable collection, every change notifies its observers.
 */
using CentralDataManager;
using DataModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static CentralDataManager.CDUtil;

namespace Pollux.SelectionHandler
{
	class SelectionHandler
    {
        /// <summary>
        /// Wird bei einem LeftMouseButtonDown auf einen Knoten aufgerufen
        /// </summary>
        /// <param name="node">Der ausgewählte Knoten</param>
        /// <param name="IsCtrlPressed">Ist Ctrl gedrückt?</param>
        public static void NodeClicked(NodeModel node, bool IsCtrlPressed)
        {

            // Without Ctrl the clicked node becomes the only selected object. With Ctrl it is
            // toggled, so clicking a selected node again removes it and leaves the rest selected.
            if (IsCtrlPressed == false)
            {
                SelectedObjects.Clear();
                SelectedObjects.Add(node);
            }
            else // Ctrl is pressed
            {
                if (SelectedObjects.Contains(node))
                {
                    SelectedObjects.Remove(node);
                }
                else
                {
                    SelectedObjects.Add(node);

                }
            }

            return;
        }

        /// <summary>
        /// Applies the same replace-or-toggle rule as NodeClicked to an edge; nodes and edges share
        /// the one collection.
        /// </summary>
        public static void EdgeClicked(EdgeModel edge, bool IsCtrlPressed)
        {
            if (IsCtrlPressed == false)
            {
                SelectedObjects.Clear();
                SelectedObjects.Add(edge);
            }
            else // Ctrl is pressed
            {
                if (SelectedObjects.Contains(edge))
                {
                    SelectedObjects.Remove(edge);
                }
                else
                {
                    SelectedObjects.Add(edge);

                }
            }

        }

        public static void ClearSelection()
        {
            // Removing items one at a time raises a Remove notification per item, whereas Clear
            // would raise a single Reset.
            while (SelectedObjects.Count > 0)
            {
                SelectedObjects.RemoveAt(0);
            }
        }

        /// <summary>
        /// Adds to the current selection without clearing it first; an edge counts only when both
        /// its end nodes lie inside the rectangle.
        /// </summary>
        internal static void AddDragSelection(double x1, double y1, double x2, double y2)
        {
            DataInput dIn = DataManager.Instance.Input;
            foreach(NodeModel node in dIn.UserNodes)
            {
                if(IsNodeInRect(node, x1 , y1 , x2 , y2))
                {
                    SelectedObjects.Add(node);
                }
            }

            foreach(EdgeModel edge in dIn.UserEdges)
            {
                if (IsNodeInRect(edge.StartNode, x1, y1, x2, y2) && IsNodeInRect(edge.EndNode, x1, y1, x2, y2))
                {
                    SelectedObjects.Add(edge);
                }
            }
        }

        /// <summary>
        /// Bounds are inclusive and assume x1 &lt;= x2 and y1 &lt;= y2. With the rectangle
        /// (0,0)-(2,2), a node at (2,1) is inside, while swapped corners match nothing.
        /// </summary>
        private static bool IsNodeInRect(NodeModel node, double x1, double y1, double x2, double y2)
        {
            if (node.X >= x1 && node.X <= x2 && node.Y >= y1 && node.Y <= y2)
                return true;
            return false;
        }

        /// <summary>
        /// Kümmert sich um derzeit selektierte Objekte
        /// </summary>
        public static readonly ObservableCollection<object> SelectedObjects = new ObservableCollection<object>();
    }
}
