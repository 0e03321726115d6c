/*
 * Keeps a static registry from ID to hole so that hole IDs stay unique. The constructor takes the
 * counter's next value, and the ID setter re-keys the registry and moves the counter past any ID
 * set from outside, such as one read from a save file. Coordinates are written and parsed with
 * Globals.CurrentCulture, so saving and loading must use the same culture. ResetID empties the
 * registry; otherwise holes from an earlier model keep their IDs, and loading those IDs again
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Util;

namespace DataModel
{
    /// <summary>
    /// An opening in the plate, given by one point inside it (in m); the mesher leaves the region
    /// around that point empty.
    /// </summary>
    public class HoleModel : Model, IPolluxSaveElement
    {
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
                    // The hole's own old ID cannot match here, because value differs from mID.
                    if (activeHoles.ContainsKey(value))
                    {
                        throw new Exception("Hole with ID already exists");
                    }
                    activeHoles.Remove(mID);
                    mID = value;
                    activeHoles[mID] = this;
                    // Example: nextID 2, ID set to 5, so key 1 is freed, 5 is added and nextID
                    // becomes 6; freed numbers are never reused.
                    if (nextID <= mID)
                    {
                        nextID = mID + 1;
                    }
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

        private int mID;
        private double mX;
        private double mY;

        private static int nextID = 1;
        private static Dictionary<int, HoleModel> activeHoles = new Dictionary<int, HoleModel>();

        /// <summary>
        /// Takes the next free ID and registers itself.
        /// </summary>
        public HoleModel()
        {
            mID = nextID++;
            activeHoles.Add(mID, this);
        }
        public HoleModel(double x, double y) : this()
        {
            // Writes the fields directly, so no change notification is raised while the hole is
            // being built.
            mX = x;
            mY = y;
        }

        public static void ResetID()
        {
            nextID = 1;
            activeHoles.Clear();
        }

        public XElement SerializeToXML()
        {
            return new XElement("Hole",
                          new XElement("ID", ID),
                          new XElement("X", mX.ToString(Globals.CurrentCulture)),
                          new XElement("Y", mY.ToString(Globals.CurrentCulture)));
        }
        public void DeserializeFromXML(XElement root)
        {
            // The ID is read first, so a clashing ID throws before any coordinate is applied.
            ID = int.Parse(root.Element("ID").Value);
            X = double.Parse(root.Element("X").Value, Globals.CurrentCulture);
            Y = double.Parse(root.Element("Y").Value, Globals.CurrentCulture);
        }
    }
}
