/*
 * A beam cross-section that edges can carry, with IDs kept unique through a registry shared by all
 * instances. The constructor draws the next free ID and registers the beam. The ID setter moves
 * the registration and raises the counter. The other setters store a new value and report it
 * through OnPropertyChanged only when it differs from the old one. SerializeToXML writes every
 * field as a child element, and DeserializeFromXML reads them back in the same culture and enum
 * spelling.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Util;

namespace DataModel
{
    /// <summary>
    /// A beam cross-section that edges can carry. Dimensions and reinforcement distances in cm, A
    /// in cm², Iy in cm⁴.
    /// </summary>
    public class BeamModel : BeamOrSpring, IPolluxSaveElement
    {
        /// <summary>
        /// IDs must be unique: assigning a used ID throws; nextID is raised past the new ID.
        /// </summary>
        public int ID
        {
            get { return mID; }
            set
            {
                // Assigning the current ID again is a no-op, so it neither throws nor touches the
                // registry.
                if (mID != value)
                {
                    // The check runs before any state changes, so on a clash the beam keeps its
                    // old ID and registration.
                    if (activeBeams.ContainsKey(value))
                    {
                        throw new Exception("Beam with ID already exists");
                    }
                    // The old ID is freed before the new one is stored. Example: beam 3 set to 7
                    // removes key 3, adds key 7, and lifts nextID from 4 to 8.
                    activeBeams.Remove(mID);
                    mID = value;
                    activeBeams[mID] = this;
                    // nextID only grows here, so lowering an ID leaves it unchanged and the next
                    // constructor skips past every ID assigned so far.
                    if (nextID <= mID)
                    {
                        nextID = mID + 1;
                    }
                }
            }
        }
        public double A
        {
            get { return mA; }
            set
            {
                // Exact double comparison: only a differing value, including a different NaN-free
                // value, updates the field and raises the notification.
                if (mA != value)
                {
                    mA = value;
                    OnPropertyChanged("A", value);
                }
            }
        }
        public double Iy
        {
            get { return mIy; }
            set
            {
                if (mIy != value)
                {
                    mIy = value;
                    OnPropertyChanged("Iy", value);
                }
            }
        }
        public Betonklasse BeamConcreteClass
        {
            get { return mBeamConcreteClass; }
            set
            {
                if (mBeamConcreteClass != value)
                {
                    mBeamConcreteClass = value;
                    OnPropertyChanged("BeamConcreteClass", value);
                }
            }
        }
        public double BeamHeight
        {
            get { return mBeamHeight; }
            set
            {
                if (mBeamHeight != value)
                {
                    mBeamHeight = value;
                    OnPropertyChanged("BeamHeight", value);
                }
            }
        }
        public double BeamWidth
        {
            get { return mBeamWidth; }
            set
            {
                if (mBeamWidth != value)
                {
                    mBeamWidth = value;
                    OnPropertyChanged("BeamWidth", value);
                }
            }
        }
        /// <summary>
        /// Flange of a T-section (BeamType UZ or UeZ).
        /// </summary>
        public double PlateHeight
        {
            get { return mPlateHeight; }
            set
            {
                if (mPlateHeight != value)
                {
                    mPlateHeight = value;
                    OnPropertyChanged("PlateHeight", value);
                }
            }
        }
        public double PlateWidth
        {
            get { return mPlateWidth; }
            set
            {
                if (mPlateWidth != value)
                {
                    mPlateWidth = value;
                    OnPropertyChanged("PlateWidth", value);
                }
            }
        }
        public BeamType BeamType
        {
            get { return mBeamType; }
            set
            {
                if (mBeamType != value)
                {
                    mBeamType = value;
                    OnPropertyChanged("BeamType", value);
                }
            }
        }
        public BeamInputMode BeamInputMode
        {
            get { return mBeamInputMode; }
            set
            {
                if (mBeamInputMode != value)
                {
                    mBeamInputMode = value;
                    OnPropertyChanged("BeamInputMode", value);
                }
            }
        }
        /// <summary>
        /// Distance of the top reinforcement axis from the top edge; no dialog sets it, so it keeps
        /// its default.
        /// </summary>
        public double BewehrungsabstandOben { get; set; } = 5;
        /// <summary>
        /// Distance of the bottom reinforcement axis from the bottom edge.
        /// </summary>
        public double BewehrungsabstandUnten { get; set; } = 5;

        private int mID;
        private double mA;
        private double mIy;
        private Betonklasse mBeamConcreteClass;
        private double mBeamHeight;
        private double mBeamWidth;
        private double mPlateHeight;
        private double mPlateWidth;
        private BeamType mBeamType;
        private BeamInputMode mBeamInputMode;

        /// <summary>
        /// Static state is shared by every BeamModel: nextID feeds the constructor, activeBeams
        /// maps each registered ID to its beam.
        /// </summary>
        private static int nextID = 1;
        private static Dictionary<int, BeamModel> activeBeams = new Dictionary<int, BeamModel>();

        /// <summary>
        /// Takes the next free ID and registers itself.
        /// </summary>
        public BeamModel()
        {
            // Dictionary.Add throws if the drawn ID is already registered, so nextID must stay
            // above every ID in activeBeams.
            mID = nextID++;
            activeBeams.Add(mID, this);
            // The default name uses the ID at construction time and does not follow later ID
            // changes, for example when DeserializeFromXML sets the ID.
            Name = "Balken " + mID;
        }

        /// <summary>
        /// Restarts numbering at 1 and forgets every registration. Beams created before then are no
        /// longer found by GetBeamWithID until their ID is assigned anew.
        /// </summary>
        public static void ResetID()
        {
            nextID = 1;
            activeBeams.Clear();
        }
        public static BeamModel GetBeamWithID(int ID)
        {
            BeamModel beam;
            // Returns null for an ID that is not registered.
            return activeBeams.TryGetValue(ID, out beam) ? beam : null;
        }

        /// <summary>
        /// The concrete class is stored by its short name and looked up again when loading.
        /// </summary>
        public XElement SerializeToXML()
        {
            // Numbers are written with Globals.CurrentCulture, and DeserializeFromXML parses with
            // the same culture, so the two must stay in step.
            return new XElement("Beam",
                          new XElement("ID", ID),
                          new XElement("Name", Name),
                          new XElement("A", mA.ToString(Globals.CurrentCulture)),
                          new XElement("Iy", mIy.ToString(Globals.CurrentCulture)),
                          new XElement("BeamHeight", mBeamHeight.ToString(Globals.CurrentCulture)),
                          new XElement("BeamWidth", mBeamWidth.ToString(Globals.CurrentCulture)),
                          new XElement("PlateHeight", mPlateHeight.ToString(Globals.CurrentCulture)),
                          new XElement("PlateWidth", mPlateWidth.ToString(Globals.CurrentCulture)),
                          new XElement("BewehrungsabstandOben", BewehrungsabstandOben.ToString(Globals.CurrentCulture)),
                          new XElement("BewehrungsabstandUnten", BewehrungsabstandUnten.ToString(Globals.CurrentCulture)),
                          new XElement("BeamType", mBeamType.ToString()),
                          new XElement("BeamInputMode", mBeamInputMode.ToString()),
                          new XElement("BeamConcreteClass", mBeamConcreteClass?.ShortName));
        }
        public void DeserializeFromXML(XElement root)
        {
            // The ID goes first and through the setter: the ID this beam took in its constructor
            // is freed, the loaded ID is registered, and a clash throws before any other field is
            // set.
            ID = int.Parse(root.Element("ID").Value);
            Name = root.Element("Name").Value;
            // Setters are used, so each changed value raises its notification. A missing element
            // makes Element return null and .Value throw, and a malformed number makes
            // double.Parse throw.
            A = double.Parse(root.Element("A").Value, Globals.CurrentCulture);
            Iy = double.Parse(root.Element("Iy").Value, Globals.CurrentCulture);
            BeamHeight = double.Parse(root.Element("BeamHeight").Value, Globals.CurrentCulture);
            BeamWidth = double.Parse(root.Element("BeamWidth").Value, Globals.CurrentCulture);
            PlateHeight = double.Parse(root.Element("PlateHeight").Value, Globals.CurrentCulture);
            PlateWidth = double.Parse(root.Element("PlateWidth").Value, Globals.CurrentCulture);
            // These two are plain auto-properties, so loading them raises no change notification.
            BewehrungsabstandOben = double.Parse(root.Element("BewehrungsabstandOben").Value, Globals.CurrentCulture);
            BewehrungsabstandUnten = double.Parse(root.Element("BewehrungsabstandUnten").Value, Globals.CurrentCulture);
            // Enum.Parse reads back the names written by ToString in SerializeToXML, and it throws
            // on an unknown name.
            BeamType = (BeamType)Enum.Parse(typeof(BeamType), root.Element("BeamType").Value);
            BeamInputMode = (BeamInputMode)Enum.Parse(typeof(BeamInputMode), root.Element("BeamInputMode").Value);
            BeamConcreteClass = Betonfestigkeiten.GetConcreteclassByName(root.Element("BeamConcreteClass").Value);
        }
    }
}
