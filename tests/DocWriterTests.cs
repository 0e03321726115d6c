/*
 * Checks the PDF report writer end to end: a calculated TestSlab with a beam gets the automatic
 * images, print flags on the shared PolluxDocument.Current choose the sections, and the written
 * PDF is read back for its text and picture count. The text is taken from the literal strings
 * drawn on each page, so asserts look for section titles and values. A further test saves the
 * flags to XML and restores them, and another saves and reloads document images and checks they
 * link back to the model and are redrawn after calculation.
 */
using DataModel;
using DocWriter;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using Util;
using Xunit;

namespace Pollux.Tests
{
    /// <summary>
    /// Shares the Model collection because the slab, the image list and the print document are
    /// static and shared.
    /// </summary>
    [Collection("Model")]
    public class DocWriterTests
    {
        /// <summary>
        /// A calculated TestSlab with a beam on its first edge and the automatic input and load
        /// images PrintWindow adds.
        /// </summary>
        private static TestSlab CalculatedSlab()
        {
            var slab = TestSlab.Build();
            // A 30 by 60 rectangle: A = 30·60 = 1800 and Iy = b·h³/12 = 30·216000/12 = 540000; the
            // 12.0 keeps the division in floating point.
            var beam = new BeamModel { A = 30 * 60, Iy = 30 * 60 * 60 * 60 / 12.0, BeamWidth = 30, BeamHeight = 60, BeamConcreteClass = Betonfestigkeiten.GetConcreteclassByName("C2530") };
            TestSlab.Input.Beams.Add(beam);
            slab.Edges[0].BeamOrSpring = beam;
            // The result sections and result images need a calculated slab, so a failed
            // calculation stops the test here.
            Assert.True(TestSlab.Calculate());
            // Clears images left by earlier tests so the picture counts below only see the ones
            // added here.
            ImageHandler.ClearImages();
            ImageHandler.AddImage(true, new Rect(), DocImageType.ResultSupportImage, null, LFKResultDisplayUnit.kN, ResultVisualizationType.VectorField, LoadVisualizationType.Arrows, true);
            ImageHandler.AddImage(true, new Rect(), DocImageType.Load, slab.Lastfall, LFKResultDisplayUnit.kN, ResultVisualizationType.VectorField, LoadVisualizationType.Arrows, true);
            ImageHandler.AddImage(true, new Rect(), DocImageType.Load, slab.Kombination, LFKResultDisplayUnit.kN, ResultVisualizationType.VectorField, LoadVisualizationType.Arrows, true);
            return slab;
        }

        /// <summary>
        /// Writes the report and returns its text (the words of all pages joined by blanks) and
        /// its number of pictures.
        /// </summary>
        private static (string text, int images) WritePdf()
        {
            // A fresh GUID name keeps runs from writing over each other's files.
            string fileName = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".pdf");
            new PolluxDocWriter().CreateDocument(fileName, false);
            var text = new StringBuilder();
            using (PdfDocument pdf = PdfReader.Open(fileName, PdfDocumentOpenMode.Import))
            {
                foreach (PdfPage page in pdf.Pages)
                {
                    // UnfilteredValue is the decompressed content stream; code page 1252 maps each
                    // byte to one character, so umlauts such as in Flächen come out as single
                    // letters.
                    string content = Encoding.GetEncoding(1252).GetString(page.Contents.CreateSingleContent().Stream.UnfilteredValue);
                    // Catches each literal string (...) followed by the Tj operator, allowing
                    // backslash escapes inside; Regex.Unescape then turns escapes such as \( back
                    // into plain characters.
                    foreach (Match word in Regex.Matches(content, @"\(((?:\\.|[^\\)])*)\)\s*Tj"))
                        text.Append(Regex.Unescape(word.Groups[1].Value)).Append(' ');
                }
            }
            // Counts image objects in the raw file bytes, so every embedded picture counts once no
            // matter which page shows it.
            int images = Regex.Matches(Encoding.GetEncoding(1252).GetString(File.ReadAllBytes(fileName)), @"/Subtype\s*/Image").Count;
            File.Delete(fileName);
            return (text.ToString(), images);
        }

        /// <summary>
        /// Puts the flags into three groups so one call switches a whole section with its images
        /// and detail parts.
        /// </summary>
        private static void SetFlags(bool geometry, bool loads, bool results)
        {
            var document = PolluxDocument.Current;
            document.PrintGeometry = document.PrintInputImage = document.PrintAllTriangleElements = geometry;
            document.PrintLoads = document.PrintLoadImages = loads;
            document.PrintResults = document.PrintReactions = document.PrintEdgegraphs = document.PrintBeamgraphs = document.PrintDetailedResults = results;
        }

        [Fact]
        public void CreateDocument_WritesEveryChosenPart()
        {
            var slab = CalculatedSlab();
            SetFlags(true, true, true);
            // An Output heatmap image with its legend adds to the automatic ones from
            // CalculatedSlab.
            ImageHandler.AddImage(true, new Rect(), DocImageType.Output, slab.Kombination, LFKResultDisplayUnit.FeldBew, ResultVisualizationType.Heatmap, LoadVisualizationType.Icon);

            var (text, images) = WritePdf();

            // The factor is formatted with 0.## in the current culture, so a value of 1.5 is
            // looked for as 1.5 or 1,5 as the culture writes it.
            foreach (string part in new[] { "Projektdaten", "Geometrie", "Knoten", "Kanten", "Flächen", "C2530", "Elemente", "Lasten", "Lastfall Nutzlast",
                "Lastfallkombination GZT", TestSlab.Factor.ToString("0.##", Globals.CurrentCulture), "Ergebnisse", "m_xx", "Auflagerreaktionen GZT", "Randverlauf Kante 2", "Balkenverlauf Kante 1", "Detaillierte Ergebnisse GZT", "Grafiken", "Ergebnis GZT" })
                Assert.Contains(part, text);
            // input image, two load images, the result image and its legend
            Assert.Equal(5, images);
        }

        [Fact]
        public void CreateDocument_LeavesOutPartsWhoseFlagIsOff_FlagsKeptThroughSaveFile()
        {
            CalculatedSlab();
            SetFlags(true, false, false);
            // Triangle elements are switched off as well, so Elemente must be missing even though
            // the geometry section is on.
            PolluxDocument.Current.PrintAllTriangleElements = false;
            // Saved while most flags are off; switching everything on before loading shows the
            // restore really brings the off state back.
            XElement saved = PolluxDocument.Current.SerializeToXML();
            SetFlags(true, true, true);
            PolluxDocument.Current.DeserializeFromXML(saved);

            var (text, images) = WritePdf();

            Assert.Equal("PrintDocument", saved.Name.LocalName);
            Assert.Contains("Geometrie", text);
            foreach (string part in new[] { "Elemente", "Lastfall Nutzlast", "Ergebnisse", "Auflagerreaktionen", "Randverlauf", "Balkenverlauf", "Detaillierte" })
                Assert.DoesNotContain(part, text);
            // One picture, matching PrintInputImage as the only image flag left on.
            Assert.Equal(1, images);
        }

        [Fact]
        public void DocumentImages_RoundTripThroughSaveFile_AndAreRedrawnAfterCalculation()
        {
            var slab = TestSlab.Build();
            ImageHandler.ClearImages();
            // Made before calculation, so there is nothing to draw yet and ImageData stays null.
            ImageHandler.AddImage(false, new Rect(1, 1, 2, 3), DocImageType.Output, slab.Kombination, LFKResultDisplayUnit.FeldBew, ResultVisualizationType.Heatmap, LoadVisualizationType.Icon);
            Assert.Null(ImageHandler.DocumentImages[0].ImageData);
            Assert.True(TestSlab.Calculate());
            // After calculation UpdateAllImages redraws the images, which also fills in the
            // legend.
            ImageHandler.UpdateAllImages();
            Assert.NotNull(ImageHandler.DocumentImages[0].LegendData);
            ImageHandler.AddImage(true, new Rect(), DocImageType.SupportReactions, slab.Lastfall, LFKResultDisplayUnit.SumCurveBearingStress, ResultVisualizationType.Average, LoadVisualizationType.Unscaled, false, AxisType.X, SupportImageValueDisplayType.OnlyMinMax);
            ImageHandler.AddImage(true, new Rect(), DocImageType.Load, slab.Lastfall, LFKResultDisplayUnit.kN, ResultVisualizationType.VectorField, LoadVisualizationType.Arrows, true);
            ImageHandler.ClearAutomaticImages();
            // Two images are left; the asserts after reloading show index 1 is the one for
            // slab.Lastfall.
            Assert.Equal(2, ImageHandler.DocumentImages.Count);

            // as MainViewModel saves and loads them
            var saved = new XElement("Images", ImageHandler.DocumentImages.Where(image => !image.IsAutomaticImage).Select(image => image.SerializeToXML()));
            ImageHandler.ClearImages();
            foreach (XElement imageElement in saved.Elements("Image"))
            {
                var image = new DocImage();
                image.DeserializeFromXML(imageElement);
                ImageHandler.DocumentImages.Add(image);
            }

            // Saving the reloaded images gives the same XML text, so every stored setting came
            // back.
            Assert.Equal(saved.ToString(), new XElement("Images", ImageHandler.DocumentImages.Select(image => image.SerializeToXML())).ToString());
            Assert.Same(slab.Kombination, ImageHandler.DocumentImages[0].LastfallOrLfk);
            Assert.Same(slab.Lastfall, ImageHandler.DocumentImages[1].LastfallOrLfk);
            // The first four bytes of any PNG are 0x89 followed by PNG, so the reloaded image
            // holds PNG data.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, ImageHandler.DocumentImages[1].ImageData.Take(4));
        }
    }
}
