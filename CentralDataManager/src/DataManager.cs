/*
 * A lazily created singleton holds the model input and the analysis output and raises change
 * notifications when either object is replaced. It also copies nodes and edges into the input to
 * new positions, optionally taking over bearing settings and adding a matching load in every load
 * case that loads the original. Callers reach all of this through Instance, as the helpers in
 * CDUtil do.
 */
using DataModel;
using System.Windows;
using Util.PropertyChanged;

namespace CentralDataManager
{
    public class DataManager : ModelBase
    {
        private static DataManager mInstance;
        private DataInput mInput;
        private DataOutput mOutput;

        /// <summary>
        /// Checks only the triangle result and the single load-case results. Combination results
        /// are not consulted.
        /// </summary>
        public bool IsResultAvailable
        {
            get
            {
                if (Output != null && Output.TriangleResult != null && Output.LastfallErgebnisse != null && Output.LastfallErgebnisse.Count > 0)
                    return true;
                return false;
            }
        }

        //region Singleton
        public static DataManager Instance
        {
            get
            {
                // Created on first access. Every later call returns the same object.
                if (mInstance == null)
                {
                    mInstance = new DataManager();
                }
                return mInstance;
            }
        }

        public DataInput Input
        {
            get
            {
                return mInput;
            }
            set
            {
                // Notifies only when a different object is assigned. Assigning the current value
                // again raises nothing.
                if (mInput != value)
                {
                    mInput = value;
                    OnPropertyChanged("Input", value);
                }
            }
        }

        public DataOutput Output
        {
            get
            {
                return mOutput;
            }
            set
            {
                if (mOutput != value)
                {
                    mOutput = value;
                    OnPropertyChanged("Output", value);
                }
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain the manager. Input and Output start as
        /// empty objects, so callers can use them at once.
        /// </summary>
        private DataManager()
        {
            Input = new DataInput();
            Output = new DataOutput();
        }

        public void ResetAll()
        {
            // Clears the existing objects in place, so neither setter runs and no Input or Output
            // change is raised.
            Output.ClearAll();
            Input.ClearAll();
        }

        public NodeModel CloneNode(NodeModel original, Point newPosition, bool copyBearings, bool copyLoads)
        {
            var nodeToReturn = new NodeModel();
            // The node joins UserNodes before its position is set, so anything reacting to the add
            // sees the default coordinates.
            Input.UserNodes.Add(nodeToReturn);
            nodeToReturn.X = newPosition.X;
            nodeToReturn.Y = newPosition.Y;
            if (copyBearings)
            {
                nodeToReturn.Spring = original.Spring;
                // The bearing settings are copied field by field into the new node's own
                // CurrentLager.
                nodeToReturn.CurrentLager.Dw = original.CurrentLager.Dw;
                nodeToReturn.CurrentLager.Ru = original.CurrentLager.Ru;
                nodeToReturn.CurrentLager.Rv = original.CurrentLager.Rv;
            }
            if (copyLoads)
            {
                foreach (Lastfall lastfall in Input.Lastfälle)
                {
                    // Walks backwards from the original count. Loads appended during the loop sit
                    // past the start index and are never revisited, so a copy is not copied again.
                    for (int i = lastfall.PointLoads.Count - 1; i >= 0; i--)
                    {
                        var originalLoad = lastfall.PointLoads[i];
                        if (originalLoad.Node == original)
                        {
                            var pLoad = new Punktlast();
                            pLoad.Node = nodeToReturn;
                            pLoad.Dw = originalLoad.Dw;
                            pLoad.Ru = originalLoad.Ru;
                            pLoad.Rv = originalLoad.Rv;
                            lastfall.PointLoads.Add(pLoad);
                        }
                    }
                }
            }
            return nodeToReturn;
        }

        /// <summary>
        /// The edge gets two fresh nodes without bearings or loads, whatever the flags say, so it
        /// never shares nodes with the original.
        /// </summary>
        public void CloneEdge(EdgeModel originalEdge, Point newStart, Point newEnd, bool copyBearings, bool copyLoads)
        {
            var start = CloneNode(originalEdge.StartNode, newStart, false, false);
            var end = CloneNode(originalEdge.EndNode, newEnd, false, false);
            var edge = new EdgeModel();
            edge.StartNode = start;
            edge.EndNode = end;
            Input.UserEdges.Add(edge);
            if (copyBearings)
            {
                // BeamOrSpring is assigned the original's value, while the bearing settings are
                // copied field by field.
                edge.BeamOrSpring = originalEdge.BeamOrSpring;
                edge.CurrentLager.Dw = originalEdge.CurrentLager.Dw;
                edge.CurrentLager.Ru = originalEdge.CurrentLager.Ru;
                edge.CurrentLager.Rv = originalEdge.CurrentLager.Rv;
            }
            if (copyLoads)
            {
                foreach (Lastfall lastfall in Input.Lastfälle)
                {
                    // Same backward walk as in CloneNode, so appended edge loads are not copied
                    // again.
                    for (int i = lastfall.EdgeLoads.Count - 1; i >= 0; i--)
                    {
                        var originalLoad = lastfall.EdgeLoads[i];
                        if (originalLoad.Edge == originalEdge)
                        {
                            var eLoad = new Linienlast();
                            eLoad.Edge = edge;
                            eLoad.Dw = originalLoad.Dw;
                            eLoad.Ru = originalLoad.Ru;
                            eLoad.Rv = originalLoad.Rv;
                            lastfall.EdgeLoads.Add(eLoad);
                        }
                    }
                }
            }
        }
    }
}
