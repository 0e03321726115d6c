/*
 * Renders a colour-scale legend as PNG bytes: eight one-centimetre squares at 300 dpi, coloured
 * along the heatmap from 0 to 1 and labelled with values spread evenly from minimum to maximum.
 * The public overload finds the stored result for a Lastfall or LastfallKombination in DataManager
 * and takes its min and max in the chosen unit; unknown objects or missing results yield a
 * one-byte array instead of an image.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using CentralDataManager;
using DataModel;
using Util;

namespace ImageLibrary
{
    public class LegendBuilder
    {
        private double legendFieldWidthInCm = 1;
        private double distanceBetweenLegendFieldsInCm = 0.1;
        /// <summary>
        /// Must be at least 2, since the increments below divide by numberOfLegendFields − 1.
        /// </summary>
        private int numberOfLegendFields = 8;

        public byte[] CreateLegend(object lastfallOrLfk, LFKResultDisplayUnit displayUnit)
        {
            var dataManager = DataManager.Instance;

            var maxValue = 0.0;
            var minValue = 0.0;

            FEResult res;
            if (lastfallOrLfk is LastfallKombination)
            {
                var lfk = (LastfallKombination)lastfallOrLfk;
                if (!DataManager.Instance.Output.LFKErgebnisse.ContainsKey(lfk))
                {
                    // A single zero byte rather than null, so callers get a non-null array that is
                    // not a PNG.
                    return new byte[1];
                }
                res = DataManager.Instance.Output.LFKErgebnisse[lfk].FEResult;
            }
            else if (lastfallOrLfk is Lastfall)
            {
                var lastfall = (Lastfall)lastfallOrLfk;
                if (!DataManager.Instance.Output.LastfallErgebnisse.ContainsKey(lastfall))
                {
                    return new byte[1];
                }
                res = DataManager.Instance.Output.LastfallErgebnisse[lastfall].FEResult;
            }
            else
            {
                return new byte[1];
            }

            // Range comes from the result's extreme elements, read in the requested display unit.
            maxValue = res.MaxFEElementResult.GetValue(displayUnit);
            minValue = res.MinFEElementResult.GetValue(displayUnit);

            return CreateLegend(minValue, maxValue);
        }

        internal byte[] CreateLegend(double minValue, double maxValue)
        {
            // 8 × 1 + 7 × 0.1 = 8.7 cm.
            double legendWidthInCm = (numberOfLegendFields * legendFieldWidthInCm) + ((numberOfLegendFields - 1) * distanceBetweenLegendFieldsInCm);
            double legendHeightInCm = legendFieldWidthInCm;

            // 8.7 cm ≈ 1027 px wide and 1 cm ≈ 118 px high after truncation.
            int canvasWidth = (int)(legendWidthInCm * ImageGeometryHelper.oneCmInInches * ImageGeometryHelper.dpi);
            int canvasHeight = (int)(legendFieldWidthInCm * ImageGeometryHelper.oneCmInInches * ImageGeometryHelper.dpi);
            int singleFieldWidthPx = (int)(legendFieldWidthInCm * ImageGeometryHelper.oneCmInInches * ImageGeometryHelper.dpi);
            // 0.1 cm ≈ 11 px; truncating each part keeps the last square (x 903 to 1021) inside
            // the 1027 px canvas.
            int distanceBetweenFields = (int)(distanceBetweenLegendFieldsInCm * ImageGeometryHelper.oneCmInInches * ImageGeometryHelper.dpi);

            // Steps of 1/7, so the first square gets heat value 0 and the last gets exactly 1.
            double relativeValueIncrement = 1.0 / (numberOfLegendFields - 1);
            // For min 0 and max 70 each step is 10, giving labels 0, 10, …, 70; min above max
            // makes them descend.
            double actualValueIncrement = (maxValue - minValue) / (numberOfLegendFields - 1);

            using (var backMap = new Bitmap(canvasWidth, canvasHeight))
            {
                using (Graphics g = Graphics.FromImage(backMap))
                {
                    g.Clear(Color.White);
                    for (int i = 0; i < numberOfLegendFields; i++)
                    {
                        var heatCol = ImageHelper.GetHeatmapRgb(i * relativeValueIncrement); // get value as rgb colour
                        var xPos = i * (singleFieldWidthPx + distanceBetweenFields);
                        var yPos = 0;
                        Rectangle region = new Rectangle(xPos, yPos, singleFieldWidthPx, singleFieldWidthPx);
                        using (System.Drawing.Brush brush = new SolidBrush(Color.FromArgb(255, heatCol[0], heatCol[1], heatCol[2])))
                        {
                            g.FillRectangle(brush, region);
                        }

                        var labelValue = minValue + (i * actualValueIncrement);

                        //Create Labels
                        using var labelFont = new Font(FontFamily.GenericSansSerif, 22);
                        using var stringFormat = new StringFormat();
                        stringFormat.Alignment = StringAlignment.Center;
                        stringFormat.LineAlignment = StringAlignment.Center;

                        // Brushes.Black and Brushes.White are shared system brushes, so they are
                        // not disposed.
                        Brush textBrush = Brushes.Black;
                        if (i < 2) //minimum values -> white text
                        {
                            textBrush = Brushes.White;
                        }

                        // Format "0.##" shows up to two decimals, centred in the square.
                        g.DrawString(labelValue.ToString("0.##"), labelFont, textBrush, region, stringFormat);
                    }
                }

                using (MemoryStream memory = new MemoryStream())
                {
                    backMap.Save(memory, ImageFormat.Png);
                    // ToArray copies the PNG bytes, so they stay valid after the stream and bitmap
                    // are disposed.
                    return memory.ToArray();
                }
            }

        }
    }
}
