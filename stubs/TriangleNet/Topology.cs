// Stand-in for the modified Triangle.NET: the mesh triangle (counter-clockwise corners and neighbours).
using TriangleNet.Geometry;

namespace TriangleNet.Topology
{
    /// <summary>
    /// Triangle with counter-clockwise corners v[0..2]; n[i] is the neighbour across the edge opposite corner i.
    /// </summary>
    public class Triangle : ITriangle
    {
        internal readonly Vertex[] v;
        internal readonly Triangle[] n = new Triangle[3];
        internal bool Dead;

        internal Triangle(Vertex a, Vertex b, Vertex c)
        {
            v = new[] { a, b, c };
        }

        /// <summary>
        /// 0-based, contiguous over the mesh triangles.
        /// </summary>
        public int ID { get; internal set; }

        /// <summary>
        /// Vertex IDs of the corners, counter-clockwise.
        /// </summary>
        public int P0 { get { return v[0].ID; } }
        public int P1 { get { return v[1].ID; } }
        public int P2 { get { return v[2].ID; } }

        /// <summary>
        /// Neighbour across the edge opposite corner index (0..2); null on the boundary.
        /// </summary>
        public ITriangle GetNeighbor(int index)
        {
            return n[index];
        }

        /// <summary>
        /// Index of the corner that is neither a nor b.
        /// </summary>
        internal int Opposite(Vertex a, Vertex b)
        {
            for (int i = 0; i < 3; i++)
                if (v[i] != a && v[i] != b) return i;
            return -1;
        }
    }
}
