/*
 * Point load tied to a node by reference and by ID, mirroring Linienlast. The constructor picks
 * the first registered node, saving writes the node's ID as PunktID, and loading restores only
 * NodeID.
 */
using System.Xml.Linq;
using Util;

namespace DataModel
{
    public class Punktlast : Last, IPolluxSaveElement
    {
        public int NodeID
        {
            get { return mNodeID; }
            set
            {
                if (mNodeID != value)
                {
                    mNodeID = value;
                    OnPropertyChanged("NodeID");
                }
            }
        }

        public NodeModel Node 
        {
            get { return mNode; }
            set
            {
                if (mNode != value)
                {
                    mNode = value;
                    OnPropertyChanged("Node", value);
                    if(mNode != null)
                    {
                        NodeID = mNode.ID;
                    }
                }
            }
        }
        private int mNodeID;
        private NodeModel mNode;

        public Punktlast()
        {
            Node = NodeModel.GetFirstNode();
        }

        public XElement SerializeToXML()
        {
            // Writes the ID of the referenced node, so Node must be set.
            return new XElement("Punktlast", base.SerializeToXML(), new XElement("PunktID", mNode.ID));
        }
        public void DeserializeFromXML(XElement root)
        {
            NodeID = int.Parse(root.Element("PunktID").Value);
            base.DeserializeFromXML(root.Element("Last"));
        }

        /// <summary>
        /// NodeID -1 marks the load as detached; clearing Node alone leaves NodeID unchanged.
        /// </summary>
        internal void Delete()
        {
            NodeID = -1;
            Node = null;
        }
    }
}
