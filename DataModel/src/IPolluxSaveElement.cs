using System.Xml.Linq;

namespace DataModel
{
    /// <summary>
    /// An element that is written to and read from the save file.
    /// </summary>
    public interface IPolluxSaveElement
    {
        XElement SerializeToXML();
        void DeserializeFromXML(XElement root);
    }
}
