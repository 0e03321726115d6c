using System.Linq;
using System.Windows;

namespace DataModel
{
    /// <summary>
    /// Finds the surface a point of the plate lies in.
    /// </summary>
    public class SurfaceHelper
    {
        /// <summary>
        /// The first registered surface other than the master surface whose closed outline contains
        /// the point, or null when there is none. A point counts as inside when a ray from it in +x
        /// crosses the outline an odd number of times.
        /// </summary>
        public SurfaceModel GetPolygonForPoint(Point p)
        {
            foreach (SurfaceModel surface in SurfaceModel.ActiveSurfaces.Where(s => !s.IsMasterSurface && s.IsClosed == SurfaceModel.SurfaceCheckResult.OK))
            {
                bool inside = false;
                foreach (EdgeModel edge in surface.SurfaceEdges)
                {
                    NodeModel a = edge.StartNode;
                    NodeModel b = edge.EndNode;
                    if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < a.X + (p.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
                    {
                        inside = !inside;
                    }
                }
                if (inside)
                {
                    return surface;
                }
            }
            return null;
        }
    }
}
