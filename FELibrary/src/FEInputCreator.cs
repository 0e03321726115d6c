/*
 * Builds the complete OOFEM input text for a Mindlin plate from the current triangulated mesh and
 * the DataManager's input and output data. Node records come first: every mesh vertex, then a
 * fully fixed extra node for each spring vertex, then a duplicate node for each beam vertex, then
 * one reference node per beam edge. Element records follow: plate triangles, subsoil triangles
 * when the plate is a floor slab, spring elements and beam elements. After them come cross
 * sections, materials, dead weights, the fix condition, nodal loads and the time function. The
 * static conditionIDCounter numbers all boundary conditions and loads together, and the
 * problem-size line is put in place of a placeholder once the counts are known. BeamMapper.BeamMap
 * and dm.Output.ConnectedNodeSpringIDs are cleared and refilled on each call.
 */
using CentralDataManager;
using DataModel;
using System;
using System.Collections.Generic;
using System.Text;
using TriangleNet.Geometry;
using TriangleNet.Meshing;
using System.Linq;

namespace FELibrary
{
    /// <summary>
    /// Klasse zum Erstellen des Input-Files
    /// </summary>
    public class FEInputCreator
    {
        /// <summary>
        /// Shared numbering for the fix condition, nodal loads and dead weights; its final value is
        /// written as nbc, so each ID taken from it must produce exactly one record.
        /// </summary>
        private static int conditionIDCounter = 0;

        /// <summary>
        /// Methode zum Erstellen des Input-Files
        /// </summary>
        /// <returns>Den Input als String</returns>
        public static String CreateInput()
        {
            // Without a mesh, an empty string is returned and nothing else is changed.
            if (Triangulator.Instance.CurrentMesh == null)
                return "";

            DataManager dm = DataManager.Instance;
            IMesh mesh = Triangulator.Instance.CurrentMesh;
            if (Triangulator.Instance.CurrentMesh == null)
                return "";

            // Cleared here because each beam adds its element mapping again further down.
            BeamMapper.BeamMap.Clear();

            // Reset so that numbering starts at 1 on every call.
            conditionIDCounter = 0;
            // A value of -1 means no fix condition exists yet; the first vertex that needs one
            // creates it, and all later vertices share that one ID.
            int fixconditionID = -1;

            // The first line is the %OUTPUTFILE% placeholder, which LaunchFEProgram replaces with
            // the result path.
            StringBuilder sb = new StringBuilder(String.Format("%OUTPUTFILE%{0}Test einer Platte{0}LinearStatic nsteps 1 profileopt 1{0}domain 2dMindlinPlate{0}OutputManager tstep_all dofman_all element_all{0}", Environment.NewLine));
            StringBuilder loads = new StringBuilder();

            //StringBuilder (the template) - vorübergehend platzhalter, damit wir die Knotennummern schon berechnen können.
            //Daher kommen auch später alle Loads und Conditions in den haupt-StringBuilder.
            sb.Append("%PLACEHOLDER%");
            // Vertices with identical load components share one NodalLoad record instead of each
            // getting its own.
            Dictionary<String, int> loadFunctionParameters = new Dictionary<String, int>(); // Key: Load Funktion, Value: Condition ID
            List<Vertex> supportVerticesToAdd = new List<Vertex>();
            List<Vertex> subsoilStructureOrBeamVerticesToAdd = new List<Vertex>();

            // Tracks the highest node number used so far, so that added nodes follow on; for
            // vertex IDs 0 to 99 it ends at 100, and the first added node is 101.
            int currentNodeNumber = -1;
            foreach (Vertex v in mesh.Vertices)
            {
                currentNodeNumber = Math.Max(v.ID + 1, currentNodeNumber); //Knotenliste in OOFEM beginnt bei 1 und nicht bei 0
                // Coordinates are rounded to three decimals; decimal commas from the current
                // culture are turned into dots at the very end.
                String str = String.Format("node {0} coords 3 {1} {2} 0.0 ", v.ID + 1, Math.Round(v.X, 3), Math.Round(v.Y, 3));

                if (v.LocalCoordinateString != String.Empty)
                    str += v.LocalCoordinateString;

                //Hat nur die Feder (also an der Stelle ist auch ein Balken), !die Randlager-Markierung wird aber ignoriert
                if (v.HasSpring && !v.HasBeam)
                {
                    if (fixconditionID == -1)
                    {
                        conditionIDCounter++;
                        fixconditionID = conditionIDCounter;
                    }
                    // Six DOFs, with DOFs 1, 2 and 6 tied to the fix condition and DOFs 3 to 5
                    // left free.
                    str += String.Format("dofidmask 6 1 2 3 4 5 6 bc 6 {0} {1} 0 0 0 {2} ", fixconditionID, fixconditionID, fixconditionID);
                    // Each support vertex later gets its own fully fixed extra node and spring
                    // elements.
                    supportVerticesToAdd.Add(v);
                }
                //Hat Feder UND Balken
                else if (v.HasSpring && v.HasBeam)
                {
                    if (fixconditionID == -1)
                    {
                        conditionIDCounter++;
                        fixconditionID = conditionIDCounter;
                    }
                    str += String.Format("dofidmask 6 1 2 3 4 5 6 bc 6 {0} {1} 0 0 0 {2} ", fixconditionID, fixconditionID, fixconditionID);
                    subsoilStructureOrBeamVerticesToAdd.Add(v);
                    // A vertex with both a spring and a beam goes into both lists, so it receives
                    // a spring node and a beam duplicate.
                    supportVerticesToAdd.Add(v);
                }
                //Hat Balken, keine Feder
                else if (!v.HasSpring && v.HasBeam)
                {
                    if (fixconditionID == -1)
                    {
                        conditionIDCounter++;
                        fixconditionID = conditionIDCounter;
                    }
                    // DOFs 3 to 5 are fixed only where the matching bearing flag is set; 0 leaves
                    // a DOF free.
                    str += String.Format("dofidmask 6 1 2 3 4 5 6 bc 6 {0} {1} {2} {3} {4} {5} ", fixconditionID, fixconditionID, v.LagerDw ? fixconditionID : 0, v.LagerRu ? fixconditionID : 0, v.LagerRv ? fixconditionID : 0, fixconditionID);
                    subsoilStructureOrBeamVerticesToAdd.Add(v);
                }
                else if (v.HasBearing)
                {
                    if (fixconditionID == -1)
                    {
                        conditionIDCounter++;
                        fixconditionID = conditionIDCounter;
                    }

                    // Plain plate nodes have three DOFs; each is fixed only if its bearing flag is
                    // set.
                    str += String.Format("bc 3 {0} {1} {2} ", v.LagerDw ? fixconditionID : 0, v.LagerRu ? fixconditionID : 0, v.LagerRv ? fixconditionID : 0);
                }

                sb.Append(str);

                if (v.HasLoad)
                {
                    String loadFunction;

                    //Die Last-Einheit wird von KN in N umgerechnet
                    if (v.HasBeam || v.HasSpring)
                    {
                        // Nodes with beams or springs have six DOFs, so the load vector is padded
                        // to 6 components with the plate values in positions 3 to 5.
                        loadFunction = String.Format("Components 6 0 0 {0} {1} {2} 0", ConvertLoadUnit(v.LastDw), ConvertLoadUnit(v.LastRu), ConvertLoadUnit(v.LastRv));
                    }
                    else
                    {
                        // Plate-only nodes take three components; all values pass through
                        // ConvertLoadUnit, so a LastDw of 5000 is written as 5.
                        loadFunction = String.Format("Components 3 {0} {1} {2}", ConvertLoadUnit(v.LastDw), ConvertLoadUnit(v.LastRu), ConvertLoadUnit(v.LastRv));
                    }

                    int conditionID;
                    // Example: two vertices both loaded with "Components 3 5 0 0" get the same
                    // condition ID and produce a single NodalLoad record.
                    if (loadFunctionParameters.ContainsKey(loadFunction))
                    {
                        conditionID = loadFunctionParameters[loadFunction];
                    }
                    else
                    {
                        conditionIDCounter++;
                        conditionID = conditionIDCounter;
                        loadFunctionParameters.Add(loadFunction, conditionID);
                        // NodalLoad records are collected separately and appended after the other
                        // records.
                        loads.AppendLine(String.Format("NodalLoad {0} loadTimeFunction 1 {1}", conditionIDCounter, loadFunction));
                    }


                    sb.Append(String.Format("load 1 {0} ", conditionID));
                }

                sb.AppendLine();
            }

            // Knoten mit Federn in Info für Pollux einspeichern
            Dictionary<int, Vertex> springNodeVertexMap = new Dictionary<int, Vertex>();
            for (int i = 0; i < supportVerticesToAdd.Count; i++)
            {
                Vertex v = supportVerticesToAdd[i];
                // Support nodes are numbered after the last mesh vertex.
                var newNodeNumber = currentNodeNumber + 1;
                currentNodeNumber++;

                // All six DOFs are fixed, so this node is the fixed end of the springs created
                // further down.
                String str = String.Format("node {0} coords 3 {1} {2} 0.0 dofidmask 6 1 2 3 4 5 6 bc 6 {3} {3} {3} {3} {3} {3} ", newNodeNumber, Math.Round(v.X, 3), Math.Round(v.Y, 3), fixconditionID);

                if (v.LocalCoordinateString != String.Empty)
                    str += v.LocalCoordinateString;

                sb.Append(str);

                sb.AppendLine();

                // Maps the new node number to its vertex, for the spring elements and
                // ConnectedNodeSpringIDs.
                springNodeVertexMap.Add(newNodeNumber, v);
            }

            // Knoten mit Bettung oder unterschiedliche Knotennummer auf verschiedenen Höhen
            Dictionary<Int32, Int32> oldNewIdEnlargedIdMap = new Dictionary<int, int>();
            for (int i = 0; i < subsoilStructureOrBeamVerticesToAdd.Count; i++)
            {
                Vertex v = subsoilStructureOrBeamVerticesToAdd[i];


                var newNodeNumber = currentNodeNumber + 1;
                currentNodeNumber++;

                // This string also serves as the fourth bc entry, so that DOF is fixed only on the
                // first inner node of a beam and free elsewhere.
                string mastermask = "0";
                if (v.IsFirstInnerNodeOfBeam)
                    mastermask = $"{fixconditionID}";

                // The duplicate is linked to the original plate node v.ID + 1 through mastermask
                // entries 3 to 5, and doftype marks DOF 3 as type 1.
                String str = $"node {newNodeNumber} coords 3 {Math.Round(v.X, 3)} {Math.Round(v.Y, 3)} 0.0 ndofs 6 dofidmask 6 1 2 3 4 5 6 mastermask 6 0 0 {v.ID + 1} {v.ID + 1} {v.ID + 1} 0 doftype 6 0 0 1 0 0 0 bc 6 {fixconditionID} {fixconditionID} 0 {mastermask} 0 {fixconditionID} ";

                if (v.LocalCoordinateString != String.Empty)
                    str += v.LocalCoordinateString;

                sb.Append(str);

                sb.AppendLine();

                // Beam elements look up their end nodes here, so every start, inner and end vertex
                // of a beam must have been duplicated, or the lookup throws KeyNotFoundException.
                oldNewIdEnlargedIdMap.Add(v.ID + 1, newNodeNumber);
            }


            Dictionary<EdgeModel, int> beamRefNodeMap = new Dictionary<EdgeModel, int>();
            // Each user edge that carries a BeamModel gets one extra node at its reference point,
            // which its beam elements use as refnode.
            foreach (EdgeModel edge in dm.Input.UserEdges)
            {
                if (edge.HasBeamOrSpring && edge.BeamOrSpring is BeamModel)
                {

                    int newNodeID = currentNodeNumber + 1;
                    currentNodeNumber++;
                    sb.Append($"node {newNodeID} coords 3 {edge.GetRefNode().X} {edge.GetRefNode().Y} 0");
                    sb.AppendLine();

                    beamRefNodeMap.Add(edge, newNodeID);
                }
            }

            int plateCrossSectionCounter = 1;
            int materialCounter = 1;
            // Keys are compared as exact doubles, so triangles share a cross section only when
            // their thickness values are equal.
            Dictionary<double, int> plateCrossSectionMap = new Dictionary<double, int>(); //BetonplattenDicke, ID des Crossections 

            Dictionary<int, string> plateCrossSections = new Dictionary<int, string>(); //ID des Crossections, CrossSectionString

            Dictionary<string, int> materialIds = new Dictionary<string, int>(); //Materialstring, MaterialID

            // Each plate material gets its own DeadWeight condition, which its triangles reference
            // as their body load.
            Dictionary<int, int> loadIds = new Dictionary<int, int>();//MaterialID, LoadID
            List<string> deadWeights = new List<string>();

            int currentElementID = -1;


            foreach (TriangleElement tri in dm.Output.TriangleResult.CurrentTriangles.Values)
            {
                BetonDaten data = tri.Betondaten;
                // Example: LastDw 5000 gives 5 after conversion, and with a thickness of 0.25 m
                // this gives a density of 20.
                double lastInTonnenMeter3 = ConvertLoadUnit(tri.LastDw) / data.ThicknessInM; //Auch hier wird die Einheit umgerechnet

                int crossSectionID;
                if (!plateCrossSectionMap.ContainsKey(data.ThicknessInM))
                {
                    crossSectionID = plateCrossSectionCounter++;
                    plateCrossSectionMap.Add(data.ThicknessInM, crossSectionID);
                    plateCrossSections.Add(crossSectionID, $"SimpleCS {crossSectionID} thick {data.ThicknessInM}");
                }
                else
                    crossSectionID = plateCrossSectionMap[data.ThicknessInM];

                int materialID;
                // Young's modulus is the Ecm value of the triangle's concrete class.
                double youngsModulus = Util.Betonfestigkeiten.GetConcreteclassByName(data.ConcreteClass).Ecm;

                // The whole material string is the dictionary key, so triangles with the same
                // density and modulus share one IsoLE material and one DeadWeight.
                String materialString = $"d {lastInTonnenMeter3} E {youngsModulus} n 0.2 talpha 1.0";

                if (materialIds.ContainsKey(materialString))
                {
                    materialID = materialIds[materialString];
                }
                else
                {
                    materialID = materialCounter++;
                    materialIds.Add(materialString, materialID);
                    // Pre-increment takes the next free condition ID from the same counter as the
                    // fix condition and the nodal loads.
                    int loadID = ++conditionIDCounter;
                    loadIds.Add(materialID, loadID);

                    // Components 1 1 makes the body load depend only on the material density d.
                    String deadWeightString = String.Format("DeadWeight {0} loadTimeFunction 1 Components 1 1", loadID);   //Eigenlast in kN/m3    (muss ohne Beschleunigung angegeben werden)
                    deadWeights.Add(deadWeightString);
                }



                // Element and node numbers are shifted by one to match the 1-based numbering of
                // the node records.
                sb.AppendLine(String.Format("cctplate {0} nodes 3 {1} {2} {3} crossSect {4} mat {5} bodyLoads 1 {6}", tri.ID + 1, tri.BaseTriangle.P0 + 1, tri.BaseTriangle.P1 + 1, tri.BaseTriangle.P2 + 1, crossSectionID, materialID, loadIds[materialID]));

                currentElementID = Math.Max(tri.ID + 1, currentElementID); //Numerierung in OOFEM beginnt bei 1 und nich bei 0
            }


            if (dm.Input.IstBodenplatte == true)
            {
                //Dreiecke für die Bettung hinzufügen, alle IDs um den currentElementID Wert erhöht.
                int numberTri = currentElementID;

                // The subsoil material and cross section are created once and shared by every
                // subsoil triangle.
                int subsoilStructureMatId = materialCounter++;

                // The Winkler record is stored complete as a key; the material loop writes it as
                // it is instead of wrapping it in IsoLE, and it gets no DeadWeight.
                string subsoilMaterial = $"winklerpasternak {subsoilStructureMatId} d 0.0 c1 {dm.Input.Bettungsmodul.ToString("F2")} c2 0.0";

                materialIds.Add(subsoilMaterial, subsoilStructureMatId);

                int subsoilStructureCrossSection = plateCrossSectionCounter++;

                // The subsoil triangles use a cross section with a fixed thickness of 1.0.
                plateCrossSections.Add(subsoilStructureCrossSection, $"SimpleCS {subsoilStructureCrossSection} thick 1.0");

                foreach (TriangleElement tri in dm.Output.TriangleResult.CurrentTriangles.Values)
                {
                    // Example: plate triangles with IDs 0 to 49 leave numberTri at 50, so their
                    // subsoil twins are numbered 51 to 100 on the same three nodes.
                    int newTriangleElementNumber = tri.ID + numberTri + 1;

                    //Winkler nur drunter die Struktur wird auch dargestellt
                    sb.AppendLine(String.Format("tria1platesubsoil {0} nodes 3 {1} {2} {3} crossSect {4} mat {5}", newTriangleElementNumber, tri.BaseTriangle.P0 + 1, tri.BaseTriangle.P1 + 1, tri.BaseTriangle.P2 + 1, subsoilStructureCrossSection, subsoilStructureMatId));

                    currentElementID = Math.Max(currentElementID, tri.ID + numberTri + 1); ; //Numerierung in OOFEM beginnt bei 1 und nich bei 0
                }
            }

            int springElementCount = 0;
            // Refilled with each spring node mapped to its original 1-based vertex number.
            dm.Output.ConnectedNodeSpringIDs.Clear();
            foreach (var item in springNodeVertexMap)
            {
                var springNodeNumber = item.Key;
                var v = item.Value;

                dm.Output.ConnectedNodeSpringIDs.Add(springNodeNumber, v.ID + 1);

                // One Spring element is written for each non-zero stiffness, so a vertex with Fz
                // 1000, Mx 0 and My 500 gets two elements and a vertex with all zero gets none.
                if (v.StiffnessFz != 0)
                {
                    currentElementID++;
                    springElementCount++;
                    sb.AppendLine($"Spring {currentElementID} nodes 2 {springNodeNumber} {v.ID + 1} mode 4 orientation 3 0 0 1 k {v.StiffnessFz}");
                }
                if (v.StiffnessMx != 0)
                {
                    currentElementID++;
                    springElementCount++;
                    sb.AppendLine($"Spring {currentElementID} nodes 2 {springNodeNumber} {v.ID + 1} mode 5 orientation 3 1 0 0 k {v.StiffnessMx}");
                }
                if (v.StiffnessMy != 0)
                {
                    currentElementID++;
                    springElementCount++;
                    sb.AppendLine($"Spring {currentElementID} nodes 2 {springNodeNumber} {v.ID + 1} mode 5 orientation 3 0 1 0 k {v.StiffnessMy}");
                }
            }

            //Balken
            List<BeamInput> beams = BeamBuilder.GetBeams();

            Dictionary<BeamInput, int> beamCrossSectionIDs = new Dictionary<BeamInput, int>();
            Dictionary<BeamInput, int> beamMaterialIDs = new Dictionary<BeamInput, int>();
            int numberOfBeamElements = 0;
            foreach (BeamInput beam in beams)
            {
                // Beams draw their cross-section and material IDs from the same counters as the
                // plates, so IDs stay unique across both.
                int crossID = plateCrossSectionCounter++;
                int matID = materialCounter++;

                DataModel.EdgeModel edge = beam.Edge;
                CentralDataManager.BeamToElementMap bm = new CentralDataManager.BeamToElementMap();
                bm.Beam = beam.Beam;
                bm.Edge = beam.Edge;

                // n inner vertices give n + 1 elements: start to first inner vertex, inner to
                // inner, and last inner vertex to end; three inner vertices give four elements.
                numberOfBeamElements += edge.SegmentInnerVertices.Count + 1;

                for (int i = 0; i < edge.SegmentInnerVertices.Count; i++)
                {
                    currentElementID++;

                    // The first segment starts at the edge's start node, while later segments
                    // start at the previous inner vertex.
                    if (i == 0)
                    {
                        sb.AppendLine(String.Format("Beam3d {0} nodes 2 {1} {2} refnode {3} mat {4} crossSect {5}", currentElementID, oldNewIdEnlargedIdMap[edge.StartNode.TriVertex.ID + 1], oldNewIdEnlargedIdMap[edge.SegmentInnerVertices[i].ID + 1], beamRefNodeMap[edge], matID, crossID));
                    }
                    else
                    {
                        Vertex prv = beam.Edge.SegmentInnerVertices[i - 1];
                        Vertex cur = beam.Edge.SegmentInnerVertices[i];
                        sb.AppendLine(String.Format("Beam3d {0} nodes 2 {1} {2} refnode {3} mat {4} crossSect {5}", currentElementID, oldNewIdEnlargedIdMap[prv.ID + 1], oldNewIdEnlargedIdMap[cur.ID + 1], beamRefNodeMap[edge], matID, crossID));
                    }

                    // Records each element ID so that results can be traced back to this beam.
                    bm.BeamElementIds.Add(currentElementID);
                }

                beamMaterialIDs.Add(beam, matID);
                beamCrossSectionIDs.Add(beam, crossID);

                currentElementID++;
                // Closes the beam from the last inner vertex to the end node; Last() requires at
                // least one inner vertex.
                sb.AppendLine(String.Format("Beam3d {0} nodes 2 {1} {2} refnode {3} mat {4} crossSect {5}", currentElementID, oldNewIdEnlargedIdMap[edge.SegmentInnerVertices.Last().ID + 1], oldNewIdEnlargedIdMap[edge.EndNode.TriVertex.ID + 1], beamRefNodeMap[edge], matID, crossID));
                bm.BeamElementIds.Add(currentElementID);

                BeamMapper.BeamMap.Add(bm);
            }

            foreach (var item in beamCrossSectionIDs)
            {
                var beam = item.Key;
                var crossID = item.Value;

                string str = beam.CrossSectString;

                // The beam's cross-section template carries a %id% placeholder that receives the
                // ID assigned above.
                str = str.Replace("%id%", $"{crossID}");

                sb.AppendLine(str);
            }


            // Includes the subsoil cross section when one was created.
            foreach (var item in plateCrossSections)
            {
                sb.AppendLine(item.Value);
            }

            foreach (var item in materialIds)
            {
                // Only the Winkler material key starts with "winkler"; every other key is a set of
                // IsoLE parameters.
                if (item.Key.StartsWith("winkler"))
                {
                    sb.AppendLine(item.Key);
                }
                else
                {
                    sb.AppendLine($"IsoLE {item.Value} {item.Key}");
                }
            }

            foreach (var item in beamMaterialIDs)
            {
                var beam = item.Key;
                var matID = item.Value;

                string str = beam.MaterialString;

                // Beam material templates use the same %id% placeholder as their cross sections.
                str = str.Replace("%id%", $"{matID}");

                sb.AppendLine(str);
            }

            foreach (String str in deadWeights)
                sb.AppendLine(str);

            // A single BoundaryCondition record with prescribed value 0 serves every fixed DOF,
            // and it is written only if some vertex needed it.
            if (fixconditionID != -1)
            {
                sb.AppendLine(String.Format("BoundaryCondition {0} loadTimeFunction 1 prescribedvalue 0.0", fixconditionID));
            }

            sb.Append(loads.ToString());

            // Every record refers to loadTimeFunction 1, and nltf is written as 1 below.
            if (conditionIDCounter > 0)
                sb.AppendLine("ConstantFunction 1 f(t) 1.0");   //Die Load-Funktion

            // Subsoil triangles double the plate count; spring and beam elements are added on top.
            int numberOfElements = mesh.Triangles.Count;
            if (dm.Input.IstBodenplatte == true)
            {
                numberOfElements *= 2;
            }
            numberOfElements += springElementCount;
            numberOfElements += numberOfBeamElements;

            // Mesh vertices plus spring nodes, beam duplicates and one count per beam.
            int numberOfNodes = mesh.Vertices.Count + supportVerticesToAdd.Count + subsoilStructureOrBeamVerticesToAdd.Count + beams.Count;
            int numberOfCrosses = plateCrossSections.Count + beamCrossSectionIDs.Count;
            int numberOfMaterialIds = materialIds.Count + beamMaterialIDs.Count;

            // nbc equals conditionIDCounter because every condition and load ID was taken from
            // that counter.
            String problemsizeStr = $"ndofman {numberOfNodes} nelem {numberOfElements} ncrosssect {numberOfCrosses} nmat {numberOfMaterialIds} nbc {conditionIDCounter} nic 0 nltf 1\r\n"; //Wie viele Knoten, Dreiecke, Cross-Section, Materials, Quell-Einstellungen

            // The problem-size line can only be written now, once all counts are known.
            sb.Replace("%PLACEHOLDER%", problemsizeStr);

            return sb.ToString().Replace(',', '.');  //OOFEM arbeitet mit ".", C# aber mit "," bei Komma-Zahlen.
        }

        /// <summary>
        /// Divides by 1000, so an input of 2500 returns 2.5.
        /// </summary>
        private static double ConvertLoadUnit(double input)
        {
            return input / 1000.0;
        }
    }
}
