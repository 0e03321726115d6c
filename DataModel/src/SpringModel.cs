using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Util;

namespace DataModel
{
    /// <summary>
    /// An elastic support of a node (stiffness per node) or of an edge (stiffness per metre). Node
    /// and edge springs share one ID registry.
    /// </summary>
    public class SpringModel : BeamOrSpring, IPolluxSaveElement
    {
        /// <summary>
        /// The "no spring" entry of nodes; it takes no ID and is not registered.
        /// </summary>
        public static SpringModel EmptySpring { get; } = new SpringModel("keine");

        /// <summary>
        /// IDs must be unique: assigning a used ID throws; nextID is raised past the new ID.
        /// </summary>
        public int ID
        {
            get { return mID; }
            set
            {
                if (mID != value)
                {
                    if (activeSprings.ContainsKey(value))
                    {
                        throw new Exception("Spring with ID already exists");
                    }
                    activeSprings.Remove(mID);
                    mID = value;
                    activeSprings[mID] = this;
                    if (nextID <= mID)
                    {
                        nextID = mID + 1;
                    }
                }
            }
        }
        /// <summary>
        /// Vertical stiffness, written to the solver unconverted (MN/m, per metre on edges).
        /// </summary>
        public double StiffnessFz
        {
            get { return mStiffnessFz; }
            set
            {
                if (mStiffnessFz != value)
                {
                    mStiffnessFz = value;
                    OnPropertyChanged("StiffnessFz", value);
                }
            }
        }
        public double StiffnessMx
        {
            get { return mStiffnessMx; }
            set
            {
                if (mStiffnessMx != value)
                {
                    mStiffnessMx = value;
                    OnPropertyChanged("StiffnessMx", value);
                }
            }
        }
        public double StiffnessMy
        {
            get { return mStiffnessMy; }
            set
            {
                if (mStiffnessMy != value)
                {
                    mStiffnessMy = value;
                    OnPropertyChanged("StiffnessMy", value);
                }
            }
        }

        private int mID;
        private double mStiffnessFz;
        private double mStiffnessMx;
        private double mStiffnessMy;

        private static int nextID = 1;
        private static Dictionary<int, SpringModel> activeSprings = new Dictionary<int, SpringModel>();

        /// <summary>
        /// Takes the next free ID and registers itself.
        /// </summary>
        public SpringModel()
        {
            mID = nextID++;
            activeSprings.Add(mID, this);
            Name = "Feder " + mID;
        }

        private SpringModel(string name) : base(name, true)
        {
        }

        public static void ResetID()
        {
            nextID = 1;
            activeSprings.Clear();
        }
        public static SpringModel GetSpringWithID(int ID)
        {
            SpringModel spring;
            return activeSprings.TryGetValue(ID, out spring) ? spring : null;
        }

        public XElement SerializeToXML()
        {
            return new XElement("Spring",
                          new XElement("ID", ID),
                          new XElement("Name", Name),
                          new XElement("StiffnessFz", mStiffnessFz.ToString(Globals.CurrentCulture)),
                          new XElement("StiffnessMx", mStiffnessMx.ToString(Globals.CurrentCulture)),
                          new XElement("StiffnessMy", mStiffnessMy.ToString(Globals.CurrentCulture)));
        }
        public void DeserializeFromXML(XElement root)
        {
            ID = int.Parse(root.Element("ID").Value);
            Name = root.Element("Name").Value;
            StiffnessFz = double.Parse(root.Element("StiffnessFz").Value, Globals.CurrentCulture);
            StiffnessMx = double.Parse(root.Element("StiffnessMx").Value, Globals.CurrentCulture);
            StiffnessMy = double.Parse(root.Element("StiffnessMy").Value, Globals.CurrentCulture);
        }
    }
}
