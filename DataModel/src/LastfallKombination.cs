using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Util;

namespace DataModel
{
    /// <summary>
    /// A load combination: load cases, each with its partial safety factor.
    /// </summary>
    public class LastfallKombination : Model, IPolluxSaveElement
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
                    if (activeKombinationen.ContainsKey(value))
                    {
                        throw new Exception("Lastfallkombination mit ID existiert bereits.");
                    }
                    activeKombinationen.Remove(mID);
                    mID = value;
                    activeKombinationen[mID] = this;
                    if (nextID <= mID)
                    {
                        nextID = mID + 1;
                    }
                }
            }
        }
        public string Name
        {
            get { return mName; }
            set
            {
                if (mName != value)
                {
                    mName = value;
                    OnPropertyChanged("Name", value);
                }
            }
        }
        public string RawResultData = string.Empty;

        public ObservableCollection<LastfallMitFaktor> LastfälleMitFaktor { get; } = new ObservableCollection<LastfallMitFaktor>();

        /// <summary>
        /// A combination without load cases is empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return LastfälleMitFaktor.Count == 0; }
        }

        public override string ToString()
        {
            return Name;
        }

        private int mID;
        private string mName;

        private static int nextID = 1;
        private static Dictionary<int, LastfallKombination> activeKombinationen = new Dictionary<int, LastfallKombination>();

        /// <summary>
        /// Takes the next free ID and registers itself.
        /// </summary>
        public LastfallKombination()
        {
            mID = nextID++;
            activeKombinationen.Add(mID, this);
        }

        public static void ResetID()
        {
            nextID = 1;
            activeKombinationen.Clear();
        }

        /// <summary>
        /// Load cases are stored by ID with their factor.
        /// </summary>
        public XElement SerializeToXML()
        {
            return new XElement("Lastfallkombination",
                          new XElement("ID", mID),
                          new XElement("Name", mName),
                          new XElement("LastfälleMitFaktor", LastfälleMitFaktor.Select(lmf => new XElement("LastfallMitFaktor",
                              new XElement("LastfallID", lmf.CurrentLastfall.ID),
                              new XElement("Sicherheitsfaktor", lmf.Sicherheitsfaktor.ToString(Globals.CurrentCulture))))));
        }
        /// <summary>
        /// Load cases must be loaded first; IDs with no matching load case are skipped.
        /// </summary>
        public void DeserializeFromXML(XElement root)
        {
            ID = int.Parse(root.Element("ID").Value);
            Name = root.Element("Name").Value;
            foreach (XElement element in root.Element("LastfälleMitFaktor").Elements("LastfallMitFaktor"))
            {
                Lastfall lastfall = Lastfall.GetLastfallWithID(int.Parse(element.Element("LastfallID").Value));
                if (lastfall != null)
                {
                    LastfallMitFaktor lmf = new LastfallMitFaktor();
                    lmf.CurrentLastfall = lastfall;
                    lmf.Sicherheitsfaktor = double.Parse(element.Element("Sicherheitsfaktor").Value, Globals.CurrentCulture);
                    LastfälleMitFaktor.Add(lmf);
                }
            }
        }
    }
}
