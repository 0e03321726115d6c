/*
 * Holds a slab region's concrete class, thickness and four layer distances, and saves and loads
 * them as one BetonDaten XML element. Each setter changes its field only when the value differs,
 * and then raises PropertyChanged with the new value. SerializeToXML writes one child element per
 * field, formatting numbers with Globals.CurrentCulture. DeserializeFromXML reads the same
 * elements back through the public setters with that culture, so loaded values notify listeners
 * just like edits.
 */
using System.Xml.Linq;
using Util;

namespace DataModel
{
    /// <summary>
    /// Concrete data of a slab region: concrete class (key of Betonfestigkeiten), thickness and the
    /// distances of the four reinforcement layers from the surface, all in cm.
    /// </summary>
    public class BetonDaten : Model
    {
        public string ConcreteClass
        {
            get { return mConcreteClass; }
            set
            {
                // Equal values are skipped, so assigning or reloading an unchanged value raises no
                // PropertyChanged.
                if (mConcreteClass != value)
                {
                    mConcreteClass = value;
                    OnPropertyChanged("ConcreteClass", value);
                }
            }
        }
        public double Thickness
        {
            get { return mThickness; }
            set
            {
                if (mThickness != value)
                {
                    mThickness = value;
                    OnPropertyChanged("Thickness", value);
                }
            }
        }
        /// <summary>
        /// Example: a thickness of 20 cm gives 0.2.
        /// </summary>
        public double ThicknessInM
        {
            // Computed on each read; no change event is raised under this name, so listeners must
            // react to Thickness to see it change.
            get { return mThickness / 100; }
        }
        /// <summary>
        /// Top layer in x.
        /// </summary>
        public double d_x_o
        {
            get { return md_x_o; }
            set
            {
                if (md_x_o != value)
                {
                    md_x_o = value;
                    OnPropertyChanged("d_x_o", value);
                }
            }
        }
        /// <summary>
        /// Bottom layer in x.
        /// </summary>
        public double d_x_u
        {
            get { return md_x_u; }
            set
            {
                if (md_x_u != value)
                {
                    md_x_u = value;
                    OnPropertyChanged("d_x_u", value);
                }
            }
        }
        public double d_y_o
        {
            get { return md_y_o; }
            set
            {
                if (md_y_o != value)
                {
                    md_y_o = value;
                    OnPropertyChanged("d_y_o", value);
                }
            }
        }
        public double d_y_u
        {
            get { return md_y_u; }
            set
            {
                if (md_y_u != value)
                {
                    md_y_u = value;
                    OnPropertyChanged("d_y_u", value);
                }
            }
        }

        // Defaults: C25/30, 20 cm slab, reinforcement axes 3 cm from either face.
        private string mConcreteClass = "C2530";
        /// <summary>
        /// A new instance starts from these values until DeserializeFromXML or a setter overwrites
        /// them.
        /// </summary>
        private double mThickness = 20;
        private double md_x_o = 3;
        private double md_x_u = 3;
        private double md_y_o = 3;
        private double md_y_u = 3;

        public XElement SerializeToXML()
        {
            // Element names here must match those DeserializeFromXML looks up, and both sides
            // format and parse with Globals.CurrentCulture. The same culture is needed on both
            // sides so that decimal separators agree.
            return new XElement("BetonDaten",
                          new XElement("ConcreteClass", mConcreteClass),
                          new XElement("Thickness", mThickness.ToString(Globals.CurrentCulture)),
                          new XElement("d_x_o", md_x_o.ToString(Globals.CurrentCulture)),
                          new XElement("d_x_u", md_x_u.ToString(Globals.CurrentCulture)),
                          new XElement("d_y_o", md_y_o.ToString(Globals.CurrentCulture)),
                          new XElement("d_y_u", md_y_u.ToString(Globals.CurrentCulture)));
        }
        /// <summary>
        /// Expects the BetonDaten element itself with all six children present. A missing child
        /// makes Element return null, so reading its Value throws.
        /// </summary>
        public void DeserializeFromXML(XElement root)
        {
            // Assigned as stored, with no check that the key exists in the strength table.
            ConcreteClass = root.Element("ConcreteClass").Value;
            // Numbers are parsed with the culture used for writing; text in another format throws
            // FormatException.
            Thickness = double.Parse(root.Element("Thickness").Value, Globals.CurrentCulture);
            d_x_o = double.Parse(root.Element("d_x_o").Value, Globals.CurrentCulture);
            d_x_u = double.Parse(root.Element("d_x_u").Value, Globals.CurrentCulture);
            d_y_o = double.Parse(root.Element("d_y_o").Value, Globals.CurrentCulture);
            d_y_u = double.Parse(root.Element("d_y_u").Value, Globals.CurrentCulture);
        }
    }
}
