using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Util.PropertyChanged;

namespace DocWriter
{
    /// <summary>
    /// Chooses the parts of the PDF report. PrintWindow binds its checkboxes to the shared instance
    /// and couples the sub-options to their sections; the save file keeps it as "PrintDocument".
    /// Each flag raises PropertyChanged under its own name, and only when it changes.
    /// </summary>
    public class PolluxDocument : ModelBase
    {
        public static PolluxDocument Current { get; } = new PolluxDocument();

        /// <summary>
        /// Sections before their sub-options, so reading a file while PrintWindow still listens
        /// sets the sub-options after the section rules have run.
        /// </summary>
        private static readonly string[] flagNames = { "PrintGeometry", "PrintLoads", "PrintResults", "PrintInputImage", "PrintAllTriangleElements",
            "PrintLoadImages", "PrintReactions", "PrintEdgegraphs", "PrintBeamgraphs", "PrintDetailedResults" };

        private bool mPrintGeometry = true, mPrintInputImage = true, mPrintAllTriangleElements, mPrintLoads = true, mPrintLoadImages = true;
        private bool mPrintResults = true, mPrintReactions = true, mPrintEdgegraphs = true, mPrintBeamgraphs = true, mPrintDetailedResults;

        public bool PrintGeometry { get { return mPrintGeometry; } set { Set(ref mPrintGeometry, value); } }
        public bool PrintInputImage { get { return mPrintInputImage; } set { Set(ref mPrintInputImage, value); } }
        public bool PrintAllTriangleElements { get { return mPrintAllTriangleElements; } set { Set(ref mPrintAllTriangleElements, value); } }
        public bool PrintLoads { get { return mPrintLoads; } set { Set(ref mPrintLoads, value); } }
        public bool PrintLoadImages { get { return mPrintLoadImages; } set { Set(ref mPrintLoadImages, value); } }
        public bool PrintResults { get { return mPrintResults; } set { Set(ref mPrintResults, value); } }
        public bool PrintReactions { get { return mPrintReactions; } set { Set(ref mPrintReactions, value); } }
        public bool PrintEdgegraphs { get { return mPrintEdgegraphs; } set { Set(ref mPrintEdgegraphs, value); } }
        public bool PrintBeamgraphs { get { return mPrintBeamgraphs; } set { Set(ref mPrintBeamgraphs, value); } }
        public bool PrintDetailedResults { get { return mPrintDetailedResults; } set { Set(ref mPrintDetailedResults, value); } }

        private void Set(ref bool field, bool value, [CallerMemberName] string name = null)
        {
            if (field != value)
            {
                field = value;
                OnPropertyChanged(name, value);
            }
        }

        public XElement SerializeToXML()
        {
            return new XElement("PrintDocument", flagNames.Select(name => new XElement(name, GetType().GetProperty(name).GetValue(this).ToString())));
        }

        /// <summary>
        /// A flag missing from the element keeps its current value.
        /// </summary>
        public void DeserializeFromXML(XElement root)
        {
            foreach (string name in flagNames)
            {
                if (root.Element(name) != null)
                    GetType().GetProperty(name).SetValue(this, bool.Parse(root.Element(name).Value));
            }
        }
    }
}
