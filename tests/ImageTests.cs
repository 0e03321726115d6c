/*
 * Draws PNGs of the calculated TestSlab with ImageBuilder and LegendBuilder and judges them by
 * pixel counts: black for text and symbols, pure red for reactions, strongly coloured for heatmaps
 * and system lines. The expected pixel size comes from the library's internal ImageSize, reached
 * by reflection, so image sizes are checked against the same crop computation.
 */
using DataModel;
using ImageLibrary;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Util;
using Xunit;

namespace Pollux.Tests
{
    /// <summary>
    /// The PNGs of ImageBuilder and LegendBuilder for the whole TestSlab, as MainWindow and DocWriter ask for them.
    /// </summary>
    [Collection("Model")]
    public class ImageTests
    {
        /// <summary>
        /// The whole slab, Span by Width, so every image shows the full system.
        /// </summary>
        private static readonly Rect Region = new Rect(0, 0, TestSlab.Span, TestSlab.Width);

        /// <summary>
        /// Pixel size of an image of Region: the crop ImageSize computes.
        /// </summary>
        private static System.Drawing.Size ImageSize(bool hasImageLegend)
        {
            // ImageSize is not public; the true argument lets Activator use a non-public
            // constructor, and a renamed type or member makes these calls fail.
            Type type = typeof(ImageBuilder).Assembly.GetType("ImageLibrary.ImageSize");
            object imageSize = Activator.CreateInstance(type, true);
            type.GetMethod("CalculateImageSize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(imageSize, new object[] { Region, hasImageLegend });
            Rect crop = (Rect)type.GetProperty("ImageCroppingRegionInPixels").GetValue(imageSize);
            // The crop is in pixels; the cast drops any fraction.
            return new System.Drawing.Size((int)crop.Width, (int)crop.Height);
        }

        /// <summary>
        /// Decodes the PNG, checks its size and counts its black, pure red and coloured (heatmap, system lines) pixels.
        /// </summary>
        private static (int Black, int Red, int Coloured, int Area) Pixels(byte[] png, System.Drawing.Size size)
        {
            using (var image = (Bitmap)System.Drawing.Image.FromStream(new MemoryStream(png)))
            {
                Assert.Equal(size, image.Size);
                // LockBits converts to 32-bit ARGB, whose rows are exactly Width·4 bytes, so one
                // copy of Width·Height ints reads every pixel.
                BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var argb = new int[image.Width * image.Height];
                Marshal.Copy(data.Scan0, argb, 0, argb.Length);
                image.UnlockBits(data);
                int black = 0, red = 0, coloured = 0;
                foreach (int pixel in argb)
                {
                    var c = System.Drawing.Color.FromArgb(pixel);
                    // Partly transparent pixels, such as anti-aliased edges, count in none of the
                    // groups.
                    if (c.A < 255)
                        continue;
                    black += c.R + c.G + c.B == 0 ? 1 : 0;
                    red += c.R == 255 && c.G + c.B == 0 ? 1 : 0;
                    // A pixel counts as coloured when its largest and smallest channel differ by
                    // more than 100, so greys and black never do, while pure red counts here as
                    // well.
                    coloured += Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B)) > 100 ? 1 : 0;
                }
                return (black, red, coloured, argb.Length);
            }
        }

        /// <summary>
        /// Black pixels of the plain system image: its node and edge IDs, fixed-size text at any scale.
        /// </summary>
        private static int SystemBlack()
        {
            // Baseline of black pixels from the plain system, used to tell value labels apart from
            // ID text.
            return Pixels(new ImageBuilder().CreateInputImage(Region, BearingVisualizationType.BearingLoadPattern), ImageSize(false)).Black;
        }

        [Fact]
        public void CreateInputImage_DrawsTheSystem_AndTheLoadsOfALoadCaseOrCombination()
        {
            var slab = TestSlab.Build();
            slab.Lastfall.PointLoads.Add(new Punktlast { Node = slab.Nodes[2], Dw = 5 });
            slab.Lastfall.EdgeLoads.Add(new Linienlast { Edge = slab.Edges[0], Dw = 5 });
            var builder = new ImageBuilder();

            // MainWindow passes the load visualization, which draws the system without loads.
            var system = Pixels(builder.CreateInputImage(Region, BearingVisualizationType.BearingLoadPattern, LoadVisualizationType.Arrows), ImageSize(false));

            Assert.True(system.Coloured > 0 && system.Black > 0);
            // Loads of the load case or of the combination add black pixels beyond those of the
            // system.
            Assert.True(Pixels(builder.CreateInputImage(Region, BearingVisualizationType.BearingLoadPattern, slab.Lastfall), ImageSize(false)).Black > system.Black);
            Assert.True(Pixels(builder.CreateInputImage(Region, BearingVisualizationType.BearingLoadPattern, slab.Kombination), ImageSize(false)).Black > system.Black);
        }

        [Theory]
        [InlineData(ResultVisualizationType.Heatmap, true, false)]
        [InlineData(ResultVisualizationType.Vectors, false, true)]
        [InlineData(ResultVisualizationType.Both, true, true)]
        public void CreateResultImage_DrawsHeatmapOrValueLabelsOrBoth(ResultVisualizationType type, bool heatmap, bool labels)
        {
            var slab = TestSlab.Build();
            Assert.True(TestSlab.Calculate());

            // Every type but Vectors has a legend, which changes the crop size.
            var pixels = Pixels(new ImageBuilder().CreateResultImage(slab.Kombination, Region, type, LFKResultDisplayUnit.FeldM_xx), ImageSize(type != ResultVisualizationType.Vectors));

            // A heatmap fills more than half of the picture with colour.
            Assert.Equal(heatmap, pixels.Coloured > pixels.Area / 2);
            // Value labels give more than three times the black of the plain system image.
            Assert.Equal(labels, pixels.Black > 3 * SystemBlack());
        }

        [Theory]
        [InlineData(SupportImageValueDisplayType.FromTipToTip)]
        [InlineData(SupportImageValueDisplayType.MinMaxValues)]
        [InlineData(SupportImageValueDisplayType.OnlyAverageValues)]
        public void CreateSupportImage_DrawsTheReactionsAlongTheBearingEdges(SupportImageValueDisplayType display)
        {
            var slab = TestSlab.Build();
            Assert.True(TestSlab.Calculate());

            // The reactions act against the load, so they are drawn in red.
            Assert.True(Pixels(new ImageBuilder().CreateSupportImage(slab.Kombination, Region, AxisType.Z, display), ImageSize(false)).Red > 1000);
        }

        [Fact]
        public void CreateLegend_DrawsEightColourFields()
        {
            var slab = TestSlab.Build();
            Assert.True(TestSlab.Calculate());

            // The legend has a fixed size of 1027 by 118 pixels.
            var pixels = Pixels(new LegendBuilder().CreateLegend(slab.Kombination, LFKResultDisplayUnit.FeldM_xx), new System.Drawing.Size(1027, 118));

            Assert.True(pixels.Coloured > pixels.Area / 2);
        }

        [Fact]
        public void LoadCaseWithoutResults_GivesOneByte()
        {
            var slab = TestSlab.Build();

            // A load case without results yields a single zero byte instead of a PNG from each
            // builder.
            Assert.Equal(new byte[1], new ImageBuilder().CreateResultImage(slab.Lastfall, Region, ResultVisualizationType.Heatmap, LFKResultDisplayUnit.FeldM_xx));
            Assert.Equal(new byte[1], new ImageBuilder().CreateSupportImage(slab.Lastfall, Region, AxisType.Z, SupportImageValueDisplayType.OnlyAverageValues));
            Assert.Equal(new byte[1], new LegendBuilder().CreateLegend(slab.Lastfall, LFKResultDisplayUnit.FeldM_xx));
        }
    }
}
