// Stand-in for the modified Triangle.NET: smoother; moves the vertices the mesher inserted inside the region.
using System.Collections.Generic;
using System.Linq;
using TriangleNet.Geometry;
using TriangleNet.Meshing;

namespace TriangleNet.Smoothing
{
    public class SimpleSmoother
    {
        private const int Sweeps = 5;

        /// <summary>
        /// Laplacian smoothing: each vertex the mesher inserted that lies on no segment moves to the mean of its
        /// neighbours, unless that turns a triangle around it over or (nearly) flat. Input vertices, which carry the
        /// node data, and all vertices on segments keep their place.
        /// </summary>
        public void Smooth(IMesh mesh)
        {
            Mesh m = (Mesh)mesh;
            var onSegment = new HashSet<Vertex>(m.segments.Select(s => s.Item1));
            var movable = m.Vertices.Skip(m.InputCount).Where(v => !onSegment.Contains(v)).ToList();
            for (int sweep = 0; sweep < Sweeps; sweep++)
                foreach (Vertex v in movable)
                {
                    var fan = m.Around(v);
                    var neighbours = fan.SelectMany(t => t.v).Where(x => x != v).Distinct().ToList();
                    var target = new Point(neighbours.Average(x => x.X), neighbours.Average(x => x.Y));
                    if (fan.All(t => KeepsShape(t.v, v, target)))
                    {
                        v.X = target.X;
                        v.Y = target.Y;
                    }
                }
        }

        /// <summary>
        /// True if the triangle (counter-clockwise corners) stays counter-clockwise and not flat with v at target.
        /// </summary>
        private static bool KeepsShape(Vertex[] corners, Vertex v, Point target)
        {
            int i = System.Array.IndexOf(corners, v);
            Vertex b = corners[(i + 1) % 3], c = corners[(i + 2) % 3];
            return Mesh.Orient(target, b, c) > 1e-6 * Mesh.Dot(b, c, c);
        }
    }
}
