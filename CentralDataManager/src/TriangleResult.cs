using DataModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TriangleNet.Meshing;
using TriangleNet.Topology;
using Util;

namespace CentralDataManager
{
    /// <summary>
    /// The mesh of the latest triangulation and its elements, keyed by triangle ID (0..n-1);
    /// solver element number = ID + 1.
    /// </summary>
    public class TriangleResult
    {
        public double CurrentLongestEdge { get; set; }
        public IMesh CurrentMesh { get; protected set; }
        public Dictionary<int, TriangleElement> CurrentTriangles { get; } = new Dictionary<int, TriangleElement>();
    }

    /// <summary>
    /// Builds the result of a successful triangulation: one element per mesh triangle.
    /// </summary>
    public class TriangulationResult : TriangleResult
    {
        public TriangulationResult(IMesh mesh)
        {
            CurrentMesh = mesh;
            Dictionary<int, Point> points = mesh.Vertices.ToDictionary(v => v.ID, v => new Point(v.X, v.Y));
            foreach (Triangle triangle in mesh.Triangles)
            {
                CurrentTriangles.Add(triangle.ID, new TriangleElement(triangle, points[triangle.P0], points[triangle.P1], points[triangle.P2]));
            }
        }
    }

    /// <summary>
    /// One plate element: corners in metres, the concrete data and the summed surface load
    /// [kN/m²] of the load case being calculated.
    /// </summary>
    public class TriangleElement
    {
        public TriangleElement(Triangle baseTriangle, Point p0, Point p1, Point p2)
        {
            BaseTriangle = baseTriangle;
            P0 = p0;
            P1 = p1;
            P2 = p2;
            Centroid = HelperMethods.GetTriangleCenter(p0, p1, p2, 0, 0);
        }

        public int ID { get { return BaseTriangle.ID; } }
        public Triangle BaseTriangle { get; }
        public Point P0 { get; }
        public Point P1 { get; }
        public Point P2 { get; }
        public Point Centroid { get; }
        public BetonDaten Betondaten { get; set; }
        public double LastDw { get; set; }
    }
}
