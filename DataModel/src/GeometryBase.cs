using System.Xml.Linq;

namespace DataModel
{
    /// <summary>
    /// Base of nodes and edges: holds the support conditions and writes them as a Lager element.
    /// </summary>
    public class GeometryBase : Model
    {
        /// <summary>
        /// Created with the element and never replaced, so handlers attached to it stay valid.
        /// </summary>
        public Lager CurrentLager { get; } = new Lager();

        public XElement SerializeToXML()
        {
            return new XElement("Lager",
                          new XElement("Dw", CurrentLager.Dw.ToString()),
                          new XElement("Ru", CurrentLager.Ru.ToString()),
                          new XElement("Rv", CurrentLager.Rv.ToString()));
        }

        /// <summary>
        /// Takes the Lager element itself; a missing element (older files) leaves the flags unset.
        /// </summary>
        public void DeserializeFromXML(XElement root)
        {
            if (root == null)
            {
                return;
            }
            CurrentLager.Dw = bool.Parse(root.Element("Dw").Value);
            CurrentLager.Ru = bool.Parse(root.Element("Ru").Value);
            CurrentLager.Rv = bool.Parse(root.Element("Rv").Value);
        }
    }
}
