using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Util;

namespace DocWriter
{
    /// <summary>
    /// The pictures of the report, in the order they were added. PrintWindow shows and removes
    /// them, the save file keeps the ones the user added.
    /// </summary>
    public static class ImageHandler
    {
        public static ObservableCollection<DocImage> DocumentImages { get; } = new ObservableCollection<DocImage>();

        /// <summary>
        /// Draws the picture at once and adds it. With wholeSystem the region is the bounding box
        /// of all nodes, taken anew at each drawing. loadVisualization is not kept, since ImageBuilder
        /// draws loads one way only.
        /// </summary>
        public static void AddImage(bool wholeSystem, Rect region, DocImageType type, object lastfallOrLfk, LFKResultDisplayUnit displayUnit,
            ResultVisualizationType resultVisualization, LoadVisualizationType loadVisualization, bool isAutomaticImage = false,
            AxisType axis = default(AxisType), SupportImageValueDisplayType supportDisplay = default(SupportImageValueDisplayType))
        {
            DocImage image = new DocImage
            {
                WholeSystem = wholeSystem,
                Region = region,
                ImageType = type,
                LastfallOrLfk = lastfallOrLfk,
                DisplayUnit = displayUnit,
                ResultVisualization = resultVisualization,
                IsAutomaticImage = isAutomaticImage,
                Axis = axis,
                SupportDisplay = supportDisplay
            };
            image.RenderImage();
            DocumentImages.Add(image);
        }

        /// <summary>
        /// Draws every picture anew after a calculation (runs on the progress dialog's thread).
        /// </summary>
        public static void UpdateAllImages()
        {
            foreach (DocImage image in DocumentImages.ToList())
            {
                image.RenderImage();
            }
        }

        public static void ClearImages()
        {
            DocumentImages.Clear();
        }

        public static void ClearAutomaticImages()
        {
            foreach (DocImage image in DocumentImages.Where(i => i.IsAutomaticImage).ToList())
            {
                DocumentImages.Remove(image);
            }
        }
    }
}
