/*
 * Builds the project's PDF report with MigraDocCore from the input and output held by DataManager,
 * then renders it with PdfSharpCore. CreateDocument sets the styles, opens the one section kept in
 * mSection, and calls the Write methods in a fixed order. Each of them appends headings, tables
 * and pictures to that same section, so the order of the calls is the order of the PDF. Pictures
 * come from ImageHandler: automatic ones are placed by type and load case inside the geometry and
 * load parts, and the user's own go at the end. Every table goes through AddTable, which turns a
 * large table into tab-aligned lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CentralDataManager;
using DataModel;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Parago.Windows;
using PdfSharpCore.Fonts;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using Util;

namespace DocWriter
{
    /// <summary>
    /// Writes the PDF report of the current project with the parts PolluxDocument.Current
    /// chooses: project data, geometry, loads, results per load combination and the pictures of
    /// ImageHandler. Runs on the progress dialog's thread and reports its steps there.
    /// </summary>
    public class PolluxDocWriter
    {
        /// <summary>
        /// Element values of the result tables: label and value of an FEElementResult.
        /// </summary>
        private static readonly Tuple<string, Func<FEElementResult, double>>[] elementValues =
        {
            Tuple.Create<string, Func<FEElementResult, double>>("m_xx [kNm/m]", r => r.mxx),
            Tuple.Create<string, Func<FEElementResult, double>>("m_yy [kNm/m]", r => r.myy),
            Tuple.Create<string, Func<FEElementResult, double>>("m_xy [kNm/m]", r => r.mxy),
            Tuple.Create<string, Func<FEElementResult, double>>("v_x [kN/m]", r => r.vx),
            Tuple.Create<string, Func<FEElementResult, double>>("v_y [kN/m]", r => r.vy),
            Tuple.Create<string, Func<FEElementResult, double>>("As_u,x [cm²/m]", r => r.As_u_x_zug),
            Tuple.Create<string, Func<FEElementResult, double>>("As_u,y [cm²/m]", r => r.As_u_y_zug),
            Tuple.Create<string, Func<FEElementResult, double>>("As_o,x [cm²/m]", r => r.As_o_x_zug),
            Tuple.Create<string, Func<FEElementResult, double>>("As_o,y [cm²/m]", r => r.As_o_y_zug),
            Tuple.Create<string, Func<FEElementResult, double>>("a_sw [cm²/m²]", r => r.a_sw),
            Tuple.Create<string, Func<FEElementResult, double>>("w [mm]", r => r.Verformung)
        };

        /// <summary>
        /// Set anew by each CreateDocument call; AddHeading, AddTable and AddImage all append to
        /// it, so they only work once it is set.
        /// </summary>
        private Section mSection;
        /// <summary>
        /// Gives each picture a distinct name for ImageSource.FromBinary ("image0", "image1", ...);
        /// it is never reset, so the numbers keep rising across documents written by one instance.
        /// </summary>
        private int mImageCount;

        /// <summary>
        /// Runs once before the class is first used, so the process-wide font resolver and the
        /// ImageSharp image source are in place before any document is rendered.
        /// </summary>
        static PolluxDocWriter()
        {
            GlobalFontSettings.FontResolver = new ReportFontResolver();
            ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
        }

        /// <summary>
        /// Automatic pictures go to their sections, the user's pictures to "Grafiken" at the end.
        /// showDocument opens the file with the system's PDF viewer.
        /// </summary>
        public void CreateDocument(string fileName, bool showDocument)
        {
            // The report settings are read once here; their flags decide which parts follow below.
            PolluxDocument settings = PolluxDocument.Current;
            Document document = new Document();
            // Arial may not exist on the system; ReportFontResolver below supplies a fallback
            // family.
            document.Styles[StyleNames.Normal].Font.Name = "Arial";
            document.Styles[StyleNames.Normal].Font.Size = 9;
            SetHeadingStyle(document.Styles[StyleNames.Heading1], 14);
            SetHeadingStyle(document.Styles[StyleNames.Heading2], 11);
            // The whole report is one section, so page breaks come only from the layout.
            mSection = document.AddSection();

            ProgressDialog.Current.Report("Projektdaten...");
            WriteProjectData();
            if (settings.PrintGeometry)
            {
                ProgressDialog.Current.Report("Geometrie...");
                WriteGeometry(settings);
            }
            if (settings.PrintLoads)
            {
                ProgressDialog.Current.Report("Lasten...");
                WriteLoads(settings);
            }
            // WriteResults reports its own progress once for each load combination.
            if (settings.PrintResults)
            {
                WriteResults(settings);
            }
            // Automatic pictures are left out here; only those of type ResultSupportImage and Load
            // are written, inside WriteGeometry and WriteLoads.
            List<DocImage> userImages = ImageHandler.DocumentImages.Where(i => !i.IsAutomaticImage).ToList();
            if (userImages.Count > 0)
            {
                AddHeading("Grafiken", 1);
                WriteImages(userImages);
            }

            ProgressDialog.Current.Report("PDF wird geschrieben...");
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(false) { Document = document };
            renderer.RenderDocument();
            renderer.PdfDocument.Save(fileName);
            if (showDocument)
                Process.Start(fileName);
        }

        private static void SetHeadingStyle(Style style, double size)
        {
            style.Font.Size = size;
            style.Font.Bold = true;
            // The spacing follows the font size in points: a 14 pt heading gets 14 pt above and 7
            // pt below it.
            style.ParagraphFormat.SpaceBefore = size;
            style.ParagraphFormat.SpaceAfter = size / 2;
            // KeepWithNext keeps a heading on the same page as the paragraph or table that follows
            // it.
            style.ParagraphFormat.KeepWithNext = true;
        }

        private void WriteProjectData()
        {
            DataInput input = DataManager.Instance.Input;
            AddHeading("Projektdaten", 1);
            // A null value, such as a missing norm, becomes an empty cell, since AddTable passes
            // non-double values through Convert.ToString.
            AddTable(new[] { "Angabe", "Wert" }, new[]
            {
                Row("Projekt", input.ProjectName), Row("Position", input.Positionsbezeichnung), Row("Datei", input.CurrentFileName),
                Row("Norm", input.CurrentNorm?.Type), Row("Bodenplatte", input.IstBodenplatte ? "ja" : "nein"),
                Row("Bettungsmodul", input.Bettungsmodul), Row("Max. Elementkantenlänge [m]", input.TriangleMaxEdgeLength)
            });
        }

        private void WriteGeometry(PolluxDocument settings)
        {
            DataInput input = DataManager.Instance.Input;
            AddHeading("Geometrie", 1);
            // Only an automatic input picture made by the print dialog is printed here; if there
            // is none, nothing is written.
            if (settings.PrintInputImage)
                WriteImages(ImageHandler.DocumentImages.Where(i => i.IsAutomaticImage && i.ImageType == DocImageType.ResultSupportImage));
            AddHeading("Knoten", 2);
            AddTable(new[] { "Knoten", "X [m]", "Y [m]", "Lager", "Feder" },
                input.UserNodes.Select(n => Row(n.ID, n.X, n.Y, LagerText(n.CurrentLager), n.HasSpring ? n.Spring.Name : "")));
            AddHeading("Kanten", 2);
            AddTable(new[] { "Kante", "Anfang", "Ende", "Länge [m]", "Lager", "Balken / Feder" },
                input.UserEdges.Select(e => Row(e.ID, e.StartNode.ID, e.EndNode.ID, e.Length, LagerText(e.CurrentLager), e.HasBeamOrSpring ? e.BeamOrSpring.Name : "")));
            AddHeading("Flächen", 2);
            AddTable(new[] { "Fläche", "Beton", "Dicke [cm]", "d_x,u [cm]", "d_y,u [cm]", "d_x,o [cm]", "d_y,o [cm]" },
                input.UserSurfaces.Select(s => Row(s.SurfaceLabel, s.CustomConcreteSettings.ConcreteClass, s.CustomConcreteSettings.Thickness,
                    s.CustomConcreteSettings.d_x_u, s.CustomConcreteSettings.d_y_u, s.CustomConcreteSettings.d_x_o, s.CustomConcreteSettings.d_y_o)));
            if (input.Holes.Count > 0)
            {
                AddHeading("Öffnungen", 2);
                AddTable(new[] { "Öffnung", "X [m]", "Y [m]" }, input.Holes.Select(h => Row(h.ID, h.X, h.Y)));
            }
            if (input.Beams.Count > 0)
            {
                AddHeading("Balken", 2);
                AddTable(new[] { "Balken", "Typ", "Breite [cm]", "Höhe [cm]", "Beton" },
                    input.Beams.Select(b => Row(b.Name, b.BeamType, b.BeamWidth, b.BeamHeight, b.BeamConcreteClass?.ShortName)));
            }
            // Node springs and edge springs share one table, node springs first.
            List<SpringModel> springs = input.NodeSprings.Concat(input.EdgeSprings).ToList();
            if (springs.Count > 0)
            {
                AddHeading("Federn", 2);
                AddTable(new[] { "Feder", "Fz", "Mx", "My" }, springs.Select(s => Row(s.Name, s.StiffnessFz, s.StiffnessMx, s.StiffnessMy)));
            }
            TriangleResult triangles = DataManager.Instance.Output.TriangleResult;
            // The element list needs a finished mesh; without TriangleResult it is skipped even
            // when asked for.
            if (settings.PrintAllTriangleElements && triangles != null)
            {
                AddHeading("Elemente", 2);
                // The element number shown is the ID plus one.
                AddTable(new[] { "Element", "Punkt 1 [m]", "Punkt 2 [m]", "Punkt 3 [m]" },
                    triangles.CurrentTriangles.Values.Select(t => Row(t.ID + 1, PointText(t.P0), PointText(t.P1), PointText(t.P2))));
            }
        }

        private void WriteLoads(PolluxDocument settings)
        {
            DataInput input = DataManager.Instance.Input;
            AddHeading("Lasten", 1);
            foreach (Lastfall lastfall in input.Lastfälle)
            {
                AddHeading("Lastfall " + lastfall.Name, 2);
                mSection.AddParagraph(string.Format("Art: {0}, Eigengewicht: {1}", lastfall.LastfallArt, lastfall.HatEigenlast ? "ja" : "nein"));
                if (lastfall.PointLoads.Count > 0)
                    AddTable(new[] { "Knoten", "Dw [kN]", "Ru [kNm]", "Rv [kNm]" }, lastfall.PointLoads.Select(l => Row(l.NodeID, l.Dw, l.Ru, l.Rv)));
                if (lastfall.EdgeLoads.Count > 0)
                    AddTable(new[] { "Kante", "Dw [kN/m]", "Ru [kNm/m]", "Rv [kNm/m]" }, lastfall.EdgeLoads.Select(l => Row(l.EdgeID, l.Dw, l.Ru, l.Rv)));
                if (lastfall.BodyLoads.Count > 0)
                    AddTable(new[] { "Fläche", "Dw [kN/m²]", "Ru [kNm/m²]", "Rv [kNm/m²]" }, lastfall.BodyLoads.Select(l => Row(l.Surface?.SurfaceName, l.Dw, l.Ru, l.Rv)));
                // Load pictures are matched to this load case by LoadImages.
                if (settings.PrintLoadImages)
                    WriteImages(LoadImages(lastfall));
            }
            foreach (LastfallKombination lfk in input.LastfallKombinationen)
            {
                AddHeading("Lastfallkombination " + lfk.Name, 2);
                AddTable(new[] { "Lastfall", "Faktor" }, lfk.LastfälleMitFaktor.Select(l => Row(l.CurrentLastfall?.Name, l.Sicherheitsfaktor)));
                if (settings.PrintLoadImages)
                    WriteImages(LoadImages(lfk));
            }
        }

        private static IEnumerable<DocImage> LoadImages(object lastfallOrLfk)
        {
            // The == here compares object references, so a picture belongs only to this exact load
            // case or combination instance; deserialized pictures hold the instance looked up by
            // ID, so they match as well.
            return ImageHandler.DocumentImages.Where(i => i.IsAutomaticImage && i.ImageType == DocImageType.Load && i.LastfallOrLfk == lastfallOrLfk);
        }

        private void WriteResults(PolluxDocument settings)
        {
            DataManager manager = DataManager.Instance;
            AddHeading("Ergebnisse", 1);
            // Combinations without results in LFKErgebnisse are skipped without a heading.
            foreach (LastfallKombination lfk in manager.Input.LastfallKombinationen.Where(l => manager.Output.LFKErgebnisse.ContainsKey(l)))
            {
                ProgressDialog.Current.Report("Ergebnisse " + lfk.Name + "...");
                FEResult result = manager.Output.LFKErgebnisse[lfk].FEResult;
                AddHeading("Lastfallkombination " + lfk.Name, 2);
                // One row for each entry of elementValues: its label, then its value in
                // MinFEElementResult and in MaxFEElementResult.
                AddTable(new[] { "Größe", "Minimum", "Maximum" },
                    elementValues.Select(v => Row(v.Item1, v.Item2(result.MinFEElementResult), v.Item2(result.MaxFEElementResult))));

                // The supported edges are taken before the PrintReactions check, because the edge
                // graphs below need them too.
                List<EdgeModel> supportedEdges = CDUtil.GetAllEdgeReactions(lfk, AxisType.Z).Keys.ToList();
                if (settings.PrintReactions)
                {
                    AddHeading("Auflagerreaktionen " + lfk.Name, 2);
                    List<NodeModel> supportedNodes = CDUtil.GetAllNodeReactions(lfk, AxisType.Z).Keys.ToList();
                    if (supportedNodes.Count > 0)
                        AddTable(new[] { "Knoten", "X [m]", "Y [m]", "Fz [kN]", "Mx [kNm]" }, supportedNodes.Select(n =>
                            Row(n.ID, n.X, n.Y, CDUtil.GetReactionForNode(n, lfk, AxisType.Z), CDUtil.GetReactionForNode(n, lfk, AxisType.X))));
                    // Each supported edge gets one row giving the minimum, maximum and mean of its
                    // Z reaction values.
                    AddTable(new[] { "Kante", "Minimum [kN/m]", "Maximum [kN/m]", "Mittel [kN/m]" }, supportedEdges.Select(e =>
                    {
                        List<double> values = CDUtil.GetReactionsForEdge(e, lfk, AxisType.Z).Values.ToList();
                        return Row(e.ID, values.Min(), values.Max(), values.Average());
                    }));
                }
                if (settings.PrintEdgegraphs)
                {
                    foreach (EdgeModel edge in supportedEdges)
                    {
                        List<double> values = CDUtil.GetReactionsForEdge(edge, lfk, AxisType.Z).Values.ToList();
                        AddHeading(string.Format("Randverlauf Kante {0} ({1} - {2}), {3}", edge.ID, edge.StartNode.ID, edge.EndNode.ID, lfk.Name), 2);
                        // The values are placed evenly along the edge: with 5 values on an edge 4
                        // m long, x runs 0, 1, 2, 3, 4.
                        AddTable(new[] { "x [m]", "q_z [kN/m]" }, values.Select((v, i) => Row(edge.Length * i / (values.Count - 1), v)));
                    }
                }
                if (settings.PrintBeamgraphs)
                {
                    // Only edges that carry a beam and have beam results in this combination are
                    // listed.
                    foreach (EdgeModel edge in manager.Input.UserEdges.Where(e => e.BeamOrSpring is BeamModel && result.FEBeamResults.ContainsKey(e.ID)))
                    {
                        ParsedBeamResult beam = CDUtil.GetBeamResultForBeam(edge, lfk);
                        AddHeading(string.Format("Balkenverlauf Kante {0} ({1}), {2}", edge.ID, edge.BeamOrSpring.Name, lfk.Name), 2);
                        // Values and labels pair index by index, as in the beam window's charts.
                        AddTable(new[] { "x [m]", "As [cm²]", "asw [cm²/m]", "Vd,z [kN]", "Md,y [kNm]" }, beam.AsmainBeamChartValues.Select((v, i) =>
                            Row(beam.XAxisLabels[i], v, beam.AswBeamChartValues[i], beam.V1BeamChartValues[i], beam.MyBeamChartValues[i])));
                    }
                }
                if (settings.PrintDetailedResults)
                {
                    AddHeading("Detaillierte Ergebnisse " + lfk.Name, 2);
                    // One column for the element plus one for each of the 11 entries of
                    // elementValues, so 12 columns of about 1.33 cm each at 6 pt; with more than
                    // 100 elements AddTable writes them as lines.
                    AddTable(new[] { "Element" }.Concat(elementValues.Select(v => v.Item1)).ToArray(),
                        result.FEElementResults.Values.Select(r => new object[] { r.ElementID }.Concat(elementValues.Select(v => (object)v.Item2(r))).ToArray()), 6);
                }
            }
        }

        private void WriteImages(IEnumerable<DocImage> images)
        {
            // Pictures that were never drawn are skipped; ToList takes a fixed copy of the
            // sequence before the section is changed.
            foreach (DocImage image in images.Where(i => i.ImageData != null).ToList())
            {
                // The title is kept on the same page as its picture.
                mSection.AddParagraph(image.Title).Format.KeepWithNext = true;
                AddImage(image.ImageData);
                if (image.LegendData != null)
                    AddImage(image.LegendData).Width = Unit.FromCentimeter(8.7);
            }
        }

        /// <summary>
        /// The text width wide, or narrower so that a tall picture stays 22 cm high (the size in
        /// pixels is read from the PNG header).
        /// </summary>
        private Image AddImage(byte[] png)
        {
            // The name only has to be unique in the document; the lambda returns the PNG bytes
            // when MigraDoc asks for them.
            Image image = mSection.AddImage(ImageSource.FromBinary("image" + mImageCount++, () => png));
            // A PNG starts with an 8-byte signature and the IHDR chunk's length and type, so the
            // width sits big-endian in bytes 16 to 19 and the height in bytes 20 to 23.
            double pixelWidth = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            double pixelHeight = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            // A 1600×800 px picture gives 22 × 2 = 44, capped at 16 cm; an 800×1600 px one gets 22
            // × 0.5 = 11 cm, which makes it 22 cm high. Only the width is set.
            image.Width = Unit.FromCentimeter(Math.Min(16, 22 * pixelWidth / pixelHeight));
            return image;
        }

        private void AddHeading(string text, int level)
        {
            // The style names "Heading1" and "Heading2" are the ones set up in CreateDocument.
            mSection.AddParagraph(text, "Heading" + level);
        }

        /// <summary>
        /// A table over the text width with equal columns; numbers rounded to two places. More
        /// than 100 rows are written as tab-aligned lines under the header, since MigraDoc lays
        /// out table cells slowly (about 4 ms a cell under Mono).
        /// </summary>
        private void AddTable(string[] headers, IEnumerable<object[]> rows, double fontSize = 9)
        {
            // The 16 cm text width is split evenly: 5 columns get 3.2 cm each.
            double columnWidth = 16.0 / headers.Length;
            List<object[]> rowList = rows.ToList();
            Table table = mSection.AddTable();
            table.Borders.Width = 0.5;
            table.LeftPadding = Unit.FromMillimeter(1.2);
            table.Format.Font.Size = fontSize;
            foreach (string header in headers)
                table.AddColumn(Unit.FromCentimeter(columnWidth));
            Row headerRow = AddRow(table, headers);
            // HeadingFormat makes MigraDoc repeat the header row at the top of each page the table
            // spans.
            headerRow.HeadingFormat = true;
            headerRow.Format.Font.Bold = true;
            foreach (object[] values in rowList)
            {
                // Doubles keep at most two decimals in the current culture (3.14159 becomes
                // "3.14", 2.0 becomes "2"); all other values go through Convert.ToString.
                string[] texts = values.Select(v => v is double ? ((double)v).ToString("0.##", Globals.CurrentCulture) : Convert.ToString(v)).ToArray();
                // The test uses the total row count, so a table is either all cells or all lines;
                // with 101 rows the table holds only its header and the rows follow as paragraphs.
                if (rowList.Count <= 100)
                {
                    AddRow(table, texts);
                    continue;
                }
                Paragraph line = mSection.AddParagraph();
                line.Format.Font.Size = fontSize;
                // The indent equals the cell padding, so each line starts under the header's text.
                line.Format.LeftIndent = table.LeftPadding;
                for (int i = 0; i < texts.Length; i++)
                {
                    if (i > 0)
                    {
                        // Every paragraph has its own tab stops, so they are set again for each
                        // line: 4 columns of 4 cm give stops at 4, 8 and 12 cm plus 1.2 mm.
                        line.Format.TabStops.AddTabStop(Unit.FromCentimeter(columnWidth * i) + table.LeftPadding);
                        line.AddTab();
                    }
                    line.AddText(texts[i]);
                }
            }
            // An empty paragraph leaves space after the table or line block.
            mSection.AddParagraph();
        }

        /// <summary>
        /// Texts go to cells by index, so there must be no more texts than the table has columns.
        /// </summary>
        private static Row AddRow(Table table, string[] texts)
        {
            Row row = table.AddRow();
            for (int i = 0; i < texts.Length; i++)
                row.Cells[i].AddParagraph(texts[i]);
            return row;
        }

        /// <summary>
        /// The params array only collects the values, so rows read as Row(a, b, c).
        /// </summary>
        private static object[] Row(params object[] values)
        {
            return values;
        }

        private static string LagerText(Lager lager)
        {
            // Lists the fixed directions separated by spaces: Dw and Rv fixed give "Dw Rv", and
            // none fixed gives an empty string.
            return string.Join(" ", new[] { lager.Dw ? "Dw" : null, lager.Ru ? "Ru" : null, lager.Rv ? "Rv" : null }.Where(s => s != null));
        }

        private static string PointText(System.Windows.Point point)
        {
            // Coordinates are shown with up to three decimals in the current culture.
            return string.Format(Globals.CurrentCulture, "{0:0.###}; {1:0.###}", point.X, point.Y);
        }
    }

    /// <summary>
    /// PdfSharpCore's resolver finds the system's fonts (on Linux under /usr/share/fonts); a family
    /// the system lacks, such as Arial on Linux, falls back to DejaVu Sans or Liberation Sans.
    /// </summary>
    internal class ReportFontResolver : FontResolver
    {
        public ReportFontResolver()
        {
            // With this flag the base resolver returns null for a missing family instead of
            // failing, which lets ResolveTypeface try the next one.
            NullIfFontNotFound = true;
        }

        public override FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // The requested family is tried first, then DejaVu Sans, then Liberation Sans; if none
            // of them is found the result is null.
            return base.ResolveTypeface(familyName, isBold, isItalic)
                ?? base.ResolveTypeface("DejaVu Sans", isBold, isItalic) ?? base.ResolveTypeface("Liberation Sans", isBold, isItalic);
        }
    }
}
