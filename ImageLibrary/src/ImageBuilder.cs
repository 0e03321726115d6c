/*
 * Renders PNG images of the structural model held by the central DataManager. There are three
 * kinds: result images that colour FE triangles as a heatmap and/or label a grid of value points,
 * support images that plot edge and node reactions, and input images of nodes, edges, bearings and
 * loads. Each public method builds an ImageSize from the user region and draws on a white,
 * oversized bitmap using pixel = model coordinate * ScaleFactor - offset. It then crops to
 * ImageCroppingRegionInPixels and returns the PNG bytes. When results are missing, a one-byte
 * array comes back instead. The vector grid lives in an instance field, so fillVectorGridPoints
 * has to run before any grid lookup, and one builder must not draw two result images at the same
 * time.
 */
using CentralDataManager;
using DataModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Windows;
using Util;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace ImageLibrary
{


    /// <summary>
    /// Keeps the drawing brushes and the vector-grid points between calls. Every public method
    /// starts a new bitmap, but the grid list is overwritten on each result image.
    /// </summary>
    public class ImageBuilder
    {

        #region Fields

        // picture parameters
        private Brush nodeBrush = Brushes.DarkOrange;
        /// <summary>
        /// Edge pens in PrintInputSystem and PrintLoadImage are built on this brush, and node pens
        /// on nodeBrush.
        /// </summary>
        private Brush edgeBrush = Brushes.DodgerBlue;
        /// <summary>
        /// Spacing factor for the value grid. It is multiplied by userDefinedImageRegion.Width /
        /// maxImageWidthCm, so a region exactly maxImageWidthCm wide gets grid points 1.5 model
        /// units apart, and a region twice as wide gets them 3 units apart.
        /// </summary>
        double vectorGridDistance = 1.5;
        /// <summary>
        /// Filled by fillVectorGridPoints and scanned by getVectorGridPointForTriangle. Its
        /// contents stay valid only for the region of the result image currently being drawn.
        /// </summary>
        List<Point> vectorGridPoints = new List<Point>();

        #endregion


        #region public methods

        /// <summary>
        /// Hauptfunktion zum erstellen eines Bitmap
        /// anhand eines gegebenen Imageregion
        /// </summary>
        public byte[] CreateResultImage(object lastfallOrLfk, Rect userDefinedImageRegion, ResultVisualizationType visualizationType, LFKResultDisplayUnit displayUnit)
        {
            // The argument may be a load combination or a single load case. Any other type, or a
            // key missing from the matching result dictionary, returns a one-byte array, so
            // callers can only tell failure from a PNG by the array's length.
            FEResult feResultToVisualize;
            if (lastfallOrLfk is LastfallKombination)
            {
                LastfallKombination lfk = (LastfallKombination)lastfallOrLfk;
                // ContainsKey is checked before indexing because the dictionary indexer would
                // throw KeyNotFoundException for a combination without results.
                if (!DataManager.Instance.Output.LFKErgebnisse.ContainsKey(lfk))
                    return new byte[1];
    
                feResultToVisualize = DataManager.Instance.Output.LFKErgebnisse[lfk].FEResult;
            }
            else if (lastfallOrLfk is Lastfall)
            {
                Lastfall lf = (Lastfall)lastfallOrLfk;
                // Same guard as for combinations, this time against the per-load-case result
                // dictionary.
                if (!DataManager.Instance.Output.LastfallErgebnisse.ContainsKey(lf))
                    return new byte[1];

                feResultToVisualize = DataManager.Instance.Output.LastfallErgebnisse[lf].FEResult;
            }
            else
                return new byte[1];


            // Both branches end with the same FEResult-based drawing, so load cases and
            // combinations produce identical image types.
            return CreateImageForFeResult(feResultToVisualize, userDefinedImageRegion, visualizationType, displayUnit);
        }

        /// <summary>
        /// Builds the result bitmap in a fixed order. It filters and scales the triangles, fills or
        /// outlines them, collects grid points with values, draws the input system over the
        /// triangles, and then writes the grid labels last so they stay on top. Afterwards it crops
        /// and encodes to PNG.
        /// </summary>
        private byte[] CreateImageForFeResult(FEResult feResultToVisualize, Rect userDefinedImageRegion, ResultVisualizationType visualizationType, LFKResultDisplayUnit displayUnit)
        {
            CentralDataManager.DataManager manager = CentralDataManager.DataManager.Instance;

            double triangleMaxEdgeLength = manager.Input.TriangleMaxEdgeLength;
            // The only difference between the visualization types at this step is the boolean
            // passed to CalculateImageSize: false for Vectors, true for Heatmap and Both.
            ImageSize imageSize = new ImageSize();

            // Falls nur vektoren visualisiert werden sollen, wird das Bild auf die Größe des in der Vektordarstellung
            // dargestellten Bereichs zugeschnitten
            if (visualizationType == ResultVisualizationType.Vectors)
                imageSize.CalculateImageSize(userDefinedImageRegion, false);
            else
                imageSize.CalculateImageSize(userDefinedImageRegion, true);   // Heatmap/Both


            // Triangles are filtered against the extended rectangle, while the value grid below is
            // built from the user region itself, so grid points exist only inside the area the
            // user chose.
            Rect imageRegionRect = imageSize.ExtendedImageRect;
            Size imageSizeInPixels = imageSize.TargetImagePixelSize;
            // die erweiterte Größe des Bildes ist das eigentliche Bild mit der gewünschten Auflösung.
            Size extendedImageSizeInPixels = imageSize.ExtendedImagePixelSize;

            // triangulate Model
            List<ImageTriangle> triangles = GetImageTriangles(feResultToVisualize, displayUnit, imageRegionRect);

            // create image
            float scaleFactor = imageSize.ScaleFactor;
            // The offsets are in pixels and are subtracted after scaling. A model point at X = 2.5
            // with ScaleFactor 100 and XOffsetInPixels 50 lands at pixel 200.
            double xOffset = imageSize.XOffsetInPixels;
            double yOffset = imageSize.YOffsetInPixels;

            // Grid spacing in model units. If, for example, the region is 200 wide and
            // maxImageWidthCm is 100, the spacing is 2 * 1.5 = 3 units.
            double vectorGridPointDistance = userDefinedImageRegion.Width / ImageGeometryHelper.maxImageWidthCm * vectorGridDistance;
            // Must happen before the triangle loop, because getVectorGridPointForTriangle only
            // searches the list this call fills.
            fillVectorGridPoints(userDefinedImageRegion, vectorGridPointDistance);

            // The bitmap uses the extended pixel size, which is larger than the final output.
            // Cropping to ImageCroppingRegionInPixels happens only after all drawing is done.
            using (var bmp = new Bitmap((int)extendedImageSizeInPixels.Width, (int)extendedImageSizeInPixels.Height))
            {
                using (var gfx = Graphics.FromImage(bmp))
                {
                    gfx.Clear(Color.White);

                    // Maps each grid point, in model coordinates, to the ActualValue of the
                    // triangle that claimed it. Its keys are exactly the points that get a label
                    // later.
                    Dictionary<Point, double> usedVectorGridPointWithValue = new Dictionary<Point, double>();
                    foreach (ImageTriangle t in triangles)
                    {
                        List<System.Drawing.Point> pt = new List<System.Drawing.Point>();
                        // Each vertex is scaled and shifted into pixels, and the int cast
                        // truncates toward zero. A vertex at Y = 3.14 with scale 100 and offset 10
                        // becomes pixel row 304.
                        pt.Add(new System.Drawing.Point((int)(t.P0.X * scaleFactor - xOffset), (int)(t.P0.Y * scaleFactor - yOffset)));
                        pt.Add(new System.Drawing.Point((int)(t.P1.X * scaleFactor - xOffset), (int)(t.P1.Y * scaleFactor - yOffset)));
                        pt.Add(new System.Drawing.Point((int)(t.P2.X * scaleFactor - xOffset), (int)(t.P2.Y * scaleFactor - yOffset)));

                        if (visualizationType == ResultVisualizationType.Heatmap || visualizationType == ResultVisualizationType.Both)
                        {
                            // RelativeValue is the triangle's position between the result's
                            // minimum and maximum, as computed in GetImageTriangles. The helper
                            // returns the colour as three bytes, read here as red, green, blue.
                            byte[] rgb = ImageHelper.GetHeatmapRgb(t.RelativeValue);
                            // Heatmap mode fills opaquely. In Both mode alpha 150 makes the fill
                            // partly transparent, so the colours are lighter and the later labels
                            // and system lines are easier to read.
                            byte alpha = (byte)(visualizationType == ResultVisualizationType.Heatmap ? 255 : 150);

                            using (var brush = new SolidBrush(Color.FromArgb(alpha, rgb[0], rgb[1], rgb[2])))
                            {
                                gfx.FillPolygon(brush, pt.ToArray());
                                using Pen p = new Pen(brush);
                                // Outlining each polygon in its own fill colour paints the
                                // boundary pixels too, so neighbouring triangles meet without
                                // white seams.
                                gfx.DrawPolygon(p, pt.ToArray());
                            }
                        }
                        else
                            gfx.DrawPolygon(Pens.LightGray, pt.ToArray());

                        // create vectorgrid
                        if (visualizationType == ResultVisualizationType.Vectors || visualizationType == ResultVisualizationType.Both)
                        {
                            // Every grid point inside the triangle gets its value. Each grid point
                            // is labelled once, with the value of the first triangle in list order
                            // that contains it. This also keeps shared triangle edges from drawing
                            // the same point twice.
                            Point? point;
                            // The loop asks for the next unlabelled grid point inside this
                            // triangle until none is left. Each Add makes ContainsKey true for
                            // that point, so the search moves on and never returns the same point
                            // twice, which also keeps Add from throwing on a duplicate key.
                            while ((point = getVectorGridPointForTriangle(t.P0, t.P1, t.P2, userDefinedImageRegion, usedVectorGridPointWithValue)) != null)
                                usedVectorGridPointWithValue.Add(point.Value, t.ActualValue);
                        }
                    }
                    // The input system is drawn after the triangles so edges and nodes lie on top
                    // of the colours, and before the grid labels so those stay readable. Bearings
                    // are shown as dash patterns here.
                    PrintInputSystem(gfx, BearingVisualizationType.BearingLoadPattern, imageSize);

                    foreach (Point p in usedVectorGridPointWithValue.Keys)
                    {
                        // Every labelled grid point gets its rounded value plus the L-shaped
                        // marker, converted with the same scale and offsets as the triangles.
                        AddVectorgraphicForPoint(gfx, p, usedVectorGridPointWithValue[p], xOffset, yOffset, scaleFactor);
                    }
                }


                // calculate legend

                LegendBuilder lb = new LegendBuilder();
                lb.CreateLegend(3, 15);

                // cut image
                Rect imageCroppingRect = imageSize.ImageCroppingRegionInPixels;
                // Cropping happens after every drawing step, including system and labels, so
                // elements just outside the crop area are cut off cleanly instead of being
                // skipped.
                using (Bitmap croppedBmp = ImageGeometryHelper.cropAtRectangle(bmp, imageCroppingRect))
                using (MemoryStream stream = new MemoryStream())
                {
                    croppedBmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    // ToArray copies the written PNG bytes out of the stream before the using
                    // blocks dispose the stream and both bitmaps.
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Erzeugt ein Lastbild von dem angegebenen Lastfall oder der Lastfallkombination.
        /// </summary>
        /// <param name="selectedLastfallLfk"></param>
        /// <param name="userDefinedImageRegion"></param>
        /// <returns></returns>
        public byte[] CreateSupportImage(object selectedLastfallLfk, Rect userDefinedImageRegion, AxisType axis, SupportImageValueDisplayType supportImageType)
        {
            // Only Lastfall and LastfallKombination arguments are checked for existing results. An
            // argument of any other type is not rejected here and goes straight on to CDUtil.
            if (selectedLastfallLfk is Lastfall)
            {
                if (!DataManager.Instance.Output.LastfallErgebnisse.ContainsKey((Lastfall)selectedLastfallLfk))
                    return new byte[1];
            }
            else if (selectedLastfallLfk is LastfallKombination)
            {
                if (!DataManager.Instance.Output.LFKErgebnisse.ContainsKey((LastfallKombination)selectedLastfallLfk))
                    return new byte[1];
            }

            // Reactions come as a list of sample values per edge and a single value per node, both
            // for the requested axis. They are fetched before any drawing because every draw mode
            // below needs them.
            Dictionary<EdgeModel, List<double>> reaktionenPerEdge = CDUtil.GetAllEdgeReactions(selectedLastfallLfk, axis);
            Dictionary<NodeModel, double> reaktionenPerNode = CDUtil.GetAllNodeReactions(selectedLastfallLfk, axis);

            ImageSize imageSize = new ImageSize();
            // Support images always pass false to CalculateImageSize, the same as vector-only
            // result images.
            imageSize.CalculateImageSize(userDefinedImageRegion, false);

            using (var bmp = new Bitmap((int)imageSize.ExtendedImagePixelSize.Width, (int)imageSize.ExtendedImagePixelSize.Height))
            using (var gfx = Graphics.FromImage(bmp))
            {
                // Clearing to white first matters because a new Bitmap starts transparent, and the
                // PNG would keep that transparency.
                gfx.Clear(Color.White);
               
                // draw system
                PrintInputSystem(gfx,Util.BearingVisualizationType.None, imageSize);

                // draw Image
                double scaleFactor = imageSize.ScaleFactor;
                double xOffset = imageSize.XOffsetInPixels;
                double yOffset = imageSize.YOffsetInPixels;

                // Each display type picks one edge drawing. An unlisted value draws no edge
                // reactions, but the node values below are still written.
                if (supportImageType == SupportImageValueDisplayType.OnlyAverageValues)
                {
                    DrawAverageSupportImage(gfx, imageSize, reaktionenPerEdge);
                }
                else if (supportImageType == SupportImageValueDisplayType.FromTipToTip)
                {
                    DrawFullSupportImage(gfx, imageSize, reaktionenPerEdge, false);
                }
                else if (supportImageType == SupportImageValueDisplayType.MinMaxValues)
                {
                    DrawFullSupportImage(gfx, imageSize, reaktionenPerEdge, true);
                }

                // draw Values
                DrawNodeValues(gfx, imageSize, reaktionenPerNode);

                // Same crop-and-encode ending as the result image, applied after the node values
                // so their labels are included in the cropped area.
                Rect imageCroppingRect = imageSize.ImageCroppingRegionInPixels;
                using (Bitmap croppedBmp = ImageGeometryHelper.cropAtRectangle(bmp, imageCroppingRect))
                using (MemoryStream stream = new MemoryStream())
                {
                    croppedBmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Zeichnet Tabelenwerte für Knotenwerte.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="imageSize"></param>
        /// <param name="reaktionenPerNode"></param>
        private void DrawNodeValues(Graphics g, ImageSize imageSize, Dictionary<NodeModel, double> reaktionenPerNode)
        {
            // Writes each node's reaction, rounded to two decimals, as text centred horizontally
            // above the node. Negative values are red and all others black; for example, 3.14159
            // is shown as 3.14.
            foreach (NodeModel node in reaktionenPerNode.Keys)
            {
                double value = Math.Round(reaktionenPerNode[node], 2);

                // positionierung 
                string textStr = value + "";
                using Font textFont = new Font(FontFamily.GenericSansSerif, 30);

                // The text is measured so it can be centred on the node and lifted by 1.1 times
                // its height, which leaves a small gap above the node position.
                SizeF textSize = g.MeasureString(textStr, textFont);

                // Example: node X = 4, ScaleFactor 50, text width 60 and XOffsetInPixels 20 give a
                // left edge of 200 - 30 - 20 = 150 pixels.
                float textOriginX = (float)(node.X * imageSize.ScaleFactor - textSize.Width / 2 - imageSize.XOffsetInPixels);
                float textOriginY = (float)(node.Y * imageSize.ScaleFactor - textSize.Height * 1.1 - imageSize.YOffsetInPixels);

                // The value is already rounded, so rounding again does not change the printed
                // text.
                if (value < 0)
                    g.DrawString(Math.Round(value, 2) + "", textFont, Brushes.Red, textOriginX, textOriginY);
                else
                    g.DrawString(Math.Round(value, 2) + "", textFont, Brushes.Black, textOriginX, textOriginY);
            }
        }

        /// <summary>
        /// Draws each edge's reaction samples as a polyline pushed off the edge along its unit
        /// normal. It starts at the start node, passes through every sample, and returns to the end
        /// node. With showOnlyMinMax set, only the first sample, the edge's extremes and the last
        /// sample get labels; otherwise every sample is labelled.
        /// </summary>
        private void DrawFullSupportImage(Graphics g, ImageSize imageSize, Dictionary<EdgeModel, List<double>> reaktionenPerEdge, bool showOnlyMinMax)
        {
            // The minimum and maximum are taken over all edges, so every edge shares one scale and
            // their heights can be compared.
            Tuple<double, double> minMax = GetGlobalMinMax(reaktionenPerEdge);
            double maxValue = Math.Max(Math.Abs(minMax.Item1), Math.Abs(minMax.Item2));  // absolute value
            // Scales the largest absolute reaction to a quarter of ScaleFactor pixels. With
            // ScaleFactor 100 and a largest value of 20, the factor is 1.25 px per unit, so a
            // reaction of 20 sits 25 px from the edge. When the largest value is 0, the division
            // gives infinity, and the edge loop replaces the factor with ScaleFactor.
            double scaleLoadArrows = imageSize.ScaleFactor / maxValue / 4;

            Pen p = new Pen(Brushes.Black, 2);
            Font textFont = new Font(FontFamily.GenericSansSerif, 30);

            // These hold the current sample's pixel position. They are declared outside the edge
            // loop, but each edge assigns them before reading them.
            float lastXValue = 0;
            float lastYValue = 0;

            foreach (EdgeModel edge in reaktionenPerEdge.Keys)
            {
                List<double> reaktionen = reaktionenPerEdge[edge];
                double minValue = reaktionen.Min();
                double maxEdgeValue = reaktionen.Max();
                // Item1/Item2 give the unit direction along the edge, used to step between
                // samples. Item3/Item4 give the unit normal, used to push each sample off the
                // edge.
                Tuple<double, double, double, double> originAndRightAngledVector = GetOriginAndRightAngleVector(edge);
                double Ox = originAndRightAngledVector.Item1;
                double Oy = originAndRightAngledVector.Item2;
                double Rx = originAndRightAngledVector.Item3;
                double Ry = originAndRightAngledVector.Item4;
                // Pixel distance between neighbouring samples, which are spread evenly from start
                // node to end node. Example: edge length 4, five samples and ScaleFactor 100 give
                // 4 / 4 * 100 = 100 px.
                double step = edge.Length / (reaktionen.Count - 1) * imageSize.ScaleFactor;
                Point lastPoint = new Point();

                int indexInCurrentEdge = 0;
                if (maxValue == 0)
                    scaleLoadArrows = imageSize.ScaleFactor;

                double angle = Math.Atan(Ry / Rx) * 180 / Math.PI;



                // indexInCurrentEdge counts samples within this edge and picks the branch. Sample
                // 0 starts the polyline, and every later sample extends it.
                foreach (double reaktion in reaktionen)
                {
                    // startfall
                    if (indexInCurrentEdge == 0)
                    {
                        // lastpoint = startnode
                        lastPoint = new Point(edge.StartNode.X * imageSize.ScaleFactor - imageSize.XOffsetInPixels, edge.StartNode.Y * imageSize.ScaleFactor - imageSize.YOffsetInPixels);

                        // point = startnode + value
                        lastPoint.X = lastPoint.X + reaktion * Rx * scaleLoadArrows;
                        lastPoint.Y = lastPoint.Y + reaktion * Ry * scaleLoadArrows;

                        // startnode -> point einzeichnen
                        float OriginPointX = (float)(edge.StartNode.X * imageSize.ScaleFactor - imageSize.XOffsetInPixels);
                        float OriginPointY = (float)(edge.StartNode.Y * imageSize.ScaleFactor - imageSize.YOffsetInPixels);
                        // Draws the perpendicular connector from the start node on the edge line
                        // out to the first sample's offset point.
                        g.DrawLine(p, OriginPointX, OriginPointY, (float)lastPoint.X, (float)lastPoint.Y);

                        // draw Label
                        string textStr = Math.Round(reaktion, 2) + "";
                        SizeF textSize = g.MeasureString(textStr, textFont);
                        // The label is placed one more scale step along the normal beyond the
                        // sample and shifted back by half the text height on both axes, so it sits
                        // just outside the curve.
                        float textOriginX = (float)(lastPoint.X + Rx * scaleLoadArrows - textSize.Height / 2);
                        float textOriginY = (float)(lastPoint.Y + Ry * scaleLoadArrows - textSize.Height / 2);
                        g.DrawString(Math.Round(reaktion, 2) + "", textFont, reaktion < 0 ? Brushes.Red : Brushes.Black, textOriginX, textOriginY);

                        // After this increment every later sample goes through the step branch.
                        indexInCurrentEdge++;
                    }
                    else
                    {
                        // steps
                        lastXValue = (float)(edge.StartNode.X * imageSize.ScaleFactor - imageSize.XOffsetInPixels + indexInCurrentEdge * step * Ox + reaktion * Rx * scaleLoadArrows);
                        // Sample i lies at start + i * step along the edge direction + value *
                        // scale along the normal. Example: i = 2, step 100, direction (1,0),
                        // normal (0,-1), value 10, scale 1.25 give start + (200, -12.5).
                        lastYValue = (float)(edge.StartNode.Y * imageSize.ScaleFactor - imageSize.YOffsetInPixels + indexInCurrentEdge * step * Oy + reaktion * Ry * scaleLoadArrows);
                        // Connects the previous sample to this one, so consecutive samples form a
                        // continuous line.
                        g.DrawLine(p, (float)lastPoint.X, (float)lastPoint.Y, lastXValue, lastYValue);

                        // only draw Values for Mins and Maxes
                        if (!showOnlyMinMax || reaktion == maxEdgeValue || reaktion == minValue || indexInCurrentEdge == reaktionen.Count - 1)
                        {
                            // In min/max mode this branch labels only samples exactly equal to
                            // this edge's minimum or maximum, plus the last sample. Exact
                            // comparison works because both extremes come from the same list, and
                            // a repeated extreme is labelled each time it occurs.
                            string textStr = Math.Round(reaktion, 2) + "";
                            SizeF textSize = g.MeasureString(textStr, textFont);

                            float textOriginX = (float)(lastXValue + Rx * scaleLoadArrows - textSize.Height / 2);
                            float textOriginY = (float)(lastYValue + Ry * scaleLoadArrows - textSize.Height / 2);
                            g.DrawString(Math.Round(reaktion, 2) + "", textFont, reaktion < 0 ? Brushes.Red : Brushes.Black, textOriginX, textOriginY);
                        }


                        // The current point becomes the start of the next segment, or of the
                        // closing segment back to the end node.
                        lastPoint.X = lastXValue;
                        lastPoint.Y = lastYValue;

                        indexInCurrentEdge++;
                    }
                }
                // endnode
                lastXValue = (float)(edge.EndNode.X * imageSize.ScaleFactor - imageSize.XOffsetInPixels);
                // The end node's pixel position on the edge line. The segment from the last sample
                // to it closes the curve onto the edge.
                lastYValue = (float)(edge.EndNode.Y * imageSize.ScaleFactor - imageSize.YOffsetInPixels);

                g.DrawLine(p, (float)lastPoint.X, (float)lastPoint.Y, lastXValue, lastYValue);
            }
        }

        /// <summary>
        /// Draws one band per edge at the edge's average reaction. It uses a perpendicular line at
        /// each end node and a parallel line between them, labelled at its middle. Negative
        /// averages are drawn in red, the others in black.
        /// </summary>
        private void DrawAverageSupportImage(Graphics g, ImageSize imageSize, Dictionary<EdgeModel, List<double>> reaktionenPerEdge)
        {
            Dictionary<EdgeModel, double> averageValuesPerEdge = new Dictionary<EdgeModel, double>();
            foreach (EdgeModel edge in reaktionenPerEdge.Keys)
            {
                // Enumerable.Average throws InvalidOperationException for an edge with an empty
                // reaction list. Likewise, Max and Min below throw when there are no edges at all.
                averageValuesPerEdge.Add(edge, reaktionenPerEdge[edge].Average());
            }

            // draw image
            double maxValue = Math.Max(Math.Abs(averageValuesPerEdge.Values.Max()), Math.Abs(averageValuesPerEdge.Values.Min()));  // absolute value
            // Unlike the full image, the largest absolute average here maps to a whole
            // ScaleFactor. With ScaleFactor 100 and a largest average of 8, an average of 4 sits
            // 50 px from the edge.
            double scaleLoadArrows = imageSize.ScaleFactor / maxValue;
            if (maxValue == 0)
                scaleLoadArrows = imageSize.ScaleFactor;

            foreach (EdgeModel edge in averageValuesPerEdge.Keys)
            {
                double averageValue = averageValuesPerEdge[edge];
                // Only the normal components are used, since both band ends are taken directly
                // from the start and end nodes.
                Tuple<double, double, double, double> originAndRightAngledVector= GetOriginAndRightAngleVector(edge);
                double Rx = originAndRightAngledVector.Item3;
                double Ry = originAndRightAngledVector.Item4;

                Pen p;
                // The pen colour shows the sign of the average, matching the red/black rule used
                // for the text.
                if (averageValue < 0)
                    p = new Pen(Brushes.Red);
                else
                    p = new Pen(Brushes.Black);

                p.Width = 5;

                float n1x = (float)(edge.StartNode.X * imageSize.ScaleFactor - imageSize.XOffsetInPixels);
                float n1y = (float)(edge.StartNode.Y * imageSize.ScaleFactor - imageSize.YOffsetInPixels);
                // The first band corner is the start node pushed along the normal by the scaled
                // average. The corner at the end node below uses the same offset, so the band runs
                // parallel to the edge.
                float n1v1x = (float)(n1x + averageValue * Rx * scaleLoadArrows);
                float n1v1y = (float)(n1y + averageValue * Ry * scaleLoadArrows);

                float n2x = (float)(edge.EndNode.X * imageSize.ScaleFactor - imageSize.XOffsetInPixels);
                float n2y = (float)(edge.EndNode.Y * imageSize.ScaleFactor - imageSize.YOffsetInPixels);
                float n2v2x = (float)(n2x + averageValue * Rx * scaleLoadArrows);
                float n2v2y = (float)(n2y + averageValue * Ry * scaleLoadArrows);

                // The two end lines join the edge to the band, and the third line is the band
                // itself. Together they form three sides of a rectangle along the edge.
                g.DrawLine(p, n1x, n1y, n1v1x, n1v1y);
                g.DrawLine(p, n2x, n2y, n2v2x, n2v2y);
                g.DrawLine(p, n1v1x, n1v1y, n2v2x, n2v2y);
                // The pen is created fresh for each edge with that edge's sign colour, so it is
                // disposed straight after its three lines.
                p.Dispose();

                // draw Value
                using Font textFont = new Font(FontFamily.GenericSansSerif, 30);
                // The text's top-left corner is placed at the midpoint of the band line.
                if (averageValue < 0)
                    g.DrawString(Math.Round(averageValue, 2) + "", textFont, Brushes.Red, (n1v1x + n2v2x) / 2, (n1v1y + n2v2y) / 2);
                else
                    g.DrawString(Math.Round(averageValue, 2) + "", textFont, Brushes.Black, (n1v1x + n2v2x) / 2, (n1v1y + n2v2y) / 2);
            }
        }

        /// <summary>
        /// Returns the minimum and maximum over every sample of every edge, as (min, max). With no
        /// edges at all the seeds survive, giving (double.MaxValue, double.MinValue). An edge with
        /// an empty list makes Max throw.
        /// </summary>
        private Tuple<double, double> GetGlobalMinMax(Dictionary<EdgeModel, List<double>> reaktionenPerEdge)
        {
            // global min to max
            double maxValue = double.MinValue;
            double minValue = double.MaxValue;
            foreach (List<double> edgeValues in reaktionenPerEdge.Values)
            {
                maxValue = Math.Max(maxValue, edgeValues.Max());
                minValue = Math.Min(minValue, edgeValues.Min());
            }
            return new Tuple<double, double>(minValue, maxValue);
        }

        /// <summary>
        /// Returns the unit direction (Ox, Oy) from start to end node and a unit normal (Rx, Ry) =
        /// (Oy, -Ox). Example: edge (0,0) to (3,4) gives length 5, direction (0.6, 0.8) and normal
        /// (0.8, -0.6). For an edge along +x the normal is (0,-1), which points up in the bitmap's
        /// y-down pixels.
        /// </summary>
        private Tuple<double, double, double, double> GetOriginAndRightAngleVector(EdgeModel edge)
        {
            double dx = edge.EndNode.X - edge.StartNode.X;
            double dy = edge.EndNode.Y - edge.StartNode.Y;
            double abs = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
            double Ox = dx / abs;
            double Oy = dy / abs;
            double Rx_uncalced = Oy;
            double Ry_uncalced = -Ox;
            // Rotating a unit vector keeps its length at 1, so this second normalisation leaves
            // the values unchanged apart from rounding.
            abs = Math.Sqrt(Math.Pow(Rx_uncalced, 2) + Math.Pow(Ry_uncalced, 2));
            double Rx = Rx_uncalced / abs;
            double Ry = Ry_uncalced / abs;

            return new Tuple<double, double, double, double>(Ox, Oy, Rx, Ry);
        }

        /// <summary>
        /// Writes the value rounded to two decimals with its top-left corner at the grid point. It
        /// then draws an L-shaped marker: a 40 px line rising to the point and a 40 px line running
        /// right from it, so the corner sits exactly at the grid point.
        /// </summary>
        private void AddVectorgraphicForPoint(Graphics g, Point gridPointOrigin, double value, double xOffset, double yOffset, double scaleFactor)
        {
            using Font textFont = new Font(FontFamily.GenericSansSerif, 30);
            g.DrawString(Math.Round(value, 2) + "", textFont, Brushes.Black, (float)(gridPointOrigin.X * scaleFactor - xOffset), (float)(gridPointOrigin.Y * scaleFactor - yOffset));
            using Pen p = new Pen(Brushes.Black);
            p.Width = 2;
            // draw
            System.Drawing.Point[] vectorPoints = new System.Drawing.Point[] { new System.Drawing.Point((int)(gridPointOrigin.X * scaleFactor - xOffset), (int)(gridPointOrigin.Y * scaleFactor - yOffset + 40)), new System.Drawing.Point((int)(gridPointOrigin.X * scaleFactor - xOffset), (int)(gridPointOrigin.Y * scaleFactor - yOffset)), new System.Drawing.Point((int)(gridPointOrigin.X * scaleFactor - xOffset + 40), (int)(gridPointOrigin.Y * scaleFactor - yOffset)) };
            // DrawLines joins the three points in order, from bottom to corner to right, so two
            // connected strokes share the corner.
            g.DrawLines(p, vectorPoints);
        }

        /// <summary>
        /// Erzeugt ein Bild des aktuellen Systems. 
        /// </summary>
        /// <param name="userDefinedImageRegion"></param>
        /// <param name="bearingVisualization"></param>
        /// <param name="selectedLastfallLfk"></param>
        /// <returns></returns>
        public byte[] CreateInputImage(Rect userDefinedImageRegion, BearingVisualizationType bearingVisualization, object selectedLastfallLfk = null)
        {
            // Input images, like support images, always pass false to CalculateImageSize.
            ImageSize imageSize = new ImageSize();
            imageSize.CalculateImageSize(userDefinedImageRegion, false);

            // für die Lasten anzeige
            bool onlyLoads = false;
            List<NodeModel> nodesWithLoads = new List<NodeModel>();
            List<EdgeModel> edgesWithLoads = new List<EdgeModel>();
            // With a load case or combination, only its loaded nodes and edges get load symbols. A
            // non-null argument of any other type switches back to the plain system image.
            if (selectedLastfallLfk != null)
            {
                onlyLoads = true;
                List<Lastfall> lastfaelleToPrint = new List<Lastfall>();
                if (selectedLastfallLfk is Lastfall)
                {
                    lastfaelleToPrint.Add((Lastfall)selectedLastfallLfk);
                }
                else if (selectedLastfallLfk is LastfallKombination)
                {
                    // Each combination entry contributes its load case. The factor is not read,
                    // because only which nodes and edges carry load is needed.
                    foreach (LastfallMitFaktor lfmf in ((LastfallKombination)selectedLastfallLfk).LastfälleMitFaktor)
                        lastfaelleToPrint.Add(lfmf.CurrentLastfall);
                }
                else
                {
                    onlyLoads = false;
                }

                // Collect nodes and edges with loads
                foreach (Lastfall lf in lastfaelleToPrint)
                {
                    // The Contains checks keep each loaded node and edge in the list once, even
                    // when several load cases load the same element.
                    foreach (Punktlast l in lf.PointLoads)
                    {
                        if (!nodesWithLoads.Contains(l.Node))
                            nodesWithLoads.Add(l.Node);
                    }

                    foreach (Linienlast ll in lf.EdgeLoads)
                    {
                        if (!edgesWithLoads.Contains(ll.Edge))
                            edgesWithLoads.Add(ll.Edge);
                    }
                }
            }

            // Same bitmap, white clear and crop sequence as the other images. Only the drawing
            // call between them depends on whether a load selection was given.
            using (var bmp = new Bitmap((int)imageSize.ExtendedImagePixelSize.Width, (int)imageSize.ExtendedImagePixelSize.Height))
            using (var gfx = Graphics.FromImage(bmp))
            {
                gfx.Clear(Color.White);

                // draw Image
                if (onlyLoads)
                    PrintLoadImage(gfx, bearingVisualization, nodesWithLoads, edgesWithLoads, imageSize);
                else
                    PrintInputSystem(gfx, bearingVisualization, imageSize);

                Rect imageCroppingRect = imageSize.ImageCroppingRegionInPixels;
                // The crop applies to both drawing variants, so system and load images share the
                // same visible frame.
                using (Bitmap croppedBmp = ImageGeometryHelper.cropAtRectangle(bmp, imageCroppingRect))
                using (MemoryStream stream = new MemoryStream())
                {
                    croppedBmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Draws two 100 px, 5 px-wide lines from gridPoint, one to the right and one downward. The
        /// point is used as pixel coordinates directly, with no scaling or offset.
        /// </summary>
        private void drawVectorLine(Graphics g,Point gridPoint)
        {
            Pen p = new Pen(Brushes.Black);
            p.Width = 5;
            g.DrawLine(p, (float)gridPoint.X, (float)gridPoint.Y, (float)(gridPoint.X + 100), (float)gridPoint.Y);
            g.DrawLine(p, (float)gridPoint.X, (float)gridPoint.Y, (float)gridPoint.X, (float)(gridPoint.Y + 100));
        }

        /// <summary>
        /// Hilfsmethode zum Zeichnen eines Lagersymbols an einer Kante
        /// </summary>
        /// <param name="g"></param>
        /// <param name="edge"></param>
        /// <param name="imageSize"></param>
        private void addEdgeBearingSymbol(Graphics g, EdgeModel edge, ImageSize imageSize)
        {
            // The edge midpoint is converted to pixels and then shifted right by two node
            // diameters and down 10 px, which moves the symbol away from the midpoint where the
            // edge id text is written.
            double x = (edge.StartNode.X + edge.EndNode.X) / 2 * imageSize.ScaleFactor - imageSize.XOffsetInPixels + 2 * ImageGeometryHelper.NodeEllipseSizeInPixels;
            double y = (edge.StartNode.Y + edge.EndNode.Y) / 2 * imageSize.ScaleFactor - imageSize.YOffsetInPixels + 10;

            // The three CurrentLager flags are passed in the order the symbol draws its circles,
            // from left to right.
            addBearingSymbolAtPosition(g, x, y, edge.CurrentLager.Dw, edge.CurrentLager.Ru, edge.CurrentLager.Rv, imageSize);
        }

        /// <summary>
        /// Hilfsmethode zum Zeichnen eines Lagersymbols für Knotenlager
        /// </summary>
        /// <param name="g"></param>
        /// <param name="node"></param>
        /// <param name="imageSize"></param>
        private void addNodeBearingSymbol(Graphics g, NodeModel node, ImageSize imageSize)
        {
            double x = node.X * imageSize.ScaleFactor - imageSize.XOffsetInPixels;
            // Moving down by half the node diameter puts the triangle's apex on the lower rim of
            // the node circle, which is centred on the node.
            double y = node.Y * imageSize.ScaleFactor - imageSize.YOffsetInPixels + ImageGeometryHelper.NodeEllipseSizeInPixels / 2;

            addBearingSymbolAtPosition(g, x, y, node.CurrentLager.Dw, node.CurrentLager.Ru, node.CurrentLager.Rv, imageSize);
        }

        /// <summary>
        /// Draws a triangle with its apex at (x, y) and a base one lagerSize lower and one
        /// lagerSize wide. Below it sit three circles in a row for the flags dw, ru and rv, each
        /// filled black when its flag is true and white otherwise.
        /// </summary>
        private void addBearingSymbolAtPosition(Graphics g, double x, double y, bool dw, bool ru, bool rv, ImageSize imageSize)
        {
            using Pen p = new Pen(Brushes.Black);
            float lagerSize = ImageGeometryHelper.NodeEllipseSizeInPixels;
            p.Width = 5;

            var highlightPointX = (float)x;
            var highlightPointY = (float)y;

            var point = new PointF(highlightPointX, highlightPointY);
            var point2 = new PointF(highlightPointX - lagerSize / 2, highlightPointY + lagerSize);
            var point3 = new PointF(highlightPointX + lagerSize / 2, highlightPointY + lagerSize);

            PointF[] curvePoints = new PointF[] { point, point2, point3 };
            g.DrawPolygon(p, curvePoints);
            // The white fill comes after the outline, so anything drawn earlier behind the
            // triangle is hidden inside it.
            g.FillPolygon(Brushes.White, curvePoints);



            // The circle diameter is a third of the symbol size, truncated to int. A lagerSize of
            // 30 gives 10.
            int freiheitsgradeCircleDiameter = (int)(lagerSize / 3);
            // Example with lagerSize 30 and x = 100: the first circle starts at 100 - 15 - 10 =
            // 75, the second at 85 + 10 = 95, and the third at 95 + 20 = 115. Each is 10 px wide,
            // which leaves 10 px gaps. All three sit 10 px below the base.
            Rectangle circleRect = new Rectangle((int)(highlightPointX - lagerSize / 2 - 10), (int)(highlightPointY + lagerSize + 10), freiheitsgradeCircleDiameter, freiheitsgradeCircleDiameter);
            g.DrawEllipse(p, circleRect);
            if (dw)
                g.FillEllipse(Brushes.Black, circleRect);
            else
                g.FillEllipse(Brushes.White, circleRect);


            // The second circle starts one diameter right of the base's left corner.
            circleRect = new Rectangle((int)(highlightPointX - lagerSize / 2) + freiheitsgradeCircleDiameter, (int)(highlightPointY + lagerSize + 10), freiheitsgradeCircleDiameter, freiheitsgradeCircleDiameter);
            g.DrawEllipse(p, circleRect);
            if (ru)
                g.FillEllipse(Brushes.Black, circleRect);
            else
                g.FillEllipse(Brushes.White, circleRect);


            // The third circle starts 10 px plus two diameters right of the base's left corner,
            // the mirror of the first circle's 10 px shift to the left.
            circleRect = new Rectangle((int)(highlightPointX - lagerSize / 2 + 10) + 2 * freiheitsgradeCircleDiameter, (int)(highlightPointY + lagerSize + 10), freiheitsgradeCircleDiameter, freiheitsgradeCircleDiameter);
            g.DrawEllipse(p, circleRect);
            if (rv)
                g.FillEllipse(Brushes.Black, circleRect);
            else
                g.FillEllipse(Brushes.White, circleRect);

        }

        /// <summary>
        /// Gibt den ersten Vektor-Punkt zurück, der innerhalb des Triangles liegt.
        /// <para>gibt null zurück wenn keiner gefunden wurde</para>
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="userDefinedImageRegion"></param>
        /// <returns></returns>
        private Point? getVectorGridPointForTriangle(Point p0, Point p1, Point p2, Rect userDefinedImageRegion, Dictionary<Point, double> usedVectorGridPointWithValue)
        {
            // Neither local value is used. The search only tests the prebuilt vectorGridPoints that
            // are not labelled yet, in row order.
            double scaleFactor = userDefinedImageRegion.Width / ImageGeometryHelper.maxImageWidthCm;
            double vectorGridDistanceInPixels = vectorGridDistance;


            // The scan goes through the whole grid in row order, top row first and left to right,
            // and returns the first point inside the triangle that has no value yet. Since the
            // caller repeats the call until null, each triangle costs one full scan per label plus
            // one.
            foreach (Point gridPoint in vectorGridPoints)
            {
                if (HelperMethods.IsPointInTriangle(gridPoint, p0, p1, p2) && !usedVectorGridPointWithValue.ContainsKey(gridPoint))
                    return gridPoint;
            }

            // Null is the caller's signal that this triangle has no unlabelled grid points left.
            return null;

        }

        /// <summary>
        /// erzeugt das Vektorgrid für das uebergebene Rect
        /// </summary>
        /// <param name="imageRegion"></param>
        /// <param name="gridDistance"></param>
        private void fillVectorGridPoints(Rect imageRegion, double gridDistance)
        {
            // nullpunkt bei halben griddistance
            vectorGridPoints.Clear();
            // The first point sits half a spacing in from the left and top. With Left 0, Width 10
            // and spacing 4 the columns are at 2 and 6, since 10 is not below Right. The loops end
            // only for a positive gridDistance.
            double gridPointX = imageRegion.Left + gridDistance / 2;
            double gridPointY = imageRegion.Top + gridDistance / 2;

            while (gridPointY < imageRegion.Bottom)
            {
                while (gridPointX < imageRegion.Right)
                {
                    vectorGridPoints.Add(new Point(gridPointX, gridPointY));
                    gridPointX += gridDistance;
                }
                // X is reset at the end of each row, so every row uses the same column positions.
                gridPointX = imageRegion.Left + gridDistance / 2;
                gridPointY += gridDistance;
            }

        }

        #endregion

        /// <summary>
        /// Erstellt die auszugebenden Triangles aus dem gegebenen FEResult
        /// </summary>
        /// <param name="feResultToVisualize">Das Ergebnis aus dem die Triangles erstellt werden soll</param>
        /// <param name="displayUnit">Einheit in Abhängigkeit der FEElementResults</param>
        /// <param name="onlyTrianglesWithinThisRegion">Triangles außerhalb dieser Region werden nicht berücksichtigt</param>
        /// <returns></returns>
        private List<ImageTriangle> GetImageTriangles(FEResult feResultToVisualize, LFKResultDisplayUnit displayUnit, Rect? onlyTrianglesWithinThisRegion = null)
        {
            // Builds one ImageTriangle per element result. Each triangle keeps its raw value and
            // its position between the result's global minimum and maximum. Elements outside the
            // view filter range, or outside the optional region, are left out.
            CentralDataManager.DataManager manager = CentralDataManager.DataManager.Instance;
            List<ImageTriangle> triangles = new List<ImageTriangle>();

            var allTriangles = manager.Output.TriangleResult.CurrentTriangles;


            // The colour range uses the whole result's extremes, not the filtered ones, so
            // switching the filter on does not change a triangle's colour.
            double maxValue = feResultToVisualize.MaxFEElementResult.GetValue(displayUnit);
            double minValue = feResultToVisualize.MinFEElementResult.GetValue(displayUnit);
            double diff = maxValue - minValue;

            // The filter settings are read once, before the loop, so all elements of one image use
            // the same bounds.
            bool isFilterEnabled = ViewManager.Instance.IsFilterEnabled;
            double minimum = ViewManager.Instance.MinimumFilterValue;
            double maximum = ViewManager.Instance.MaximumFilterValue;


            foreach (FEElementResult fer in feResultToVisualize.FEElementResults.Values)
            {
                double actualValue = fer.GetValue(displayUnit);

                // skip if filtering is enabled and the fe element result value does not lie within the filter range
                if (isFilterEnabled && (actualValue < minimum || actualValue > maximum))
                    continue;

                ImageTriangle it = new ImageTriangle();
                // Element IDs count from 1, while CurrentTriangles is indexed from 0, so ID 1 maps
                // to index 0.
                TriangleElement element = manager.Output.TriangleResult.CurrentTriangles[fer.ElementID -1];
                it.P0 = element.P0;
                it.P1 = element.P1;
                it.P2 = element.P2;
                it.ActualValue = actualValue;
                // Example: minimum -5, maximum 15 and value 5 give (5 + 5) / 20 = 0.5, the middle
                // of the heatmap scale.
                it.RelativeValue = (actualValue - minValue) / diff;

                // falls nicht ignoriert, prüfe ob in region
                if (!onlyTrianglesWithinThisRegion.HasValue || ImageGeometryHelper.IsTriangleInRect(it, onlyTrianglesWithinThisRegion.Value))
                    triangles.Add(it);
            }

            // The list keeps the order of FEElementResults.Values. That order decides which
            // triangle claims a shared grid point in the result image.
            return triangles;
        }

        /// <summary>
        /// Draws all user edges with their ids and then all user nodes with their ids, so node
        /// circles lie over edge ends. In BearingLoadPattern mode the dash pattern marks bearings,
        /// and in Supports mode bearing symbols are drawn instead.
        /// </summary>
        private void PrintInputSystem(Graphics g, BearingVisualizationType bearingVisualization, ImageSize imageSize)
        {
            CentralDataManager.DataInput input = CentralDataManager.DataManager.Instance.Input;

            int nodeEllipseDiameter = ImageGeometryHelper.NodeEllipseSizeInPixels;
            // Both pens are reused for every element. Their DashPattern is reassigned per element
            // only in BearingLoadPattern mode.
            Pen nodePen = new Pen(nodeBrush);
            nodePen.Width = ImageGeometryHelper.NodePenWidth;
            Pen edgePen = new Pen(edgeBrush);
            edgePen.Width = ImageGeometryHelper.EdgePenWidth;

            // canvas transform stuff
            float scaleFactor = imageSize.ScaleFactor;
            double xOffset = imageSize.XOffsetInPixels;
            double yOffset = imageSize.YOffsetInPixels;

            // Edge ids are bold and underlined, node ids only bold, so the two kinds of numbers
            // can be told apart.
            Font nodeIdFont = new Font(FontFamily.GenericSansSerif, 30, FontStyle.Bold);
            Font edgeIdFont = new Font(FontFamily.GenericSansSerif, 30, FontStyle.Bold | FontStyle.Underline);

            foreach (EdgeModel k in input.UserEdges)
            {
                // Both endpoints use the same scale-and-offset mapping as the triangles and
                // reaction plots, so everything lines up.
                PointF p1 = new PointF((float)(k.StartNode.X * scaleFactor - xOffset), (float)(k.StartNode.Y * scaleFactor - yOffset));
                PointF p2 = new PointF((float)(k.EndNode.X * scaleFactor - xOffset), (float)(k.EndNode.Y * scaleFactor - yOffset));

                // Linienart ändern, falls lager definiert
                if (bearingVisualization == BearingVisualizationType.BearingLoadPattern)
                {
                    // Bearing edges get long dashes, edges with a beam or spring get short even
                    // dashes, and the single-entry pattern is used for all other edges.
                    if (k.HasBearing)
                        edgePen.DashPattern = new float[] { 4.0F, 2.0F };
                    else if (k.HasBeamOrSpring)
                        edgePen.DashPattern = new float[] { 1.0F, 1.0F };
                    else
                        edgePen.DashPattern = new float[] { 1.0F };

                }
                else if (bearingVisualization == BearingVisualizationType.Supports)
                {
                    if (k.HasBearing)
                        addEdgeBearingSymbol(g, k, imageSize);
                }

                g.DrawLine(edgePen, p1, p2);

                // zeichne kantenid
                PointF textpoint = new PointF((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
                // The edge id is written with its top-left corner at the edge midpoint.
                g.DrawString("" + k.ID, edgeIdFont, Brushes.Black, textpoint.X, textpoint.Y);
            }

            foreach (NodeModel n in input.UserNodes)
            {
                // Linienart ändern, falls lager definiert
                if (bearingVisualization == BearingVisualizationType.BearingLoadPattern)
                {
                    if (n.HasBearing)
                        nodePen.DashPattern = new float[] { 1.5F, 1.0F };
                    else    // koordinaten
                        nodePen.DashPattern = new float[] { 1.0F };


                }
                else if (bearingVisualization == BearingVisualizationType.Supports)
                {
                    if (n.HasBearing)
                        addNodeBearingSymbol(g, n, imageSize);
                }

                // The circle is centred on the node. Half the diameter is integer-divided, so a
                // diameter of 25 shifts the circle by 12 px.
                g.DrawEllipse(nodePen, (float)(n.X * scaleFactor - nodeEllipseDiameter / 2 - xOffset), (float)( n.Y * scaleFactor - nodeEllipseDiameter / 2 - yOffset), nodeEllipseDiameter, nodeEllipseDiameter);
       
                // zeichne knotenid
                g.DrawString("" + n.ID, nodeIdFont, Brushes.Black, (float)(n.X * scaleFactor + nodeEllipseDiameter / 2.0 - xOffset), (float)(n.Y * scaleFactor - yOffset));
            }
        }

        /// <summary>
        /// Zeichnet knoten und kanten in die übergebene Location in den Bitmapgfx. 
        /// Knoten und Kanten mit Lasten erhalten zusätzlich ein Lastsymbol.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="bearingVisualization"></param>
        /// <param name="nodesWithLoads"></param>
        /// <param name="edgesWithLoads"></param>
        /// <param name="imageSize"></param>
        private void PrintLoadImage(Graphics g, BearingVisualizationType bearingVisualization, List<NodeModel> nodesWithLoads, List<EdgeModel> edgesWithLoads, ImageSize imageSize)
        {
            // Draws the same system as PrintInputSystem. It adds a bar with two arrows at the
            // midpoint of each loaded edge and a single arrow on each loaded node.
            CentralDataManager.DataInput input = CentralDataManager.DataManager.Instance.Input;

            int nodeEllipseDiameter = ImageGeometryHelper.NodeEllipseSizeInPixels;
            Pen nodePen = new Pen(nodeBrush);
            nodePen.Width = ImageGeometryHelper.NodePenWidth;
            Pen edgePen = new Pen(edgeBrush);
            edgePen.Width = ImageGeometryHelper.EdgePenWidth;

            // Pen für die Lastanzeigen
            Pen loadPen = new Pen(Brushes.Black);
            loadPen.Width = ImageGeometryHelper.LoadIconPenWidth;


            // canvas transform stuff
            float scaleFactor = imageSize.ScaleFactor;
            double xOffset = imageSize.XOffsetInPixels;
            double yOffset = imageSize.YOffsetInPixels;

            Font nodeIdFont = new Font(FontFamily.GenericSansSerif, 30, FontStyle.Bold);
            Font edgeIdFont = new Font(FontFamily.GenericSansSerif, 30, FontStyle.Bold | FontStyle.Underline);


            foreach (EdgeModel k in input.UserEdges)
            {
                // This variable refers to the same Pen object as edgePen. Resetting DashPattern at
                // the top of each pass stops one edge's pattern from carrying over to the next
                // edge in Supports mode or without bearings.
                Pen ueberschriebenes_edgePen = edgePen;
                ueberschriebenes_edgePen.DashPattern = new float[] { 1.0F };

                PointF p1 = new PointF((float)(k.StartNode.X * scaleFactor - xOffset), (float)(k.StartNode.Y * scaleFactor - yOffset));
                PointF p2 = new PointF((float)(k.EndNode.X * scaleFactor - xOffset), (float)(k.EndNode.Y * scaleFactor - yOffset));

                // Linienart ändern, falls lager definiert
                if (bearingVisualization == BearingVisualizationType.BearingLoadPattern)
                {
                    if (k.HasBearing)
                        ueberschriebenes_edgePen.DashPattern = new float[] { 4.0F, 2.0F };
                    else if (k.HasBeamOrSpring)
                        ueberschriebenes_edgePen.DashPattern = new float[] { 1.0F, 1.0F };
                    else
                        ueberschriebenes_edgePen.DashPattern = new float[] { 1.0F };

                }
                else if (bearingVisualization == BearingVisualizationType.Supports)
                {
                    if (k.HasBearing)
                        addEdgeBearingSymbol(g, k, imageSize);
                }

                g.DrawLine(ueberschriebenes_edgePen, p1, p2);


                // zeichne kantenid
                PointF textpoint = new PointF((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
                // The load bar below starts at this same text point, so loaded edges show their id
                // and load symbol together.
                g.DrawString("" + k.ID, edgeIdFont, Brushes.Black, textpoint.X, textpoint.Y);


                // jetzt noch last symbol
                // nur wenn diese kante in liste ist
                if (edgesWithLoads.Contains(k))
                {
                    // The bar is 80 px long and horizontal, running right from the midpoint.
                    // Arrows hang below it at 20 and 60 px, so the symbol looks the same at any
                    // edge angle.
                    PointF loadBarStart = new PointF(textpoint.X, textpoint.Y);
                    PointF loadBarEnd = new PointF(textpoint.X + 80, textpoint.Y);
                    g.DrawLine(loadPen, loadBarStart, loadBarEnd);

                    DrawLoadArrow(g, new PointF(loadBarStart.X + 20, loadBarStart.Y), loadPen);
                    DrawLoadArrow(g, new PointF(loadBarStart.X + 60, loadBarStart.Y), loadPen);
                }
            }

            foreach (NodeModel n in input.UserNodes)
            {
                // Same reset as for edges: the node pen is shared, so each node starts from the
                // default pattern.
                Pen ueberschriebenes_nodePen = nodePen;
                ueberschriebenes_nodePen.DashPattern = new float[] { 1.0F };

                // Linienart ändern, falls lager definiert
                if (bearingVisualization == BearingVisualizationType.BearingLoadPattern)
                {
                    if (n.HasBearing)
                        ueberschriebenes_nodePen.DashPattern = new float[] { 1.5F, 1.0F };
                    else    // koordinaten
                        ueberschriebenes_nodePen.DashPattern = new float[] { 1.0F };


                }
                else if (bearingVisualization == BearingVisualizationType.Supports)
                {
                    if (n.HasBearing)
                        addNodeBearingSymbol(g, n, imageSize);
                }


                g.DrawEllipse(ueberschriebenes_nodePen, (float)(n.X * scaleFactor - nodeEllipseDiameter / 2 - xOffset), (float)(n.Y * scaleFactor - nodeEllipseDiameter / 2 - yOffset), nodeEllipseDiameter, nodeEllipseDiameter);
          
                // zeichne knotenid
                g.DrawString("" + n.ID, nodeIdFont, Brushes.Black, (float)(n.X * scaleFactor + nodeEllipseDiameter / 2.0 - xOffset), (float)(n.Y * scaleFactor - yOffset));


                // jetzt noch last symbol
                // nur wenn dieser knoten in liste ist
                if (nodesWithLoads.Contains(n))
                {
                    // The arrow tip is placed at the node centre, so the arrow points down onto
                    // the node.
                    PointF ArrowTipPoint = new PointF((float)(n.X * scaleFactor - xOffset), (float)(n.Y * scaleFactor - yOffset));
                    DrawLoadArrow(g, ArrowTipPoint, loadPen);
                }
            }
        }

        /// <summary>
        /// Draws a downward arrow whose tip is at the given pixel point. The shaft runs 40 px up,
        /// and two barbs run from the tip up 20 px and 10 px out to each side. Everything is in
        /// pixels, with no model scaling.
        /// </summary>
        private void DrawLoadArrow(Graphics g, PointF ArrowTipPoint, Pen pen)
        {
            float shaftLength = 40;     // Länge des Schafts
            float tipWidth = 10;        // Breite der Spitze der Pfeile
            float tipLength = 20;       // Länge der Spitzen

            // Upward means a smaller Y in the bitmap, so subtracting shaftLength draws the shaft
            // above the tip.
            g.DrawLine(pen, ArrowTipPoint.X, ArrowTipPoint.Y, ArrowTipPoint.X, ArrowTipPoint.Y - shaftLength);
            g.DrawLine(pen, ArrowTipPoint.X, ArrowTipPoint.Y, ArrowTipPoint.X + tipWidth, ArrowTipPoint.Y - tipLength);
            g.DrawLine(pen, ArrowTipPoint.X, ArrowTipPoint.Y, ArrowTipPoint.X - tipWidth, ArrowTipPoint.Y - tipLength);
        }
    }
}
