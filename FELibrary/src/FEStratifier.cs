/*
 * Distributes the loads, springs, beam flags and bearings of the user model onto the vertices and
 * triangle elements of the mesh. Nodes reach their mesh vertex through TriVertex, and edges reach
 * theirs through their end nodes plus SegmentInnerVertices, both filled by the Triangulator. The
 * mesh must therefore exist before any method here runs, and body loads also read the triangles in
 * DataManager.Instance.Output.TriangleResult. Loads and bearings are added or OR-combined into the
 * vertices and are never cleared here, so each call adds to what earlier calls left. A load
 * combination runs the per-case path once per case with that case's factor, which sums the scaled
 * cases on the same vertices.
 */
using System.Linq;
using DataModel;
using TriangleNet.Smoothing;
using TriangleNet.Tools;
using TriangleNet.Meshing;
using CentralDataManager;
using NLog;

namespace FELibrary
{
    /// <summary>
    /// Führt die Stratifizierung durch. Die Klasse verteilt die Belastungen auf die Elementknoten.
    /// </summary>
    class FEStratifier
    {
        #region Öffentliche Methoden

        /// <summary>
        /// Diese Methode verteilt die element- und flächenbezogenen Belastungen auf die Elementknoten 
        /// </summary>
        public void StratifyLoads(Lastfall lastfall)
        {
            // Hilfskonstrukt
            StratifyLoads(lastfall, 1);
        }
        /// <summary>
        /// Stratifiziert die Lastfallkombination
        /// </summary>
        /// <param name="lfk"></param>
        public void StratifyLoads(LastfallKombination lfk)
        {
            // Each case is stratified with its own safety factor onto the same vertices, so the
            // result is the sum of the scaled cases; for example Dw 10 with factor 1.35 and Dw 4
            // with factor 1.5 leave 19.5 on the vertex.
            foreach (LastfallMitFaktor lfxf in lfk.LastfälleMitFaktor)
            {
                this.StratifyLoads(lfxf.CurrentLastfall, lfxf.Sicherheitsfaktor);
            }
        }

        /// <summary>
        /// Wendet eventuelle Federn auf den Gitterfreiheitsgrad der Elementknoten an.
        /// Stratifiziert von Knoten und Stäben auf die Elementknoten.
        /// </summary>
        public void ApplySprings()
        {
            foreach (NodeModel userNode in CentralDataManager.DataManager.Instance.Input.UserNodes)
            {
                TriangleNet.Geometry.Vertex naturalVertex = userNode.TriVertex;
                if (naturalVertex != null)
                {
                    // A node spring overwrites the stiffness values, so whatever an earlier run
                    // left on the vertex is replaced rather than added to.
                    if (userNode.HasSpring)
                    {
                        naturalVertex.HasSpring = true;
                        naturalVertex.StiffnessFz = userNode.Spring.StiffnessFz;
                        naturalVertex.StiffnessMx = userNode.Spring.StiffnessMx;
                        naturalVertex.StiffnessMy = userNode.Spring.StiffnessMy;
                    }
                    else
                    {
                        // Cleared, so that the line spring shares added below start from zero.
                        naturalVertex.StiffnessFz = naturalVertex.StiffnessMx = naturalVertex.StiffnessMy = 0;
                    }
                }
            }

            // Only edges whose BeamOrSpring is a SpringModel contribute here; beam edges are
            // marked in ApplyBeams.
            foreach (EdgeModel edge in CentralDataManager.DataManager.Instance.Input.UserEdges)
            {
                if (edge.HasBeamOrSpring)
                {
                    if(edge.BeamOrSpring is SpringModel)
                    {
                        SpringModel feder = edge.BeamOrSpring as SpringModel;
                        TriangleNet.Geometry.Vertex vertex0 = edge.StartNode.TriVertex;
                        TriangleNet.Geometry.Vertex vertex1 = edge.SegmentInnerVertices[0];
                        // The inner vertices split the edge into Count + 1 equal segments; each
                        // end vertex gets half a segment of the line stiffness and each inner
                        // vertex a whole one. Example: length 4 with 3 inner vertices gives
                        // segmentLength 1, so the ends get 0.5 times and the inner vertices 1
                        // times the stiffness per length, 4 times in total, which is the full
                        // edge.
                        double segmentLength = edge.Length / (edge.SegmentInnerVertices.Count + 1);
                        // A node spring set in the loop above takes precedence; the end share of
                        // the line spring is then not added to it. Otherwise the shares of all
                        // spring edges meeting at the node are added.
                        if (!edge.StartNode.HasSpring)
                        {
                            vertex0.HasSpring = true;
                            vertex0.StiffnessFz += feder.StiffnessFz * segmentLength / 2;
                            vertex0.StiffnessMx += feder.StiffnessMx * segmentLength / 2;
                            vertex0.StiffnessMy += feder.StiffnessMy * segmentLength / 2;
                        }
                        if(!edge.EndNode.HasSpring)
                        {   
                            TriangleNet.Geometry.Vertex vertex2 = edge.EndNode.TriVertex;
                            vertex2.HasSpring = true;
                            vertex2.StiffnessFz += feder.StiffnessFz * segmentLength / 2;
                            vertex2.StiffnessMx += feder.StiffnessMx * segmentLength / 2;
                            vertex2.StiffnessMy += feder.StiffnessMy * segmentLength / 2;
                        }
                        // Inner vertices belong to this edge alone, so plain assignment is enough
                        // here, unlike the shared end vertices above.
                        foreach(TriangleNet.Geometry.Vertex v in edge.SegmentInnerVertices)
                        {
                            v.HasSpring = true; 
                            v.StiffnessFz = feder.StiffnessFz * segmentLength;
                            v.StiffnessMx = feder.StiffnessMx * segmentLength;
                            v.StiffnessMy = feder.StiffnessMy * segmentLength;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Überträgt die Balken-Kennzeichnung von den Stäben auf die Elementknoten an
        /// </summary>
        public void ApplyBeams()
        {
            //Suche alle Balken
            foreach (EdgeModel edge in CentralDataManager.DataManager.Instance.Input.UserEdges)
            {
                // Only sets HasBeam to true; a flag left from an earlier call is never cleared
                // here.
                if (edge.HasBeamOrSpring)
                {
                    if (edge.BeamOrSpring is BeamModel)
                    {
                        edge.StartNode.TriVertex.HasBeam = true;
                        edge.EndNode.TriVertex.HasBeam = true;
                        foreach (TriangleNet.Geometry.Vertex v in edge.SegmentInnerVertices)
                        {
                            v.HasBeam = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Überträgt die Lagerungsinformationen von den ursprünglichen Construction-Vertices auf die Elementknoten im triangulierten Netz
        /// </summary>
        public void StratifyBearings()
        {
            //Nodes:
            foreach (NodeModel node in CentralDataManager.DataManager.Instance.Input.UserNodes)
            {
                TriangleNet.Geometry.Vertex naturalVertex = node.TriVertex;
                if (naturalVertex != null)
                {
                    // Bearings are OR-combined, so a direction stays fixed once any node or edge
                    // fixes it; bearings are only added here, never released. AddNodesToGeometry
                    // already copied the node bearings, so this loop repeats them on the same
                    // vertices.
                    naturalVertex.LagerDw = naturalVertex.LagerDw || node.CurrentLager.Dw;
                    naturalVertex.LagerRu = naturalVertex.LagerRu || node.CurrentLager.Ru;
                    naturalVertex.LagerRv = naturalVertex.LagerRv || node.CurrentLager.Rv;
                }
            }

            //Edges
            foreach (EdgeModel edge in CentralDataManager.DataManager.Instance.Input.UserEdges)
            {
                // Every edge passes its bearing to both end vertices, which a node shares with all
                // its edges; a node free in Dw that ends an edge fixed in Dw becomes fixed. Edges
                // with a bearing were split in AddEdgesToGeometry, so SegmentInnerVertices carries
                // the bearing along the whole line.
                TriangleNet.Geometry.Vertex a = edge.StartNode.TriVertex;
                TriangleNet.Geometry.Vertex b = edge.EndNode.TriVertex;
                a.LagerDw = a.LagerDw || edge.CurrentLager.Dw;
                a.LagerRu = a.LagerRu || edge.CurrentLager.Ru;
                a.LagerRv = a.LagerRv || edge.CurrentLager.Rv;
                b.LagerDw = b.LagerDw || edge.CurrentLager.Dw;
                b.LagerRu = b.LagerRu || edge.CurrentLager.Ru;
                b.LagerRv = b.LagerRv || edge.CurrentLager.Rv;

                foreach (TriangleNet.Geometry.Vertex vertex in edge.SegmentInnerVertices)
                {
                    vertex.LagerDw = vertex.LagerDw || edge.CurrentLager.Dw;
                    vertex.LagerRu = vertex.LagerRu || edge.CurrentLager.Ru;
                    vertex.LagerRv = vertex.LagerRv || edge.CurrentLager.Rv;
                }
            }
        }
       
        #endregion

        #region Private Methoden

        /// <summary>
        /// Point, edge and body loads are added in this order with the same factor; each step only
        /// adds to the vertex and element loads.
        /// </summary>
        private void StratifyLoads(Lastfall lastfall, double sicherheitsfaktor)
        {
            StratifyPointLoads(lastfall, sicherheitsfaktor);
            StratifyEdgeLoads(lastfall, sicherheitsfaktor);
            StratifyBodyLoads(lastfall, sicherheitsfaktor);
        }

        private void StratifyPointLoads(Lastfall lastfall, double sicherheitsfaktor)
        {
            foreach (Punktlast pointload in lastfall.PointLoads)
            {
                if (pointload.Node != null)
                {
                    // The scaled load is added both to the node's own PunktLast record and to its
                    // mesh vertex. Example: Dw 10 with factor 1.35 adds 13.5 to each.
                    pointload.Node.PunktLast.Dw += pointload.Dw * sicherheitsfaktor;
                    pointload.Node.PunktLast.Ru += pointload.Ru * sicherheitsfaktor;
                    pointload.Node.PunktLast.Rv += pointload.Rv * sicherheitsfaktor;
                    pointload.Node.TriVertex.LastDw += pointload.Dw * sicherheitsfaktor;
                    pointload.Node.TriVertex.LastRu += pointload.Ru * sicherheitsfaktor;
                    pointload.Node.TriVertex.LastRv += pointload.Rv * sicherheitsfaktor;
                }
            }
        }

        private void StratifyEdgeLoads(Lastfall lastfall, double sicherheitsfaktor)
        {
            foreach (Linienlast line in lastfall.EdgeLoads)
            {
                EdgeModel lEdge = line.Edge;
                if (lEdge != null)
                {
                    //Gesamtwerte berechnen
                    double lLinearForceDW = line.Dw * sicherheitsfaktor * lEdge.Length;
                    // The load values are per unit length; multiplying by the factor and the edge
                    // length gives the total over the edge, which is also added to the edge's
                    // LinienLast.
                    double lLinearForceRu = line.Ru * sicherheitsfaktor * lEdge.Length;
                    double lLinearForceRv = line.Rv * sicherheitsfaktor * lEdge.Length;

                    //an Kante anlegen
                    lEdge.LinienLast.Dw += lLinearForceDW;
                    lEdge.LinienLast.Ru += lLinearForceRu;
                    lEdge.LinienLast.Rv += lLinearForceRv;

                    //Knotenwerte berechnen
                    //1. Segmente bestimmen
                    int lVertexCount = line.Edge.SegmentInnerVertices.Count + 2;
                    //2. Last auf jeden Knoten aufteilen
                    double force_per_vertex = lLinearForceDW / (lVertexCount - 1);
                    // With n inner vertices there are n + 1 segments; each segment's share is
                    // split half to each of its two ends, so inner vertices get a whole share and
                    // the edge end nodes half. Example: Dw 2, factor 1.5, length 4, three inner
                    // vertices: total 12, four segments of 3, ends 1.5 each and inner 3 each,
                    // summing to 12. Without inner vertices the two ends take half each.
                    // lVertexCount is at least 2, so the divisor is never zero.
                    double force_per_node = force_per_vertex / 2;
                    double moment_x_per_vertex = lLinearForceRu / (lVertexCount - 1);
                    double moment_x_per_node = moment_x_per_vertex / 2;
                    double moment_y_per_vertex = lLinearForceRv / (lVertexCount - 1);
                    double moment_y_per_node = moment_y_per_vertex / 2;
                    //3. Stratifizieren
                    line.Edge.StartNode.TriVertex.LastDw += force_per_node;
                    line.Edge.EndNode.TriVertex.LastDw += force_per_node;
                    line.Edge.StartNode.TriVertex.LastRu += moment_x_per_node;
                    line.Edge.EndNode.TriVertex.LastRu += moment_x_per_node;
                    line.Edge.StartNode.TriVertex.LastRv += moment_y_per_node;
                    line.Edge.EndNode.TriVertex.LastRv += moment_y_per_node;
                    foreach (TriangleNet.Geometry.Vertex vertex in line.Edge.SegmentInnerVertices)
                    {
                        vertex.LastDw += force_per_vertex;
                        vertex.LastRu += moment_x_per_vertex;
                        vertex.LastRv += moment_y_per_vertex;
                    }
                }
            }
        }

        private void StratifyBodyLoads(Lastfall lastfall, double sicherheitsfaktor)
        {
            // First sums the unscaled Dw of all loads of this case per surface into its
            // SurfaceLoad; the factor is applied per triangle below. Only the Dw component of a
            // surface load is carried.
            foreach (Flächenlast surfaceLoad in lastfall.BodyLoads)
            {  //Im Festlegen der Last für die Fläche.
               //Hinweis: Die Geometrien sind zu diesem Zeitpunkt schon fertig angelegt.
                if (surfaceLoad.Surface != null)
                {
                    surfaceLoad.Surface.SurfaceLoad.Dw += surfaceLoad.Dw;
                }
            }

            SurfaceHelper surfaceHelper = new SurfaceHelper();

            foreach (TriangleElement te in CentralDataManager.DataManager.Instance.Output.TriangleResult.CurrentTriangles.Values)
            {
                // Each triangle is assigned by its centroid to the surface polygon containing it,
                // then takes that surface's load times the factor and its concrete settings.
                SurfaceModel surrounding = surfaceHelper.GetPolygonForPoint(te.Centroid);
                if (surrounding != null)
                {
                    te.LastDw = te.LastDw + surrounding.SurfaceLoad.Dw * sicherheitsfaktor;
                    te.Betondaten = surrounding.CustomConcreteSettings;
                }
                else
                {
                    //Allgemeine Betoneigenschaften anhängen
                    SurfaceModel masterSurface = (CentralDataManager.DataManager.Instance.Input.UserSurfaces.Where(surface => surface.IsMasterSurface)).FirstOrDefault();
                    // A triangle outside every surface falls back to the first surface marked as
                    // master, taking its load and concrete data; without a master it gets a new
                    // BetonDaten and no surface load.
                    if (masterSurface != null)
                    {
                        te.Betondaten = masterSurface.CustomConcreteSettings;
                        te.LastDw = te.LastDw + masterSurface.SurfaceLoad.Dw * sicherheitsfaktor;
                    }
                    else
                    {
                        te.Betondaten = new BetonDaten();
                    }
                }
                if (lastfall.IstMasterlastfall && lastfall.HatEigenlast)
                {
                    //Eigenlast ansetzen
                    const double rohwichteStahlbeton = 25; //kN/m3
                    // Self weight is added only for a master load case that has self weight, as 25
                    // kN/m3 times slab thickness times factor. Example: thickness 0.2 m and factor
                    // 1.35 add 6.75 kN/m2. Betondaten was set in every branch above, so it is
                    // never null here.
                    te.LastDw = te.LastDw + rohwichteStahlbeton * te.Betondaten.ThicknessInM * sicherheitsfaktor;

                }

            }

            //Flächenlasten anschließend zurücksetze
            foreach (Flächenlast surfaceLoad in lastfall.BodyLoads)
            {
                if (surfaceLoad.Surface != null)
                {
                    // Resetting the surface sums to zero keeps this case's surface loads from
                    // being counted again when the next case of a combination runs through this
                    // method.
                    surfaceLoad.Surface.SurfaceLoad.Dw = 0;
                }
            }


        }
        #endregion
    }
}
