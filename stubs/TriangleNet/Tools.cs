// Stand-in for the modified Triangle.NET: mesh statistics (angles in degrees, areas, edge lengths).
using System;
using System.Linq;

namespace TriangleNet.Tools
{
    public class Statistic
    {
        public double SmallestAngle { get; private set; }
        public double SmallestArea { get; private set; }
        public double LargestArea { get; private set; }
        public double ShortestEdge { get; private set; }
        public double LongestEdge { get; private set; }

        /// <summary>
        /// Recomputes all values from the current triangles of the mesh; an empty mesh gives zeros.
        /// </summary>
        public void Update(Mesh mesh, int sampleDegrees)
        {
            // The sampleDegrees argument is ignored in this stub, whereas Triangle.NET uses it as
            // the number of degrees per bin of its angle histograms.
            SmallestAngle = SmallestArea = LargestArea = ShortestEdge = LongestEdge = 0;
            bool first = true;
            foreach (var t in mesh.Triangles)
            {
                double[] len = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    var a = t.v[(i + 1) % 3];
                    var b = t.v[(i + 2) % 3];
                    len[i] = Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
                }
                double area = Mesh.Area(t);
                double minAngle = 180;
                for (int i = 0; i < 3; i++)
                {
                    double c = (len[(i + 1) % 3] * len[(i + 1) % 3] + len[(i + 2) % 3] * len[(i + 2) % 3] - len[i] * len[i]) / (2 * len[(i + 1) % 3] * len[(i + 2) % 3]);
                    minAngle = Math.Min(minAngle, Math.Acos(Math.Max(-1, Math.Min(1, c))) * 180 / Math.PI);
                }
                SmallestAngle = first ? minAngle : Math.Min(SmallestAngle, minAngle);
                SmallestArea = first ? area : Math.Min(SmallestArea, area);
                LargestArea = Math.Max(LargestArea, area);
                ShortestEdge = first ? len.Min() : Math.Min(ShortestEdge, len.Min());
                LongestEdge = Math.Max(LongestEdge, len.Max());
                first = false;
            }
        }
    }
}
