/*
 * Builds the outline of the chosen surface's edges for the canvas. Setting ParentSurfaceModel
 * moves the CollectionChanged handler from the old surface to the new one, so only the current
 * surface's edge list can re-announce Outline. Outline itself is rebuilt from the edges and the
 * current ScaleFactor on every read.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using DataModel;
using Util;
using Util.PropertyChanged;

namespace Pollux
{
    /// <summary>
    /// Hebt die gewählte Fläche hervor (VSurface): Outline holds one line per edge of
    /// ParentSurfaceModel, in canvas pixels, and is null when no surface is chosen.
    /// </summary>
    public class HighlightSurfaceVM : ModelBase
    {
        private SurfaceModel mParentSurfaceModel;

        public SurfaceModel ParentSurfaceModel
        {
            get { return mParentSurfaceModel; }
            set
            {
                // The equality check keeps a repeated set from subscribing the same handler twice.
                if (mParentSurfaceModel != value)
                {
                    // Unsubscribing first stops edge changes on a surface no longer chosen from
                    // raising Outline here.
                    if (mParentSurfaceModel != null)
                        mParentSurfaceModel.SurfaceEdges.CollectionChanged -= SurfaceEdges_CollectionChanged;
                    mParentSurfaceModel = value;
                    if (mParentSurfaceModel != null)
                        mParentSurfaceModel.SurfaceEdges.CollectionChanged += SurfaceEdges_CollectionChanged;
                    OnPropertyChanged("ParentSurfaceModel", value);
                    OnPropertyChanged("Outline");
                }
            }
        }

        public Geometry Outline
        {
            get
            {
                if (mParentSurfaceModel == null)
                    return null;
                double scale = ViewManager.Instance.ScaleFactor;
                GeometryGroup outline = new GeometryGroup();
                // A surface with no edges yields an empty group, not null.
                foreach (EdgeModel edge in mParentSurfaceModel.SurfaceEdges)
                {
                    // For example, with ScaleFactor 50 an edge from (1, 2) to (3, 2) in metres
                    // becomes a line from (50, 100) to (150, 100).
                    outline.Children.Add(new LineGeometry(new Point(edge.StartNode.X * scale, edge.StartNode.Y * scale), new Point(edge.EndNode.X * scale, edge.EndNode.Y * scale)));
                }
                return outline;
            }
        }

        private void SurfaceEdges_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Outline");
        }
    }
}
