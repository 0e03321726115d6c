using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Util;

namespace DataModel
{
    /// <summary>
    /// A plate node (coordinates in m) with its support, an optional spring and the point-load
    /// accumulator used during the analysis.
    /// </summary>
    public class NodeModel : GeometryBase, IPolluxSaveElement
    {
        /// <summary>
        /// IDs must be unique: assigning a used ID throws; the old key is removed and nextID is
        /// raised past the new ID.
        /// </summary>
        public int ID
        {
            get { return mID; }
            set
            {
                if (mID != value)
                {
                    if (activeNodes.ContainsKey(value))
                    {
                        throw new Exception("Node with ID already exists");
                    }
                    RemoveNode(mID);
                    mID = value;
                    activeNodes[mID] = this;
                    if (nextID <= mID)
                    {
                        nextID = mID + 1;
                    }
                    OnPropertyChanged("ID", value);
                }
            }
        }
        public double X
        {
            get { return mX; }
            set
            {
                if (mX != value)
                {
                    mX = value;
                    OnPropertyChanged("X", value);
                }
            }
        }
        public double Y
        {
            get { return mY; }
            set
            {
                if (mY != value)
                {
                    mY = value;
                    OnPropertyChanged("Y", value);
                }
            }
        }
        /// <summary>
        /// Kept up to date by the StartNode and EndNode setters of EdgeModel.
        /// </summary>
        public List<EdgeModel> ConnectedEdges { get; } = new List<EdgeModel>();

        /// <summary>
        /// Set while the node is picked as the first end of a new edge.
        /// </summary>
        public bool IsSelected
        {
            get { return mIsSelected; }
            set
            {
                if (mIsSelected != value)
                {
                    mIsSelected = value;
                    OnPropertyChanged("IsSelected", value);
                }
            }
        }
        /// <summary>
        /// Display flag: the load case shown carries a point load on this node.
        /// </summary>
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
        public bool HasBearing
        {
            get { return CurrentLager.HasBearing; }
        }
        public bool HasSpring
        {
            get { return mSpring != null && !mSpring.IsEmptyEntry; }
        }
        /// <summary>
        /// A spring cannot be combined with supports, so assigning a non-empty one clears any
        /// active Dw, Ru and Rv support after telling the user.
        /// </summary>
        public SpringModel Spring
        {
            get { return mSpring; }
            set
            {
                if (mSpring != value)
                {
                    mSpring = value;
                    if (HasSpring && CurrentLager.HasBearing)
                    {
                        MessageBox.Show("Die gleichzeitige Verwendung einer Feder mit anderen Lagerbedingungen ist nicht möglich. Die aktivierten Lager werden daher nun deaktiviert.", "Feder hinzufügen");
                        CurrentLager.Dw = false;
                        CurrentLager.Ru = false;
                        CurrentLager.Rv = false;
                    }
                    OnPropertyChanged("Spring", value);
                }
            }
        }
        /// <summary>
        /// Created on first access and bound to this node.
        /// </summary>
        public Punktlast PunktLast
        {
            get
            {
                if (mPunktLast == null)
                {
                    mPunktLast = new Punktlast();
                    mPunktLast.Node = this;
                }
                return mPunktLast;
            }
        }
        /// <summary>
        /// The mesh vertex of this node, set by the triangulation.
        /// </summary>
        public TriangleNet.Geometry.Vertex TriVertex { get; set; }

        public override string ToString()
        {
            return this.ID.ToString();
        }

        private int mID;
        private double mX;
        private double mY;
        private bool mIsSelected;
        private bool mHasLoad;
        private SpringModel mSpring = SpringModel.EmptySpring;
        private Punktlast mPunktLast;

        private static int nextID = 1;

        private static Dictionary<int, NodeModel> activeNodes = new Dictionary<int, NodeModel>();

        /// <summary>
        /// Takes the next free ID and registers itself; the node starts at the origin.
        /// </summary>
        public NodeModel()
        {
            mID = nextID++;
            activeNodes.Add(this.ID, this);
        }

        /// <summary>
        /// A new node (next free ID, in no collection) at the same place with the same supports and
        /// spring; loads are copied by the caller.
        /// </summary>
        public NodeModel GetCopy()
        {
            NodeModel copy = new NodeModel();
            copy.X = X;
            copy.Y = Y;
            copy.CurrentLager.Dw = CurrentLager.Dw;
            copy.CurrentLager.Ru = CurrentLager.Ru;
            copy.CurrentLager.Rv = CurrentLager.Rv;
            copy.Spring = Spring;
            return copy;
        }

        /// <summary>
        /// Call before loading a project so node IDs start again at 1.
        /// </summary>
        public static void ResetID()
        {
            nextID = 1;
            activeNodes.Clear();
        }
        public static NodeModel GetNodeWithID(int ID)
        {
            NodeModel node;
            return activeNodes.TryGetValue(ID, out node) ? node : null;
        }
        /// <summary>
        /// Returns whichever entry the dictionary enumerates first, or null when there is none.
        /// </summary>
        public static NodeModel GetFirstNode()
        {
            return activeNodes.Values.FirstOrDefault();
        }
        public static void RemoveNode(int ID)
        {
            activeNodes.Remove(ID);
        }

        /// <summary>
        /// The spring is stored by ID (-1 for none); loads are stored with the load cases.
        /// </summary>
        public new XElement SerializeToXML()
        {
            return new XElement("Node",
                          new XElement("ID", ID),
                          new XElement("X", mX.ToString(Globals.CurrentCulture)),
                          new XElement("Y", mY.ToString(Globals.CurrentCulture)),
                          new XElement("Spring", HasSpring ? mSpring.ID : -1),
                          base.SerializeToXML());
        }

        /// <summary>
        /// Springs must be loaded first, because they are looked up by ID here.
        /// </summary>
        public new void DeserializeFromXML(XElement root)
        {
            ID = int.Parse(root.Element("ID").Value);
            X = double.Parse(root.Element("X").Value, Globals.CurrentCulture);
            Y = double.Parse(root.Element("Y").Value, Globals.CurrentCulture);
            SpringModel spring = SpringModel.GetSpringWithID(int.Parse(root.Element("Spring").Value));
            if (spring != null)
            {
                Spring = spring;
            }
            base.DeserializeFromXML(root.Element("Lager"));
        }
    }
}
