using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using CentralDataManager;
using DataModel;
using ImageLibrary;
using Util;
using Util.PropertyChanged;

namespace DocWriter
{
    /// <summary>
    /// Input = system (with the loads of a load case, if one is given), Output = result heatmap,
    /// SupportReactions = support reaction diagram, ResultSupportImage = system with support
    /// symbols (the report's input image), Load = loads of a load case or combination.
    /// </summary>
    public enum DocImageType { Input, Output, SupportReactions, ResultSupportImage, Load }

    /// <summary>
    /// One picture of the report: the settings it is drawn from and the PNG last drawn
    /// (ImageLibrary). Automatic images are made by the print dialog and are not saved.
    /// </summary>
    public class DocImage : ModelBase
    {
        public bool IsAutomaticImage { get; set; }
        public DocImageType ImageType { get; set; }
        public bool WholeSystem { get; set; }
        public Rect Region { get; set; }
        /// <summary>
        /// Lastfall, LastfallKombination or null.
        /// </summary>
        public object LastfallOrLfk { get; set; }
        public LFKResultDisplayUnit DisplayUnit { get; set; }
        public ResultVisualizationType ResultVisualization { get; set; }
        public AxisType Axis { get; set; }
        public SupportImageValueDisplayType SupportDisplay { get; set; }

        /// <summary>
        /// PNG of the picture and, for results, of its legend; null while nothing was drawn.
        /// </summary>
        public byte[] ImageData { get; private set; }
        public byte[] LegendData { get; private set; }

        public string Title
        {
            get
            {
                string name = LastfallOrLfk is Lastfall || LastfallOrLfk is LastfallKombination ? " " + LastfallOrLfk : "";
                switch (ImageType)
                {
                    case DocImageType.Output: return "Ergebnis" + name + " (" + DisplayUnit + ")";
                    case DocImageType.SupportReactions: return "Auflagerreaktionen" + name + " (" + Axis + ")";
                    case DocImageType.Load: return "Lasten" + name;
                    default: return "System" + name;
                }
            }
        }

        /// <summary>
        /// For the preview (WPF thread): the PNG as a frozen bitmap, or null.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                if (ImageData == null)
                    return null;
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = new MemoryStream(ImageData);
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
        }

        /// <summary>
        /// Draws the picture anew from the current model and results. Where ImageLibrary has
        /// nothing to draw (no result yet, it returns a single byte) the last picture stays.
        /// </summary>
        public void RenderImage()
        {
            Rect region = WholeSystem ? GetSystemRegion() : Region;
            ImageBuilder builder = new ImageBuilder();
            byte[] image;
            byte[] legend = null;
            switch (ImageType)
            {
                case DocImageType.Output:
                    image = builder.CreateResultImage(LastfallOrLfk, region, ResultVisualization, DisplayUnit);
                    legend = new LegendBuilder().CreateLegend(LastfallOrLfk, DisplayUnit);
                    break;
                case DocImageType.SupportReactions:
                    image = builder.CreateSupportImage(LastfallOrLfk, region, Axis, SupportDisplay);
                    break;
                case DocImageType.ResultSupportImage:
                    image = builder.CreateInputImage(region, BearingVisualizationType.Supports, LastfallOrLfk);
                    break;
                default:
                    image = builder.CreateInputImage(region, ViewManager.Instance.BearingVisualization, LastfallOrLfk);
                    break;
            }
            if (image.Length > 1)
            {
                ImageData = image;
                LegendData = legend != null && legend.Length > 1 ? legend : null;
                OnPropertyChanged("ImageSource");
            }
        }

        /// <summary>
        /// The bounding box of all nodes, as MainWindow takes it for a picture of the whole system.
        /// </summary>
        private static Rect GetSystemRegion()
        {
            var nodes = DataManager.Instance.Input.UserNodes;
            double minX = nodes.Min(n => n.X);
            double minY = nodes.Min(n => n.Y);
            return new Rect(minX, minY, nodes.Max(n => n.X) - minX, nodes.Max(n => n.Y) - minY);
        }

        public XElement SerializeToXML()
        {
            XElement root = new XElement("Image",
                          new XElement("Type", ImageType.ToString()),
                          new XElement("WholeSystem", WholeSystem.ToString()),
                          new XElement("Region", string.Join(";", new[] { Region.X, Region.Y, Region.Width, Region.Height }.Select(v => v.ToString(Globals.CurrentCulture)))),
                          new XElement("DisplayUnit", DisplayUnit.ToString()),
                          new XElement("ResultVisualization", ResultVisualization.ToString()),
                          new XElement("Axis", Axis.ToString()),
                          new XElement("SupportDisplay", SupportDisplay.ToString()));
            if (LastfallOrLfk is LastfallKombination)
                root.Add(new XElement("Lastfallkombination", ((LastfallKombination)LastfallOrLfk).ID));
            else if (LastfallOrLfk is Lastfall)
                root.Add(new XElement("Lastfall", ((Lastfall)LastfallOrLfk).ID));
            if (ImageData != null)
                root.Add(new XElement("Data", Convert.ToBase64String(ImageData)));
            if (LegendData != null)
                root.Add(new XElement("Legend", Convert.ToBase64String(LegendData)));
            return root;
        }

        /// <summary>
        /// Load cases and combinations must be read before, since they are looked up by ID.
        /// </summary>
        public void DeserializeFromXML(XElement root)
        {
            ImageType = (DocImageType)Enum.Parse(typeof(DocImageType), root.Element("Type").Value);
            WholeSystem = bool.Parse(root.Element("WholeSystem").Value);
            double[] region = root.Element("Region").Value.Split(';').Select(v => double.Parse(v, Globals.CurrentCulture)).ToArray();
            Region = new Rect(region[0], region[1], region[2], region[3]);
            DisplayUnit = (LFKResultDisplayUnit)Enum.Parse(typeof(LFKResultDisplayUnit), root.Element("DisplayUnit").Value);
            ResultVisualization = (ResultVisualizationType)Enum.Parse(typeof(ResultVisualizationType), root.Element("ResultVisualization").Value);
            Axis = (AxisType)Enum.Parse(typeof(AxisType), root.Element("Axis").Value);
            SupportDisplay = (SupportImageValueDisplayType)Enum.Parse(typeof(SupportImageValueDisplayType), root.Element("SupportDisplay").Value);
            DataInput input = DataManager.Instance.Input;
            if (root.Element("Lastfallkombination") != null)
                LastfallOrLfk = input.LastfallKombinationen.FirstOrDefault(lfk => lfk.ID == int.Parse(root.Element("Lastfallkombination").Value));
            else if (root.Element("Lastfall") != null)
                LastfallOrLfk = input.Lastfälle.FirstOrDefault(lf => lf.ID == int.Parse(root.Element("Lastfall").Value));
            if (root.Element("Data") != null)
                ImageData = Convert.FromBase64String(root.Element("Data").Value);
            if (root.Element("Legend") != null)
                LegendData = Convert.FromBase64String(root.Element("Legend").Value);
        }
    }
}
