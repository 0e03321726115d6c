/*
 * Derives all pixel geometry for one rendered image from a region and the maximum triangle edge
 * length read from DataManager: target and extended pixel sizes, the scale factor, origin offsets
 * and a crop rectangle. CalculateImageSize must run before the properties are read, and its steps
 * depend on order.
 */
using System.Windows;
using CentralDataManager;

namespace ImageLibrary
{
    internal class ImageSize
    {
        public Rect TargetImageRect { get; set; }
        public Size TargetImagePixelSize { get; set; }
        public Rect ExtendedImageRect { get; set; }
        public Size ExtendedImagePixelSize { get; set; }
        public Rect ImageCroppingRegionInPixels { get; set; }
        public double XOffsetInPixels { get; set; }
        public double YOffsetInPixels { get; set; }
        public float ScaleFactor { get; set; }

        internal void CalculateImageSize(Rect userDefinedImageRegion, bool hasImageLegend)
        {
            TargetImageRect = userDefinedImageRegion;

            double triangleSegmentLength = DataManager.Instance.Input.TriangleMaxEdgeLength;
            ExtendedImageRect = ImageGeometryHelper.GetExtendedRenderRegionForCroppedImage(userDefinedImageRegion, triangleSegmentLength);

            TargetImagePixelSize = ImageGeometryHelper.GetResultingImagePixelSize(userDefinedImageRegion.Size, hasImageLegend);
            // Must use the unpadded TargetImagePixelSize, so this runs before the padding below.
            ExtendedImagePixelSize = ImageGeometryHelper.GetExtendedImagePixelSize(userDefinedImageRegion.Size, TargetImagePixelSize, triangleSegmentLength);

            // Skalierungsfaktor von Millimeter zu Pixel im Ziel-Bild
            ScaleFactor = (float)(TargetImagePixelSize.Width / TargetImageRect.Width);

            // Pads both sizes by 30 + 2 × 5 = 40 px; ScaleFactor was taken before this, so it
            // reflects the unpadded width.
            TargetImagePixelSize = new Size(TargetImagePixelSize.Width + ImageGeometryHelper.NodeEllipseSizeInPixels + (ImageGeometryHelper.NodePenWidth * 2),
                TargetImagePixelSize.Height + ImageGeometryHelper.NodeEllipseSizeInPixels + (ImageGeometryHelper.NodePenWidth * 2));

            // Anpassung des lokalen Koordinaten-Ursprung für den tatsächlich gerenderten Ausschnitt an den globalen
            double xOffsetMM = ExtendedImageRect.Left;
            double yOffsetMM = ExtendedImageRect.Top;
            // NodeEllipseSizeInPixels / 2 is integer division (15), so the shift is 20 px; e.g.
            // left 5 mm at scale 9.4488 gives 47.24 − 20 = 27.24 px.
            XOffsetInPixels = (xOffsetMM * ScaleFactor) - (ImageGeometryHelper.NodeEllipseSizeInPixels / 2) - ImageGeometryHelper.NodePenWidth;
            YOffsetInPixels = (yOffsetMM * ScaleFactor) - (ImageGeometryHelper.NodeEllipseSizeInPixels / 2) - ImageGeometryHelper.NodePenWidth;

            // With edge length 5 and scale 9.4488 the crop starts at 37.24 px and is 140 px larger
            // than the padded target in each direction.
            ImageCroppingRegionInPixels = new Rect(triangleSegmentLength * ScaleFactor - 10, triangleSegmentLength * ScaleFactor - 10,
                TargetImagePixelSize.Width + 100,
                TargetImagePixelSize.Height + 100);
        }
    }
}
