/*
 * Static helpers that read analysis results from the DataManager singleton and turn them into
 * chart series and support reactions. A beam result for one edge under a load-case combination is
 * sampled into parallel value lists plus matching x-axis labels. Support reactions are collected
 * per edge or per node, for either a Lastfall or a LastfallKombination; the object-typed overloads
 * pick the typed overload by runtime type. Edge reactions walk the edge's mesh points (start node,
 * inner vertices, end node), look up each point's node result by ID, scale it by 1000 and, for
 * points without a spring, divide it by tributary length. Every method reads DataManager.Instance,
 * so the results it indexes must already be stored there.
 */
using DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TriangleNet.Geometry;
using Util;

namespace CentralDataManager
{
    public class CDUtil
    {
        /// <summary>
        /// Returns true as soon as any load case holds an edge load whose Edge equals the given
        /// edge, and false when there are no load cases or none match.
        /// </summary>
        public static bool EdgeHasLoad(EdgeModel edge)
        {
            foreach (var lastfall in DataManager.Instance.Input.Lastfälle)
            {
                foreach (var edgeLoad in lastfall.EdgeLoads)
                {
                    if (edgeLoad.Edge == edge)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the combination has no result or the edge has no beam
        /// result. Results are read in groups of five: within each group only the first entry is
        /// charted and the fifth is skipped. The last entry is always charted.
        /// </summary>
        public static ParsedBeamResult GetBeamResultForBeam(EdgeModel SelectedEdge, LastfallKombination SelectedLFK)
        {
            ParsedBeamResult ergebnis = new ParsedBeamResult();
            FEBeamResult beamResult = DataManager.Instance.Output.LFKErgebnisse[SelectedLFK].FEResult.FEBeamResults[SelectedEdge.ID];
            var gesamtLänge = SelectedEdge.Length;
            double meterCounter = 0;
            // Step between x labels: the edge length divided by the number of whole groups of
            // five. For example, 20 results on a 10 m edge give 10 / 4 = 2.5 m.
            var einTeil = gesamtLänge / (beamResult.Results.Count / 5);
            for (int j = 1; j < beamResult.Results.Count+1; j++)
            {
                FEBeamValue item = beamResult.Results[j - 1];
                double asMain = item.As_main;
                // Bottom-tension reinforcement is charted with the opposite sign to the other
                // tension types.
                if (item.Type == TensionType.Bottom)
                    asMain = -1 * asMain;
                // The last index, the far end of the beam, is charted even though it would
                // otherwise be skipped as the fifth of its group. For example, with 20 results
                // j=20 is charted here.
                if (j == beamResult.Results.Count)
                {
                    ergebnis.AsmainBeamChartValues.Add(asMain);
                    ergebnis.AswBeamChartValues.Add(item.Asw);
                    // Shear and moment are scaled by 1000 for the chart, as the reactions further
                    // down are.
                    ergebnis.V1BeamChartValues.Add(item.V1 * 1000);
                    ergebnis.MyBeamChartValues.Add(item.My * 1000);
                }
                else
                {
                    // Only the first entry of each group is kept: the fifth is skipped here, and
                    // the second to fourth fail the test below.
                    if ((j % 5) == 0)
                        continue;
                    // This is j % 5 == 1, true for j = 1, 6, 11, 16. With 20 results on a 10 m
                    // edge the charted entries are j = 1, 6, 11, 16 and 20, labelled 0, 2.5, 5,
                    // 7.5 and 10.
                    if (j - (j / 5) * 5 == 1)
                    {
                        ergebnis.AsmainBeamChartValues.Add(asMain);
                        ergebnis.AswBeamChartValues.Add(item.Asw);
                        ergebnis.V1BeamChartValues.Add(item.V1 * 1000);
                        ergebnis.MyBeamChartValues.Add(item.My * 1000);
                    }
                }
                // A label is added for each charted value, one element length after the last, so
                // labels and values line up index by index.
                if (ergebnis.XAxisLabels.Count < ergebnis.AsmainBeamChartValues.Count)
                {
                    // The label is rounded to two places and formatted with the current culture.
                    ergebnis.XAxisLabels.Add(System.Math.Round(meterCounter, 2).ToString()); //with meter
                    meterCounter += einTeil;
                }
            }
            return ergebnis;
        }

        /// <summary>
        /// Supports are edges with a bearing or with a SpringModel as BeamOrSpring. Each maps to
        /// its reaction values from GetReactionsForEdge. An argument that is neither load type
        /// makes that call return null, so reading Values throws. An edge listed twice in UserEdges
        /// makes Add throw.
        /// </summary>
        public static Dictionary<EdgeModel, List<double>> GetAllEdgeReactions(object lastfallOrLfk, AxisType axis)
        {
            Dictionary<EdgeModel, List<double>> auflagerReaktionen = new Dictionary<EdgeModel, List<double>>();
            List<EdgeModel> aufliegendeKanten =
                DataManager.Instance.Input.UserEdges
                .Where(e => e.HasBearing || (e.HasBeamOrSpring && e.BeamOrSpring is SpringModel)).ToList();
            if (aufliegendeKanten.Count > 0)
            {
                foreach (EdgeModel edge in aufliegendeKanten)
                {
                    var values = GetReactionsForEdge(edge, lastfallOrLfk, axis).Values.ToList();
                    auflagerReaktionen.Add(edge, values);
                }
            }
            return auflagerReaktionen;
        }

        /// <summary>
        /// Supports are nodes with a bearing or a spring. An argument that is neither load type
        /// yields 0 for each of them.
        /// </summary>
        public static Dictionary<NodeModel, double> GetAllNodeReactions(object lastfallOrLfk, AxisType axis)
        {
            Dictionary<NodeModel, double> ergebnisse = new Dictionary<NodeModel, double>();
            List<NodeModel> aufliegendeNodes =
                DataManager.Instance.Input.UserNodes
                .Where(n => n.HasBearing || n.HasSpring).ToList();
            if (aufliegendeNodes.Count > 0)
            {
                foreach (NodeModel node in aufliegendeNodes)
                {
                    var ergebnis = GetReactionForNode(node, lastfallOrLfk, axis);
                    ergebnisse.Add(node, ergebnis);
                }
            }
            return ergebnisse;
        }


        /// <summary>
        /// Returns null for any other argument, null included, because the is checks then fail.
        /// </summary>
        public static Dictionary<int, double> GetReactionsForEdge(EdgeModel edge, object lastfallOrLfk, AxisType axis)
        {
            if (lastfallOrLfk is Lastfall)
            {
                Lastfall lastfall = (Lastfall)lastfallOrLfk;
                return GetReactionsForEdge(edge, lastfall, axis);
            }
            else if (lastfallOrLfk is LastfallKombination)
            {
                LastfallKombination lastfallKombination = (LastfallKombination)lastfallOrLfk;
                return GetReactionsForEdge(edge, lastfallKombination, axis);
            }
            else
                return null;

        }

        /// <summary>
        /// Returns an empty dictionary when the output has no result for this load case. Keys are
        /// node IDs and values are scaled reactions.
        /// </summary>
        public static Dictionary<int, double> GetReactionsForEdge(EdgeModel edge, Lastfall lastfall, AxisType axis)
        {
            Dictionary<int, double> reactionsdictionaryToReturn = new Dictionary<int, double>();
            DataManager dm = DataManager.Instance;
            if (lastfall != null && !dm.Output.LastfallErgebnisse.ContainsKey(lastfall))
                return reactionsdictionaryToReturn;

            // The points are in order along the edge, so index 0 and the last index are the two
            // end nodes.
            var nodeIDs = GetEdgePointIDs(edge);

            // Assumes the inner vertices split the edge evenly. For example, a 6 m edge with 2
            // inner vertices gives 2 m segments.
            var segmentLength = (edge.Length / (edge.SegmentInnerVertices.Count + 1));
            for (int i = 0; i < nodeIDs.Count; i++)
            {
                int nodeID = nodeIDs[i];
                // Throws KeyNotFoundException if a mesh point has no node result.
                var result = dm.Output.LastfallErgebnisse[lastfall].OOFEMResult.NodeResults[nodeID];

                double res = 0;
                // Z reads Dof3, X reads Dof4 and any other axis reads Dof5.
                if (axis == AxisType.Z)
                    res = result.Dof3.Reaction;
                else if (axis == AxisType.X)
                    res = result.Dof4.Reaction;
                else
                    res = result.Dof5.Reaction;
                var node = NodeModel.GetNodeWithID(nodeID);
                // Spring nodes report the raw nodal force. Other nodes are divided by their
                // tributary length to give a line reaction. End nodes carry half a segment; for
                // example, a reaction of 0.004 with 2 m segments gives 4/(2/2) = 4 at the end nodes
                // and 4/2 = 2 at inner nodes.
                if (node != null && node.HasSpring)
                    reactionsdictionaryToReturn.Add(nodeID, res * 1000);
                else if (i == 0 || i == nodeIDs.Count - 1)
                    reactionsdictionaryToReturn.Add(nodeID, res * 1000 / (segmentLength / 2));
                else
                    reactionsdictionaryToReturn.Add(nodeID, res * 1000 / segmentLength);
            }
            return reactionsdictionaryToReturn;
        }


        /// <summary>
        /// Same steps as the Lastfall overload, reading the combination results in LFKErgebnisse
        /// instead.
        /// </summary>
        public static Dictionary<int, double> GetReactionsForEdge(EdgeModel edge, LastfallKombination lfk, AxisType axis)
        {
            Dictionary<int, double> reactionsdictionaryToReturn = new Dictionary<int, double>();
            DataManager dm = DataManager.Instance;
            if (lfk != null && !dm.Output.LFKErgebnisse.ContainsKey(lfk))
                return reactionsdictionaryToReturn;

            List<int> nodeIDs = GetEdgePointIDs(edge);

            var segmentLength = (edge.Length / (edge.SegmentInnerVertices.Count + 1));
            for (int i = 0; i < nodeIDs.Count; i++)
            {
                int nodeID = nodeIDs[i];
                var result = dm.Output.LFKErgebnisse[lfk].OOFEMResult.NodeResults[nodeID];

                double res = 0;
                if (axis == AxisType.Z)
                    res = result.Dof3.Reaction;
                else if (axis == AxisType.X)
                    res = result.Dof4.Reaction;
                else
                    res = result.Dof5.Reaction;

                var node = NodeModel.GetNodeWithID(nodeID);
                if (node != null && node.HasSpring)
                    reactionsdictionaryToReturn.Add(nodeID, res * 1000);
                else if (i == 0 || i == nodeIDs.Count - 1)
                    reactionsdictionaryToReturn.Add(nodeID, res * 1000 / (segmentLength / 2));
                else
                    reactionsdictionaryToReturn.Add(nodeID, res * 1000 / segmentLength);
            }
            return reactionsdictionaryToReturn;
        }

        /// <summary>
        /// Start node, then each inner vertex, then end node. An inner vertex contributes its ID
        /// plus one, so it indexes the same result table as the user nodes. A null edge gives an
        /// empty list, and the reaction methods then return empty dictionaries.
        /// </summary>
        public static List<int> GetEdgePointIDs(EdgeModel edge)
        {
            var nodeIDs = new List<int>();
            if (edge != null)
            {
                nodeIDs.Add(edge.StartNode.ID);
                foreach (Vertex vertex in edge.SegmentInnerVertices)
                {
                    nodeIDs.Add(vertex.ID + 1);
                }
                nodeIDs.Add(edge.EndNode.ID);
            }
            return nodeIDs;
        }

        /// <summary>
        /// Returns 0 for any argument that is not a Lastfall or a LastfallKombination.
        /// </summary>
        public static double GetReactionForNode(NodeModel node, object lastfallOrLfk, AxisType axis)
        {
            if (lastfallOrLfk is Lastfall)
            {
                Lastfall lastfall = (Lastfall)lastfallOrLfk;
                return GetReactionForNode(node, lastfall, axis);
            }
            else if (lastfallOrLfk is LastfallKombination)
            {
                LastfallKombination lastfallKombination = (LastfallKombination)lastfallOrLfk;
                return GetReactionForNode(node, lastfallKombination, axis);
            }
            else
                return 0;
        }


        /// <summary>
        /// Unlike edge reactions, a node reaction is the raw degree-of-freedom reaction times 1000,
        /// with no division by length. Returns 0 when this load case has no result, and throws
        /// KeyNotFoundException if the node ID is missing from the node results.
        /// </summary>
        public static double GetReactionForNode(NodeModel node, Lastfall lastfall, AxisType axis)
        {
            DataManager dm = DataManager.Instance;
            if (lastfall != null && !dm.Output.LastfallErgebnisse.ContainsKey(lastfall))
                return 0;

            OOFEMNodeResult result = dm.Output.LastfallErgebnisse[lastfall].OOFEMResult.NodeResults[node.ID];
            double reactionForNodeToReturn = 0;
            if (axis == AxisType.Z)
                reactionForNodeToReturn = result.Dof3.Reaction * 1000;
            else if (axis == AxisType.X)
                reactionForNodeToReturn = result.Dof4.Reaction * 1000;
            else
                reactionForNodeToReturn = result.Dof5.Reaction * 1000;
            return reactionForNodeToReturn;
        }

        /// <summary>
        /// Mirror of the Lastfall overload, reading LFKErgebnisse.
        /// </summary>
        public static double GetReactionForNode(NodeModel node, LastfallKombination lfk, AxisType axis)
        {
            DataManager dm = DataManager.Instance;
            if (lfk != null && !dm.Output.LFKErgebnisse.ContainsKey(lfk))
                return 0;

            OOFEMNodeResult result = dm.Output.LFKErgebnisse[lfk].OOFEMResult.NodeResults[node.ID];
            double reactionForNodeToReturn = 0;
            if (axis == AxisType.Z)
                reactionForNodeToReturn = result.Dof3.Reaction * 1000;
            else if (axis == AxisType.X)
                reactionForNodeToReturn = result.Dof4.Reaction * 1000;
            else
                reactionForNodeToReturn = result.Dof5.Reaction * 1000;
            return reactionForNodeToReturn;
        }
    }
}
