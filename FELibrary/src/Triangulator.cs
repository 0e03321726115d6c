using System;
using System.Linq;
using TriangleNet.Geometry;
using DataModel;
using TriangleNet.Smoothing;
using TriangleNet.Tools;
using TriangleNet.Meshing;
using CentralDataManager;
using NLog;

namespace FELibrary
{
    /// <summary>
    /// Triangulates the Finite Elements based onto the constructioned elements
    /// </summary>
    class Triangulator
    {
        /// <summary>
        /// logger for this class, see: http://nlog-project.org/
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Mesh, geometry and statistics are static, so all callers share the result of the latest
        /// triangulation.
        /// </summary>
        private static TriangleNet.Meshing.IMesh currentMesh = null;
        public TriangleNet.Meshing.IMesh CurrentMesh { get { return currentMesh; } }
        private static Polygon currentGeo = null;
        private static Statistic currentMeshStatistics = new Statistic();

        /// <summary>
        /// Triangulator works as a (reentrant) singleton
        /// </summary>
        private static Triangulator _instance;

        /// <summary>
        /// Lazy creation without locking; meant for use from a single thread.
        /// </summary>
        public static Triangulator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Triangulator();
                }
                return _instance;
            }
        }
        private Triangulator()
        {

        }
 
        /// <summary>
        /// Performs a triangulation on the given Data, with conditions being maximum length of linesplits, maximum lenght of elements
        /// </summary>
        /// <returns></returns>
        public bool Triangulate(double linesplitMaxLength, double maxEdgeLength)
        {
            CreateGeometry(linesplitMaxLength);

            GenericMesher mesher = new GenericMesher();
            ConstraintOptions options = new ConstraintOptions();
            // Conforming Delaunay may insert extra points on segments so that all triangles
            // satisfy the Delaunay criterion.
            options.ConformingDelaunay = true;
            //Quality options:
            QualityOptions quality = new QualityOptions();
            quality.MinimumAngle = 2; //minimum 2 degrees
            quality.MaximumAngle = 180; //180 means, that there are no maximum angles

            // Segments drawn for split edges must keep their own vertices, which carry supports,
            // springs and loads.
            options.SegmentSplitting = 0; //no segment splits for now
            try
            {
                currentMesh = mesher.Triangulate(currentGeo, options, quality);

                // A second refinement pass applies the quality settings to the constrained mesh.
                currentMesh.Refine(quality,false);
                currentMeshStatistics.Update((TriangleNet.Mesh)currentMesh,5);
                Console.WriteLine(String.Format("Netzstatistik:\nMin. Winkel: {0}\nMin. Fläche: {1}\nMin. Kantenlänge: {2}", currentMeshStatistics.SmallestAngle, currentMeshStatistics.SmallestArea, currentMeshStatistics.ShortestEdge));
                SimpleSmoother smoother = new SimpleSmoother();
                smoother.Smooth(currentMesh);
                currentMeshStatistics.Update((TriangleNet.Mesh)currentMesh,5);
                Console.WriteLine(String.Format("Netzstatistik:\nMin. Winkel: {0}\nMin. Fläche: {1}\nMin. Kantenlänge: {2}", currentMeshStatistics.SmallestAngle, currentMeshStatistics.SmallestArea, currentMeshStatistics.ShortestEdge));

                // Statistics are refreshed after smoothing, so the longest edge checked here
                // reflects the smoothed mesh.
                if (currentMeshStatistics.LongestEdge > maxEdgeLength) RefineMesh(maxEdgeLength,quality);
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler bei der Triangulation");
                // A failed run clears the stored result so no older mesh is used with new input.
                DataManager.Instance.Output.TriangleResult = null;
                return false;
            }


            // Bei einem Erfolg trage das Netz in die Datastore ein
            DataManager.Instance.Output.TriangleResult = new TriangulationResult(currentMesh);
            // After RefineMesh falls back, these statistics belong to the previous mesh and not to
            // the last attempt.
            DataManager.Instance.Output.TriangleResult.CurrentLongestEdge = currentMeshStatistics.LongestEdge;
            return true;
        }

        /// <summary>
        /// Refines the current mesh so, that the longest edge lenght is below maxEdgeLength
        /// </summary>
        /// <param name="maxEdgeLength"></param>
        private void RefineMesh(double maxEdgeLength, QualityOptions qualityOptions)
        {
            if (currentMesh == null || currentMeshStatistics == null) return;

            //schrittweise Verkleinerung der Maximalen Dreieckshöhe
            SimpleSmoother smoother = new SimpleSmoother();

            if(IsMeshsizeWithinLimits())
            {
                // Refine and Update change the mesh and its statistics in place, so the fallback
                // builds the previous mesh again from the geometry with the area limit it had.
                double previousMaximumArea = qualityOptions.MaximumArea;

                while(currentMeshStatistics.LongestEdge > maxEdgeLength)
                {
                    // Each step allows at most 85 % of the current largest triangle area, so the
                    // edges shrink until the limit is reached.
                    qualityOptions.MaximumArea = currentMeshStatistics.LargestArea * 0.85;
                    currentMesh.Refine(qualityOptions, false);
                    smoother.Smooth(currentMesh);
                    currentMeshStatistics.Update((TriangleNet.Mesh)currentMesh,5);

                    //Brich ab, wenn es zu groß wird, und nimm das vorherige Netz
                    if (!IsMeshsizeWithinLimits())
                    {
                        qualityOptions.MaximumArea = previousMaximumArea;
                        currentMesh = new GenericMesher().Triangulate(currentGeo, new ConstraintOptions { ConformingDelaunay = true }, qualityOptions);
                        currentMesh.Refine(qualityOptions, false);
                        smoother.Smooth(currentMesh);
                        currentMeshStatistics.Update((TriangleNet.Mesh)currentMesh, 5);
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Prüft, ob die Anzahl der Netz-Elemente innerhalb der zulässigen Grenze liegt.
        /// </summary>
        /// <returns>false, wenn die maximal zulässige Anzahl von triangulierten Elementen überschritten ist</returns>
        private bool IsMeshsizeWithinLimits()
        {
            if (currentMesh == null) return true;
            // Exceeding the element limit stops the refinement and keeps the previous mesh.
            if (currentMesh.Triangles.Count > meshsizeLimit) return false;
            return true;
        }

        /// <summary>
        /// Maximale Anzahl an zulässigen Netz-Elementen
        /// </summary>
        private int meshsizeLimit = 120000;

        private TriangleNet.Geometry.Polygon CreateGeometry(double linesplitMaxLength)
        {
            currentGeo = new Polygon();
            this.AddNodesToGeometry(currentGeo);
            this.AddEdgesToGeometry(currentGeo,linesplitMaxLength);
            this.AddHolesToGeometry(currentGeo);
            return currentGeo;
        }

        /// <summary>
        /// Fügt alle von der CDM angegebenen Knoten als Vertices dem Zeichenbereich hinzu
        /// </summary>
        /// <param name="currentGeo"></param>
        private void AddNodesToGeometry(TriangleNet.Geometry.Polygon currentGeo)
        {
            foreach (NodeModel mNode in DataManager.Instance.Input.UserNodes.ToList())
            {
                // Each user node gets its own mesh vertex, which later steps use through
                // TriVertex.
                Vertex tmpVertex = new Vertex(mNode.X, mNode.Y, 1);
                tmpVertex.LagerDw = tmpVertex.LagerDw || mNode.CurrentLager.Dw;
                tmpVertex.LagerRu = tmpVertex.LagerRu || mNode.CurrentLager.Ru;
                tmpVertex.LagerRv = tmpVertex.LagerRv || mNode.CurrentLager.Rv;
                mNode.TriVertex = tmpVertex;
                currentGeo.Add(tmpVertex);
            }
        }
        /// <summary>
        /// Fügt den Bereich die von der CDM angegebenen Kanten als Segemente hinzu
        /// </summary>
        /// <param name="currentGeo"></param>
        /// <param name="linesplitMaxLength"></param>
        private void AddEdgesToGeometry(TriangleNet.Geometry.Polygon currentGeo, double linesplitMaxLength)
        {
            foreach (EdgeModel eEdge in DataManager.Instance.Input.UserEdges.ToList())
            {
                // Cleared each run because the inner vertices are rebuilt with every
                // triangulation.
                eEdge.SegmentInnerVertices.Clear();
                // Only edges that carry supports, loads, beams or springs are split beforehand, so
                // their values can be spread over known vertices.
                if (eEdge.HasBearing || CDUtil.EdgeHasLoad(eEdge) || eEdge.HasBeamOrSpring)
                {
                    //Teilen, damit Lager-Übergänge hinhauen
                    // A beam or spring edge needs at least one inner vertex, so a short one is halved.
                    var edgePoints = LineSplitter.SplitLine(new System.Windows.Point(eEdge.StartNode.X, eEdge.StartNode.Y), new System.Windows.Point(eEdge.EndNode.X, eEdge.EndNode.Y), eEdge.HasBeamOrSpring ? Math.Min(linesplitMaxLength, eEdge.Length / 2) : linesplitMaxLength);
                    var previousVertex = eEdge.StartNode.TriVertex;
                    previousVertex.LocalCoordinateString = eEdge.EdgeLcsString();
                    for (int i = 1; i < edgePoints.Count - 1; i++)
                    {
                        var point = edgePoints[i];
                        Vertex currentVertex = new Vertex(point.X, point.Y);
                        // Marks the first vertex after the start node so that later steps can find
                        // the start of the beam.
                        if (i == 1) currentVertex.IsFirstInnerNodeOfBeam = true;
                        currentVertex.LocalCoordinateString = eEdge.EdgeLcsString();
                        currentGeo.Add(currentVertex);
                        // The edge is added as a chain of short segments between consecutive
                        // vertices, starting at the user start node.
                        currentGeo.Add(new Segment(previousVertex, currentVertex, 1),false);
                        eEdge.SegmentInnerVertices.Add(currentVertex);
                        previousVertex = currentVertex;
                    }
                    currentGeo.Add(new Segment(previousVertex, eEdge.EndNode.TriVertex, 1),false);
                    eEdge.EndNode.TriVertex.LocalCoordinateString = eEdge.EdgeLcsString();
                }
                else
                {
                    //Alle anderen: nicht vorher teilen, damit der Rechenaufwand später minimal bleibt
                    currentGeo.Add(new Segment(eEdge.StartNode.TriVertex, eEdge.EndNode.TriVertex, 1),false); 
                }
            }
        }
        /// <summary>
        /// Fügt alle von der CDM angegebenen Löcher dem Bereich hinzu
        /// </summary>
        /// <param name="currentGeo"></param>
        private void AddHolesToGeometry(TriangleNet.Geometry.Polygon currentGeo)
        {
            foreach (HoleModel h in DataManager.Instance.Input.Holes.ToList())
            {
                currentGeo.Holes.Add(new TriangleNet.Geometry.Point(h.X,h.Y));
            }
        }


    }
}
