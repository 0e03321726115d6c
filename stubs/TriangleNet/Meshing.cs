// Stand-in for the modified Triangle.NET: mesh interface, mesher entry point and its options.
using System.Collections.Generic;
using TriangleNet.Geometry;
using TriangleNet.Topology;

namespace TriangleNet.Meshing
{
    public interface IMesh
    {
        ICollection<Vertex> Vertices { get; }
        ICollection<Triangle> Triangles { get; }
        void Refine(QualityOptions quality, bool delaunay);
    }

    /// <summary>
    /// Options for the constrained triangulation; segments are always kept as (chains of) edges.
    /// </summary>
    public class ConstraintOptions
    {
        public bool ConformingDelaunay { get; set; }
        public int SegmentSplitting { get; set; }
    }

    /// <summary>
    /// Refinement options; only MaximumArea (0 = no limit) is enforced, the angles are not.
    /// </summary>
    public class QualityOptions
    {
        public double MinimumAngle { get; set; }
        public double MaximumAngle { get; set; }
        public double MaximumArea { get; set; }
    }

    /// <summary>
    /// Builds a constrained Delaunay mesh of the region bounded by the polygon's segments.
    /// </summary>
    public class GenericMesher
    {
        public IMesh Triangulate(Polygon polygon, ConstraintOptions options, QualityOptions quality)
        {
            Mesh mesh = new Mesh(polygon);
            mesh.Refine(quality, false);
            return mesh;
        }
    }
}
