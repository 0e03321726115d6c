/*
 * Holds a triangle's three corner points with a relative and an actual value.
 */
using System.Windows;

namespace ImageLibrary
{
    internal class ImageTriangle
    {
        public Point P0 { get; set; }
        public Point P1 { get; set; }
        public Point P2 { get; set; }

        public double RelativeValue { get; set; }
        public double ActualValue { get; set; }
    }
}
