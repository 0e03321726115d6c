using DataModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace CentralDataManager
{
    /// <summary>
    /// Cleans up the user input before a calculation. Objects are removed through the input
    /// collections, so their listeners (e.g. the main view model) drop what refers to them.
    /// </summary>
    public class ModelCleaner
    {
        /// <summary>
        /// The steps run in parameter order, since each one can leave work for the next: merged
        /// nodes give zero-length or duplicate edges, removed edges and loads leave unused nodes.
        /// </summary>
        /// <param name="mergeDuplicateNodes">Nodes at exactly the same position become one node.</param>
        /// <param name="removeInvalidEdges">Zero-length edges and second edges between the same two nodes are removed.</param>
        /// <param name="removeEmptyLoads">Point, line and surface loads whose values are all 0 are removed.</param>
        /// <param name="removeUnusedNodes">Nodes without edge, bearing, spring and point load are removed.</param>
        public void CleanInputModel(bool mergeDuplicateNodes, bool removeInvalidEdges, bool removeEmptyLoads, bool removeUnusedNodes)
        {
            DataInput input = DataManager.Instance.Input;
            if (mergeDuplicateNodes)
            {
                foreach (NodeModel duplicate in input.UserNodes.ToList())
                {
                    NodeModel kept = input.UserNodes.First(n => n.X == duplicate.X && n.Y == duplicate.Y);
                    if (kept == duplicate)
                        continue;
                    foreach (EdgeModel edge in input.UserEdges)
                    {
                        if (edge.StartNode == duplicate)
                            edge.StartNode = kept;
                        if (edge.EndNode == duplicate)
                            edge.EndNode = kept;
                    }
                    foreach (Punktlast load in input.Lastfälle.SelectMany(l => l.PointLoads).Where(l => l.Node == duplicate))
                        load.Node = kept;
                    if (!kept.HasBearing && !kept.HasSpring && (duplicate.HasBearing || duplicate.HasSpring))
                    {
                        kept.Spring = duplicate.Spring;
                        CopyLager(duplicate, kept);
                    }
                    input.UserNodes.Remove(duplicate);
                }
            }
            if (removeInvalidEdges)
            {
                foreach (EdgeModel edge in input.UserEdges.ToList())
                {
                    // A zero-length edge is dropped without successor, a duplicate hands its
                    // loads, surfaces and bearing over to the first edge between the same nodes.
                    EdgeModel kept = edge.Length == 0 ? null : input.UserEdges.First(e => (e.StartNode == edge.StartNode && e.EndNode == edge.EndNode) || (e.StartNode == edge.EndNode && e.EndNode == edge.StartNode));
                    if (kept == edge)
                        continue;
                    foreach (SurfaceModel surface in input.UserSurfaces.Where(s => s.SurfaceEdges.Contains(edge)))
                    {
                        surface.SurfaceEdges.Remove(edge);
                        if (kept != null && !surface.SurfaceEdges.Contains(kept))
                            surface.SurfaceEdges.Add(kept);
                    }
                    if (kept != null)
                    {
                        foreach (Linienlast load in input.Lastfälle.SelectMany(l => l.EdgeLoads).Where(l => l.Edge == edge))
                            load.Edge = kept;
                        if (!kept.HasBearing && !kept.HasBeamOrSpring && (edge.HasBearing || edge.HasBeamOrSpring))
                        {
                            kept.BeamOrSpring = edge.BeamOrSpring;
                            CopyLager(edge, kept);
                        }
                    }
                    input.UserEdges.Remove(edge);
                }
            }
            if (removeEmptyLoads)
            {
                foreach (Lastfall lastfall in input.Lastfälle)
                {
                    RemoveEmptyLoads(lastfall.PointLoads);
                    RemoveEmptyLoads(lastfall.EdgeLoads);
                    RemoveEmptyLoads(lastfall.BodyLoads);
                }
            }
            if (removeUnusedNodes)
            {
                foreach (NodeModel node in input.UserNodes.ToList())
                {
                    if (!node.HasBearing && !node.HasSpring
                        && !input.UserEdges.Any(e => e.StartNode == node || e.EndNode == node)
                        && !input.Lastfälle.Any(l => l.PointLoads.Any(p => p.Node == node)))
                        input.UserNodes.Remove(node);
                }
            }
        }

        private static void CopyLager(GeometryBase from, GeometryBase to)
        {
            to.CurrentLager.Dw = from.CurrentLager.Dw;
            to.CurrentLager.Ru = from.CurrentLager.Ru;
            to.CurrentLager.Rv = from.CurrentLager.Rv;
        }

        private static void RemoveEmptyLoads<T>(ObservableCollection<T> loads) where T : Last
        {
            foreach (T load in loads.Where(l => !l.HasLoad).ToList())
                loads.Remove(load);
        }
    }
}
