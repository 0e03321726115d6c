/*
 * Defines load values and a line load bound to an edge. Last holds three load components with
 * change notification and a culture-specific XML form. Linienlast adds the edge reference and its
 * ID; it writes the ID as LinienID and reads back only the ID.
 */
using System.Xml.Linq;
using Util;

namespace DataModel
{
    public class Linienlast : Last, IPolluxSaveElement
    {
        public int EdgeID
        {
            get { return mEdgeID; }
            set
            {
                if (mEdgeID != value)
                {
                    mEdgeID = value;
                    OnPropertyChanged("EdgeID");
                }
            }
        }


        /// <summary>
        /// Setting an edge copies its ID into EdgeID; null leaves EdgeID as it was.
        /// </summary>
        public EdgeModel Edge
        {
            get { return mEdge; }
            set
            {
                if (mEdge != value)
                {
                    mEdge = value;
                    OnPropertyChanged("Edge", value);
                    if (mEdge != null)
                    {
                        EdgeID = mEdge.ID;
                    }
                }
            }
        }
        private int mEdgeID;
        private EdgeModel mEdge;

        /// <summary>
        /// Binds to the first registered edge, or to null when there is none.
        /// </summary>
        public Linienlast()
        {
            Edge = EdgeModel.GetFirstEdge();
        }

        public XElement SerializeToXML()
        {
            return new XElement("Linienlast", base.SerializeToXML(), new XElement("LinienID", mEdge.ID));
        }

        /// <summary>
        /// Only EdgeID is restored; Edge keeps the reference the constructor chose.
        /// </summary>
        public void DeserializeFromXML(XElement root)
        {
            EdgeID = int.Parse(root.Element("LinienID").Value);
            base.DeserializeFromXML(root.Element("Last"));
        }

        /// <summary>
        /// EdgeID -1 marks the load as detached, because clearing Edge alone would not change
        /// EdgeID.
        /// </summary>
        internal void Delete()
        {
            EdgeID = -1;
            Edge = null;
        }
    }
    public class Last : Model, IPolluxSaveElement
    {
        public double Dw
        {
            get { return mDw; }
            set
            {
                if (mDw != value)
                {
                    mDw = value;
                    OnPropertyChanged("Dw", value);
                }
            }
        }
        public double Ru
        {
            get { return mRu; }
            set
            {
                if (mRu != value)
                {
                    mRu = value;
                    OnPropertyChanged("Ru", value);
                }
            }
        }
        public double Rv
        {
            get { return mRv; }
            set
            {
                if (mRv != value)
                {
                    mRv = value;
                    OnPropertyChanged("Rv", value);
                }
            }
        }

        /// <summary>
        /// True when any component is non-zero.
        /// </summary>
        public bool HasLoad { get { return !(mDw == 0 && mRu == 0 && mRv == 0); } }

        private double mDw;
        private double mRu;
        private double mRv;

        /// <summary>
        /// Sets the fields directly, so no change notifications are raised.
        /// </summary>
        public void Reset()
        {
            mDw = 0;
            mRu = 0;
            mRv = 0;
        }

        /// <summary>
        /// Formatting here and parsing below use the same Globals.CurrentCulture, so the text reads
        /// back as the same values.
        /// </summary>
        public XElement SerializeToXML()
        {
            return new XElement("Last", 
                            new XElement("Dw", mDw.ToString(Globals.CurrentCulture)),
                            new XElement("Ru", mRu.ToString(Globals.CurrentCulture)),
                            new XElement("Rv", mRv.ToString(Globals.CurrentCulture)));
        }
        public void DeserializeFromXML(XElement root)
        {
            Dw = double.Parse(root.Element("Dw").Value, Globals.CurrentCulture);
            Ru = double.Parse(root.Element("Ru").Value, Globals.CurrentCulture);
            Rv = double.Parse(root.Element("Rv").Value, Globals.CurrentCulture);
        }
    }
}
