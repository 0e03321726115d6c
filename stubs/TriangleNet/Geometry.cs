// Stand-in for the modified Triangle.NET: input geometry (points, vertices with the FE node data, segments, polygon).
using System.Collections.Generic;
using TriangleNet.Topology;

namespace TriangleNet.Geometry
{
    /// <summary>
    /// A point in the plane, e.g. the seed point of a hole.
    /// </summary>
    public class Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; internal set; }
        public double Y { get; internal set; }
    }

    /// <summary>
    /// A mesh vertex; besides its position it carries the supports, loads, springs and beams of its FE node.
    /// </summary>
    public class Vertex : Point
    {
        /// <summary>
        /// One triangle that has this vertex as a corner (mesher use only).
        /// </summary>
        internal Triangle Tri;

        public Vertex(double x, double y) : base(x, y) { }

        /// <summary>
        /// The marker is accepted for compatibility; the mesher takes the boundary from the segments.
        /// </summary>
        public Vertex(double x, double y, int mark) : base(x, y) { }

        /// <summary>
        /// 0-based, contiguous over the mesh vertices; input vertices are numbered in the order they were added.
        /// </summary>
        public int ID { get; set; }

        public bool LagerDw { get; set; }
        public bool LagerRu { get; set; }
        public bool LagerRv { get; set; }
        public bool HasBearing { get { return LagerDw || LagerRu || LagerRv; } }

        public double LastDw { get; set; }
        public double LastRu { get; set; }
        public double LastRv { get; set; }
        public bool HasLoad { get { return LastDw != 0 || LastRu != 0 || LastRv != 0; } }

        public string LocalCoordinateString { get; set; } = "";
        public bool IsFirstInnerNodeOfBeam { get; set; }
        public bool HasSpring { get; set; }
        public bool HasBeam { get; set; }
        public double StiffnessFz { get; set; }
        public double StiffnessMx { get; set; }
        public double StiffnessMy { get; set; }
    }

    /// <summary>
    /// A constraint edge between two vertices; it stays an edge (or a chain of edges) of the mesh.
    /// </summary>
    public class Segment
    {
        internal readonly Vertex A, B;

        public Segment(Vertex a, Vertex b, int label)
        {
            A = a;
            B = b;
        }
    }

    /// <summary>
    /// Input geometry: vertices in insertion order, constraint segments and hole seed points.
    /// </summary>
    public class Polygon
    {
        internal readonly List<Vertex> Points = new List<Vertex>();
        internal readonly List<Segment> Segments = new List<Segment>();

        public IList<Point> Holes { get; } = new List<Point>();

        public void Add(Vertex vertex)
        {
            Points.Add(vertex);
        }

        /// <summary>
        /// Adds a segment; insert changes nothing, as the mesher takes the end vertices of every segment anyway.
        /// </summary>
        public void Add(Segment segment, bool insert)
        {
            Segments.Add(segment);
        }
    }

    /// <summary>
    /// A mesh triangle as seen from outside.
    /// </summary>
    public interface ITriangle
    {
        int ID { get; }
        int P0 { get; }
        int P1 { get; }
        int P2 { get; }
        ITriangle GetNeighbor(int index);
    }
}
