/*
 * Represents a straight edge between two nodes and keeps a static registry of every edge by
 * integer ID. New IDs come from a counter that the ID setter pushes past any larger ID. Setting
 * StartNode or EndNode moves the edge between the nodes' ConnectedEdges lists and subscribes to
 * that node's change events, so moving a node re-raises the endpoint property and recomputes
 * Length. A beam or spring and a bearing on CurrentLager exclude each other: whichever is set
 * second causes the bearing flags to be cleared. XML saving writes endpoint, spring and beam IDs,
 * which DeserializeFromXML resolves through the matching registries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml.Linq;
using Util;
using System.Windows;

namespace DataModel
{
    public class EdgeModel : GeometryBase, IPBElement, IPolluxSaveElement
    {
        /// <summary>
        /// Re-keys the edge in the registry, and throws if another edge holds the requested ID;
        /// setting the current value does nothing. Example: nextID is 3 and ID is set to 7, so the
        /// old key is dropped, 7 maps to this edge and nextID becomes 8, which makes later
        /// constructors skip it.
        /// </summary>
        [XmlIgnore]
        public int ID { 
            get { return mID; } 
            set
            {
                if(mID != value)
                {
                    if (activeEdges.ContainsKey(value))
                    {
                        throw new Exception("Edge with ID already exists");
                    }
                    else
                    {
                        // The old key is dropped before the new one is stored, otherwise the
                        // registry would list this edge under both IDs.
                        RemoveEdge(mID);
                        mID = value;
                        activeEdges[mID] = this;
                        if(nextID <= mID)
                        {
                            nextID = mID + 1;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the node's ConnectedEdges list and change subscription in step with this
        /// reference: the old node loses both before the new one gains them. A null value only
        /// unlinks, and UpdateLength then yields 0.
        /// </summary>
        [XmlIgnore]
        public NodeModel StartNode
        {
            get { return mStartNode; }
            set
            {
                if (mStartNode != value)
                {
                    if (mStartNode != null)
                    {
                        mStartNode.PropertyChanged -= StartNode_PropertyChanged;
                        mStartNode.ConnectedEdges.Remove(this);
                    }
                    mStartNode = value;
                    if(mStartNode != null)
                    {
                        mStartNode.ConnectedEdges.Add(this);
                        mStartNode.PropertyChanged += StartNode_PropertyChanged;
                    }
                    
                    OnPropertyChanged("StartNode");
                    UpdateLength();
                }
            }
        }
        /// <summary>
        /// Any change on the start node, such as a moved coordinate, is reported as a change of
        /// StartNode and refreshes Length.
        /// </summary>
        private void StartNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("StartNode");
            UpdateLength();
        }

        /// <summary>
        /// Mirrors StartNode for the second endpoint, with its own handler.
        /// </summary>
        [XmlIgnore]
        public NodeModel EndNode
        {
            get { return mEndNode; }
            set
            {
                if (mEndNode != value)
                {
                    if(mEndNode != null)
                    {
                        mEndNode.PropertyChanged -= EndNode_PropertyChanged;
                        mEndNode.ConnectedEdges.Remove(this);
                    }
                    mEndNode = value;
                    if (mEndNode != null)
                    {
                        mEndNode.ConnectedEdges.Add(this);
                        mEndNode.PropertyChanged += EndNode_PropertyChanged;
                    }
                    OnPropertyChanged("EndNode");
                    UpdateLength();
                }
            }
        }
        private void EndNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("EndNode");
            UpdateLength();
        }

        public bool HasLoad
        {
            get { return mHasLoad; }
            set
            {
                if (mHasLoad != value)
                {
                    mHasLoad = value;
                    OnPropertyChanged("HasLoad", value);
                }
            }
        }
        public bool WasClicked
        {
            get { return mWasClicked; }
            set
            {
                if (mWasClicked != value)
                {
                    mWasClicked = value;
                    OnPropertyChanged("WasClicked", value);
                }
            }
        }
        /// <summary>
        /// Created on first access, so callers never get null; this class only creates the list and
        /// never fills it.
        /// </summary>
        public List<TriangleNet.Geometry.Vertex> SegmentInnerVertices
        {
            get
            {
                if(mSegmentInnerVertices == null)
                {
                    mSegmentInnerVertices = new List<TriangleNet.Geometry.Vertex>();
                }
                return mSegmentInnerVertices;
            }
        }
        /// <summary>
        /// Setting a real beam or spring while CurrentLager has a bearing shows a message box and
        /// switches off the Dw, Ru and Rv flags, because the two kinds of support exclude each
        /// other. Null or the empty entry leaves the bearing alone.
        /// </summary>
        public BeamOrSpring BeamOrSpring
        {
            get { return mBeamOrSpring; }
            set
            {
                if(mBeamOrSpring != value)
                {
                    mBeamOrSpring = value;

                    if(mBeamOrSpring != null && !mBeamOrSpring.IsEmptyEntry && CurrentLager.HasBearing)
                    {
                        MessageBox.Show("Die gleichzeitige Verwendung einer Feder oder eines Balkens mit anderen Lagerbedingungen ist nicht möglich. Die aktivierten Lager werden daher nun deaktiviert.", "Feder/Balken hinzufügen");
                        CurrentLager.Dw = false;
                        CurrentLager.Ru = false;
                        CurrentLager.Rv = false;
                    }
                    OnPropertyChanged("BeamOrSpring", value);                    
                }
            }
        }
        /// <summary>
        /// Null and the shared empty placeholder both count as no beam or spring.
        /// </summary>
        public bool HasBeamOrSpring
        {
            get
            {
                if (mBeamOrSpring == null || mBeamOrSpring.IsEmptyEntry)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Normally written by UpdateLength; a change is raised only when the value differs.
        /// </summary>
        public double Length
        {
            get { return mLength; }
            set
            {
                if(value != mLength)
                {
                    mLength = value;
                    OnPropertyChanged("Length");
                }
            }
        }
        public bool HasBearing
        {
            get { return CurrentLager.HasBearing; }
        }
        /// <summary>
        /// Created on first access and bound to this edge, which replaces the edge the Linienlast
        /// constructor takes from the registry.
        /// </summary>
        public Linienlast LinienLast
        {
            get
            {
                if(mLinienLast == null)
                {
                    mLinienLast = new Linienlast();
                    mLinienLast.Edge = this;
                }
                return mLinienLast;
            }
            set
            {
                {
                    if (mLinienLast != value)
                    {
                        mLinienLast = value;
                        OnPropertyChanged("LinienLast", value);
                    }
                }
            }
        }

        public override string ToString()
        {
            return this.ID.ToString();
        }

        [XmlIgnore]
        private int mID;
        [XmlIgnore]
        private NodeModel mStartNode;
        [XmlIgnore]
        private NodeModel mEndNode;
        private bool mHasLoad;
        private bool mWasClicked;
        private List<TriangleNet.Geometry.Vertex> mSegmentInnerVertices;
        /// <summary>
        /// Starts as the shared empty entry rather than null, so HasBeamOrSpring is false for a new
        /// edge.
        /// </summary>
        private BeamOrSpring mBeamOrSpring = BeamOrSpring.EmptyModel;
        private double mLength;
        private Linienlast mLinienLast;

        /// <summary>
        /// Next ID the constructor hands out; the ID setter raises it past any larger ID.
        /// </summary>
        private static int nextID = 1;

        /// <summary>
        /// Registry of every edge by ID, backing GetEdgeWithID, GetFirstEdge and the duplicate
        /// check in the ID setter.
        /// </summary>
        private static Dictionary<int, EdgeModel> activeEdges = new Dictionary<int, EdgeModel>();

        /// <summary>
        /// Both ends start on the same first registered node, so Length is 0 until an endpoint
        /// changes. The endpoints are set before the ID is drawn, so change events raised by those
        /// setters still see ID 0.
        /// </summary>
        public EdgeModel()
        {
            StartNode = NodeModel.GetFirstNode();
            EndNode = NodeModel.GetFirstNode();
            mID = nextID++;
            activeEdges.Add(this.ID, this);
            // Watches bearing changes so the beam/spring exclusion also holds when the bearing is
            // set second.
            CurrentLager.PropertyChanged += CurrentLager_PropertyChanged;
        }
        /// <summary>
        /// True when edgeToCheck sits in the ConnectedEdges list of either endpoint. Because the
        /// setters add this edge to its own nodes' lists, passing the edge itself also returns
        /// true.
        /// </summary>
        public bool SharesStartOrEndpointWithEdge(EdgeModel edgeToCheck)
        {
            if (StartNode.ConnectedEdges.Contains(edgeToCheck) || EndNode.ConnectedEdges.Contains(edgeToCheck))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// When a bearing is switched on while a real beam or spring is attached, a message box is
        /// shown and the bearing flags are reset. The changed property name is then re-raised on
        /// the edge.
        /// </summary>
        private void CurrentLager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(BeamOrSpring != null && !BeamOrSpring.IsEmptyEntry && CurrentLager.HasBearing)
            {
                MessageBox.Show("Die gleichzeitige Verwendung einer Feder mit anderen Lagerbedingungen ist nicht möglich. Wenn Sie Lagerbedingungen festlegen wollen müssen Sie zunächst die Feder entfernen.", "Federlager hinzufügen");
                CurrentLager.Dw = false;
                CurrentLager.Ru = false;
                CurrentLager.Rv = false;
            }
            OnPropertyChanged(e.PropertyName);
        }
        /// <summary>
        /// Euclidean distance between the endpoints, or 0 while either endpoint is null. Example:
        /// start (0,0) and end (3,4) give sqrt(9+16) = 5.
        /// </summary>
        private void UpdateLength()
        {
            if (StartNode == null || EndNode == null)
            {
                Length = 0;
                return;
            }

            Length = Math.Sqrt(Math.Pow(EndNode.X - StartNode.X, 2) + Math.Pow(EndNode.Y - StartNode.Y, 2));
        }

        /// <summary>
        /// Restarts numbering at 1 and empties the registry; edges that still exist stay
        /// unregistered until their ID is set again.
        /// </summary>
        public static void ResetID()
        {
            nextID = 1;
            ClearActiveIDs();
        }
        public static void ClearActiveIDs()
        {
            activeEdges.Clear();
        }
        public static EdgeModel GetEdgeWithID(int ID)
        {
            if (activeEdges.ContainsKey(ID))
            {
                return activeEdges[ID];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns whichever entry the dictionary enumerates first, or null when no edge is
        /// registered.
        /// </summary>
        public static EdgeModel GetFirstEdge()
        {
            if (activeEdges.Count > 0)
            {
                return activeEdges.First().Value;
            }
            return null;
        }
        /// <summary>
        /// IDs that are not registered are ignored.
        /// </summary>
        public static void RemoveEdge(int ID)
        {
            if (activeEdges.ContainsKey(ID))
            {
                activeEdges.Remove(ID);
            }
        }

        /// <summary>
        /// Builds a text line from the edge direction vector, with each coordinate difference
        /// rounded to three decimals, followed by that vector passed through
        /// Util.Vector.Rotate(90). Both vectors get 0 as their third component, and the numbers are
        /// formatted with the current culture.
        /// </summary>
        public string EdgeLcsString()
        {
            double dx = Math.Round(EndNode.X - StartNode.X,3);
            double dy = Math.Round(EndNode.Y - StartNode.Y,3);
            Util.Vector v = new Util.Vector(dx, dy);
            Util.Vector rotated = v.Rotate(90);
            return string.Format("lcs 6 {0} {1} 0 {2} {3} 0 ", v.X, v.Y, rotated.X, rotated.Y);
        }

        /// <summary>
        /// Picks a point one unit away from the start node. The side is chosen from the slope and
        /// from whether the edge runs leftwards (dir -1). Examples: start (0,0) and end (2,2) have
        /// slope 1 and give (0,-1); end (2,-2) has slope -1 and gives (-1,0); end (-2,0) is
        /// horizontal running leftwards and gives (0,1).
        /// </summary>
        public Point GetRefNode()
        {
            Point retPT;
            NodeModel n1 = this.StartNode; NodeModel n2 = this.EndNode;
            double dir = 1;
            if (this.StartNode.X > this.EndNode.X) dir = -1;
            double m = (n2.Y - n1.Y) / (n2.X - n1.X);
            if (m.IsZero())
            {
                retPT = new Point(n1.X, n1.Y - 1 * dir);
            }
            else if (double.IsInfinity(m))
            {
                // A vertical edge divides by zero and yields infinity. dir is then taken from the
                // Y order, so the point lies one unit to the right when the start is below the
                // end, and to the left otherwise.
                if (n1.Y > n2.Y) dir = -1;
                retPT = new Point(n1.X + 1 * dir, n1.Y);
            }
            else if (m > 0)
            {
                retPT = new Point(n1.X, n1.Y - 1 * dir);
            }
            else  //m<0
            {
                // Also reached when both endpoints coincide, because 0/0 is NaN and fails every
                // test above.
                retPT = new Point(n1.X - 1 * dir, n1.Y);
            }
            return retPT;
        }

        /// <summary>
        /// Writes -1 as the spring or beam ID when no such element is attached, then appends the
        /// base class element last. StartNode and EndNode must be set, since their IDs are read.
        /// </summary>
        public XElement SerializeToXML()
        {
            int id_spring = -1;
            int id_beam = -1;
            if (BeamOrSpring != null && !BeamOrSpring.IsEmptyEntry)
            {
                if (BeamOrSpring is SpringModel)
                {
                    id_spring = (BeamOrSpring as SpringModel).ID;
                }
                else if (BeamOrSpring is BeamModel)
                {
                    id_beam = (BeamOrSpring as BeamModel).ID;
                }
            }
            
            return new XElement("Edge",
                          new XElement("ID", ID),
                          new XElement("StartNodeID", StartNode.ID),
                          new XElement("EndNodeID", EndNode.ID),
                          new XElement("Spring", id_spring.ToString()),
                          new XElement("Beam", id_beam.ToString()),
                          base.SerializeToXML());
        }

        /// <summary>
        /// Setting ID first re-keys this edge and throws if another edge holds the saved ID.
        /// Endpoints, spring and beam are looked up in their registries by ID. The beam is applied
        /// after the spring, so a file listing both ends with the beam if it is found; absent
        /// elements or -1 leave the current value.
        /// </summary>
        public void DeserializeFromXML(XElement root)
        {
            ID = int.Parse(root.Element("ID").Value);

            int startNodeID = int.Parse(root.Element("StartNodeID").Value);
            int endNodeID = int.Parse(root.Element("EndNodeID").Value);
            StartNode = NodeModel.GetNodeWithID(startNodeID);
            EndNode = NodeModel.GetNodeWithID(endNodeID);

            int spring_id = -1;
            int beam_id = -1;
            if (root.Element("Spring") != null)
            {
                spring_id = int.Parse(root.Element("Spring").Value);
                if (spring_id != -1)
                {
                    SpringModel springToAssign = SpringModel.GetSpringWithID(spring_id);
                    if (springToAssign != null)
                    {
                        BeamOrSpring = springToAssign;
                    }
                }
            }
            if (root.Element("Beam") != null)
            {
                beam_id = int.Parse(root.Element("Beam").Value);
                if (beam_id != -1)
                {
                    BeamModel beamToAssign = BeamModel.GetBeamWithID(beam_id);
                    if (beamToAssign != null)
                    {
                        BeamOrSpring = beamToAssign;
                    }
                }
            }

            // The base data is read from the Lager child element.
            base.DeserializeFromXML(root.Element("Lager"));
        }
    }
}
