// Stand-in for the modified Triangle.NET: smoother; leaves the mesh as it is (no vertex is moved).
using TriangleNet.Meshing;

namespace TriangleNet.Smoothing
{
    public class SimpleSmoother
    {
        /// <summary>
        /// No-op: input vertices must keep their coordinates and the Delaunay refinement already gives usable shapes.
        /// </summary>
        public void Smooth(IMesh mesh)
        {
        }
    }
}
