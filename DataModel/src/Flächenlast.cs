using System.Xml.Linq;

namespace DataModel
{
    /// <summary>
    /// A surface load (kN/m²) on one surface; the inherited Dw carries the load value.
    /// </summary>
    public class Flächenlast : Last, IPolluxSaveElement
    {
        public int SurfaceID
        {
            get { return mSurfaceID; }
            set
            {
                if (mSurfaceID != value)
                {
                    mSurfaceID = value;
                    OnPropertyChanged("SurfaceID");
                }
            }
        }

        /// <summary>
        /// Setting a non-null surface also copies its ID into SurfaceID.
        /// </summary>
        public SurfaceModel Surface
        {
            get { return mSurface; }
            set
            {
                if (mSurface != value)
                {
                    mSurface = value;
                    OnPropertyChanged("Surface", value);
                    if (mSurface != null)
                    {
                        SurfaceID = mSurface.ID;
                    }
                }
            }
        }
        private int mSurfaceID;
        private SurfaceModel mSurface;

        /// <summary>
        /// Binds to the first registered surface, normally the master surface, or null when none
        /// exists.
        /// </summary>
        public Flächenlast()
        {
            Surface = SurfaceModel.GetFirstSurface();
        }

        public new XElement SerializeToXML()
        {
            return new XElement("Flächenlast", base.SerializeToXML(), new XElement("FlächenID", SurfaceID));
        }
        /// <summary>
        /// Surfaces are loaded before load cases, so the surface is found again by its ID here.
        /// </summary>
        public new void DeserializeFromXML(XElement root)
        {
            SurfaceID = int.Parse(root.Element("FlächenID").Value);
            Surface = SurfaceModel.GetSurfaceWithID(SurfaceID);
            base.DeserializeFromXML(root.Element("Last"));
        }
    }
}
