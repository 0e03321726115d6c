/*
 * Converts a drawing region into output pixel sizes for a fixed print size at 300 dpi, widens the
 * region by a triangle edge length on every side, and offers cropping and containment tests.
 * GetResultingImagePixelSize fits the region to the centimetre limits, and
 * GetExtendedImagePixelSize scales that result by the same widening as
 * GetExtendedRenderRegionForCroppedImage. All settings are mutable statics shared by every caller.
 */
using System.Drawing;
using System.Windows;
using Util;
using Size = System.Windows.Size;

namespace ImageLibrary
{
    internal class ImageGeometryHelper
    {
        internal static double maxImageWidthCm = 16;
        /// <summary>
        /// A legend leaves less vertical room, so the height limit drops from 20 to 18 cm.
        /// </summary>
        static double maxImageHeightWithLegendCm = 18;
        static double maxImageHeightWithoutLegendCm = 20;
        internal static double dpi = 300; //A4 Bild bei 300dpi -> ca 2500px

        internal static double oneCmInInches = 0.393701;

        /// <summary>
        /// Multiplies the edge length added on each side; at 1.0 exactly one edge length is added.
        /// </summary>
        static double imageExtensionFactor = 1.0;

        internal static int NodeEllipseSizeInPixels = 30;
        internal static float NodePenWidth = 5;
        internal static float EdgePenWidth = 5;
        internal static float LoadIconPenWidth = 3;
        /// <summary>
        /// With factor 1 and edge length 5, region (10, 10, 100, 50) becomes (5, 5, 110, 60).
        /// </summary>
        public static Rect GetExtendedRenderRegionForCroppedImage(Rect originalCroppedRegion, double triangleSegmentLength)
        {
            //Erweiternd wird verwendet, damit Kurven, die aufgrund von Elementen mit dem Innendruck außerhalb des Querschnitts
            // gerendert werden, nicht durch die initiale Rendering-Region abgeschnitten werden
            return new Rect()
            {
                X = originalCroppedRegion.X - imageExtensionFactor * triangleSegmentLength,
                Y = originalCroppedRegion.Y - imageExtensionFactor * triangleSegmentLength,
                Width = originalCroppedRegion.Width + 2 * imageExtensionFactor * triangleSegmentLength,
                Height = originalCroppedRegion.Height + 2 * imageExtensionFactor * triangleSegmentLength
            };
        }

        internal static Size GetResultingImagePixelSize(Size userDefinedImageRegion, bool hasImageLegend)
        {
            double pixelWidth;
            double pixelHeight;
            double maxHeightInCm = hasImageLegend ? maxImageHeightWithLegendCm : maxImageHeightWithoutLegendCm;
            // Compares aspect ratios to pick the binding limit: with a legend 16/18 ≈ 0.889, so a
            // 200 × 100 region (ratio 2) is width-bound.
            if (maxImageWidthCm / maxHeightInCm < userDefinedImageRegion.Width / userDefinedImageRegion.Height)
            {
                // 16 cm × 0.393701 × 300 ≈ 1889.76 px; the 200 × 100 example then gets 944.88 px
                // height.
                pixelWidth = maxImageWidthCm * oneCmInInches * dpi;
                pixelHeight = (userDefinedImageRegion.Height / userDefinedImageRegion.Width) * pixelWidth;
            }
            else
            {
                // Height-bound case: 18 cm gives ≈ 2125.99 px, 20 cm gives ≈ 2362.21 px.
                pixelHeight = maxHeightInCm * oneCmInInches * dpi;
                pixelWidth = (userDefinedImageRegion.Width / userDefinedImageRegion.Height) * pixelHeight;
            }

            return new Size(pixelWidth, pixelHeight);
        }

        internal static Size GetExtendedImagePixelSize(Size userDefinedImageRegion, Size resultingImagePixelSize, double triangleSegmentLength)
        {
            // Scales by (W + 2L) / W, e.g. (200 + 10) / 200 × 1889.76 ≈ 1984.25 px; region width
            // and height must be nonzero.
            double pixelWidth = (userDefinedImageRegion.Width + 2 * imageExtensionFactor * triangleSegmentLength) / userDefinedImageRegion.Width * resultingImagePixelSize.Width;
            double pixelHeight = (userDefinedImageRegion.Height + 2 * imageExtensionFactor * triangleSegmentLength) / userDefinedImageRegion.Height * resultingImagePixelSize.Height;


            return new Size(pixelWidth, pixelHeight);
        }

        public static Bitmap cropAtRectangle(Bitmap original, Rect cropRegion)
        {
            // Fractional sizes are truncated; the caller owns and must dispose the returned
            // bitmap.
            var cropped = new Bitmap((int)cropRegion.Width, (int)cropRegion.Height);
            using (Graphics g = Graphics.FromImage(cropped))
            {
                // Drawing at the negated offset puts the crop region's top-left at (0, 0); pixels
                // outside the original are left untouched.
                g.DrawImage(original, (int)-cropRegion.X, (int)-cropRegion.Y);
            }
            return cropped;
        }

        /// <summary>
        /// A rectangle is convex, so all three vertices inside means the whole triangle is inside.
        /// </summary>
        public static bool IsTriangleInRect(ImageTriangle triangle, Rect region)
        {
            if (IsPointInRect(triangle.P0, region) &&
                IsPointInRect(triangle.P1, region) &&
                IsPointInRect(triangle.P2, region))
            {
                return true;
            }

            return false;
        }

        private static bool IsPointInRect(System.Windows.Point p, System.Windows.Rect region)
        {
            // Edges count as inside.
            if (p.X >= region.Left && p.X <= region.Right && p.Y >= region.Top && p.Y <= region.Bottom)
            {
                return true;
            }

            return false;
        }
    }
}
