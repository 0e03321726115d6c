using CentralDataManager;
using DataModel;
using System;
using System.Linq;
using System.Windows;
using Util;
using Xunit;

namespace Pollux.Tests
{
    /// <summary>
    /// The calculation as MainViewModel starts it (TestSlab.Calculate), with the mesher and solver
    /// stand-ins. Results are in display units: kN, kNm, mm, cm².
    /// </summary>
    [Collection("Model")]
    public class CalculationTests
    {
        private const double TotalLoad = TestSlab.Load * TestSlab.Span * TestSlab.Width;

        private static DataOutput Output { get { return TestSlab.Output; } }

        /// <summary>
        /// Solver element number of the element that contains the point.
        /// </summary>
        private static int ElementAt(double x, double y)
        {
            return Output.TriangleResult.CurrentTriangles.Values.First(t => HelperMethods.IsPointInTriangle(new Point(x, y), t.P0, t.P1, t.P2)).ID + 1;
        }

        /// <summary>
        /// Integral of the line reactions [kN/m] CDUtil gives along the edge; end nodes carry half a
        /// segment.
        /// </summary>
        private static double EdgeReaction(EdgeModel edge, Lastfall lastfall)
        {
            var values = CDUtil.GetReactionsForEdge(edge, lastfall, AxisType.Z).Values.ToList();
            double segment = edge.Length / (edge.SegmentInnerVertices.Count + 1);
            return values.Select((v, i) => v * (i == 0 || i == values.Count - 1 ? segment / 2 : segment)).Sum();
        }

        [Fact]
        public void OneWaySlab_ReactionsCarryTheLoad_MidspanMomentIsQL2Over8_DeflectionHasTheLoadsSign()
        {
            var slab = TestSlab.Build();

            Assert.True(TestSlab.Calculate());

            // Reactions act against the load.
            Assert.Equal(-TotalLoad, EdgeReaction(slab.Edges[1], slab.Lastfall) + EdgeReaction(slab.Edges[3], slab.Lastfall), 1);
            var mitte = Output.LastfallErgebnisse[slab.Lastfall].FEResult.FEElementResults[ElementAt(2, 3)];
            double qL2durch8 = TestSlab.Load * TestSlab.Span * TestSlab.Span / 8;
            Assert.InRange(mitte.mxx, 0.93 * qL2durch8, 1.07 * qL2durch8);
            // 5qL⁴/384D in mm, D = E t³/12(1 - ν²) with E = 31000 MPa (C25/30), t = 0.2 m
            double d = 31000 * Math.Pow(0.2, 3) / 12 / (1 - 0.2 * 0.2);
            double w = 5 * TestSlab.Load / 1000 * Math.Pow(TestSlab.Span, 4) / (384 * d) * 1000;
            Assert.InRange(mitte.Verformung, 0.9 * w, 1.1 * w);
        }

        [Fact]
        public void Combination_FactorsTheLoadCase_DesignsBottomReinforcementAtMidspanAndNoneOnTop()
        {
            var slab = TestSlab.Build();

            Assert.True(TestSlab.Calculate());

            int mitte = ElementAt(2, 3);
            var lastfall = Output.LastfallErgebnisse[slab.Lastfall].FEResult.FEElementResults[mitte];
            var kombination = Output.LFKErgebnisse[slab.Kombination].FEResult.FEElementResults[mitte];
            Assert.Equal(TestSlab.Factor * lastfall.mxx, kombination.mxx, 6);
            // As ≈ mEd / (0.9 d fyd), d = 17 cm, fyd = 500/1.15 MPa, in cm²/m
            double asSchaetzung = kombination.mxx / 1000 / (0.9 * 0.17 * 500 / 1.15) * 10000;
            Assert.InRange(kombination.As_u_x_zug, 0.85 * asSchaetzung, 1.15 * asSchaetzung);
            Assert.Equal(0, kombination.As_o_x_zug);
            Assert.Equal(0, kombination.As_o_y_zug);
        }

        [Fact]
        public void HeavyPlate_BothDirectionsNeedCompressionSteel_EachCarriesItsOwnExcessMoment_CompressionAreaAddedOnce()
        {
            var slab = TestSlab.Build();
            // A 4 x 4.4 m plate on four line bearings: at its centre both design moments lie
            // between 0.30 and 0.38 of d² fcd.
            slab.Nodes[2].Y = slab.Nodes[3].Y = 4.4;
            slab.Edges[0].CurrentLager.Dw = true;
            slab.Edges[2].CurrentLager.Dw = true;
            slab.Lastfall.BodyLoads[0].Dw = 160;

            Assert.True(TestSlab.Calculate());

            var mitte = Output.LFKErgebnisse[slab.Kombination].FEResult.FEElementResults[ElementAt(2, 2.2)];
            // As = (0.3643 d fcd + (m - 0.296 d² fcd) / (d - d2)) / fyd in cm²/m for the design
            // moment m = m_xx or m_yy plus |m_xy| [MNm/m]; d = 17 cm, d2 = 3 cm, C25/30.
            double d = 0.17, fcd = 25 / 1.5, fyd = 500 / 1.15;
            Func<double, double> bemessung = m => 10000 * (0.3643 * d * fcd + ((m + Math.Abs(mitte.mxy)) / 1000 - 0.296 * d * d * fcd) / (d - 0.03)) / fyd;
            Assert.Equal(bemessung(mitte.mxx), mitte.As_u_x_zug, 1e-6);
            Assert.Equal(bemessung(mitte.myy), mitte.As_u_y_zug, 1e-6);
            // The top face has no moment: its tension areas are its compression areas, once.
            Assert.True(mitte.As_o_x_druck > 0 && mitte.As_o_y_druck > 0);
            Assert.Equal(mitte.As_o_x_druck, mitte.As_o_x_zug, 1e-9);
            Assert.Equal(mitte.As_o_y_druck, mitte.As_o_y_zug, 1e-9);
        }

        [Fact]
        public void BeamOnEdge_ShorterThanTheSplitLength_GivesBeamChartValuesWithSaggingAtMidspan()
        {
            var slab = TestSlab.Build();
            var balken = new BeamModel { A = 30 * 60, Iy = 30 * 60 * 60 * 60 / 12.0, BeamWidth = 30, BeamHeight = 60, BewehrungsabstandUnten = 10, BeamConcreteClass = Betonfestigkeiten.GetConcreteclassByName("C2530") };
            TestSlab.Input.Beams.Add(balken);
            slab.Edges[0].BeamOrSpring = balken;

            // The 4 m beam edge is shorter than a split length of 5 m: it is halved, two Beam3d
            // elements with five values each; charted are values 1, 6 and 10, at 0, 2 and 4 m.
            Assert.True(TestSlab.Calculate(5));

            var chart = CDUtil.GetBeamResultForBeam(slab.Edges[0], slab.Kombination);
            Assert.Equal(3, chart.MyBeamChartValues.Count);
            Assert.Equal(new[] { "0", "2", "4" }, chart.XAxisLabels);
            // Value 6 is the start of the second element, at midspan: sagging is negative, and so is
            // its bottom reinforcement.
            Assert.True(chart.MyBeamChartValues[1] < 0);
            Assert.Equal(chart.MyBeamChartValues.Min(), chart.MyBeamChartValues[1]);
            Assert.True(chart.AsmainBeamChartValues[1] < 0);
            // Sagging is designed with the bottom layer's depth d = 60 - 10 cm: the lever arm
            // |My| / (As fyd) lies between 0.8 d and d.
            double hebelarm = Math.Abs(chart.MyBeamChartValues[1]) / 1000 / (-chart.AsmainBeamChartValues[1] / 10000 * 500 / 1.15);
            Assert.InRange(hebelarm, 0.8 * 0.5, 0.5);
        }

        [Fact]
        public void NarrowBeamUnderALineLoad_CompressionRangeKeepsItsLeverArm_StrutFailureStaysUnderMinimumReinforcement()
        {
            var slab = TestSlab.Build();
            TestSlab.Input.VerwendeMindestbewehrungBalken = true;
            var balken = new BeamModel { A = 10 * 60, Iy = 10 * 60 * 60 * 60 / 12.0, BeamWidth = 10, BeamHeight = 60, BeamConcreteClass = Betonfestigkeiten.GetConcreteclassByName("C2530") };
            TestSlab.Input.Beams.Add(balken);
            slab.Edges[0].BeamOrSpring = balken;
            slab.Lastfall.EdgeLoads.Add(new Linienlast { Edge = slab.Edges[0], Dw = 260 });

            Assert.True(TestSlab.Calculate());

            var werte = Output.LFKErgebnisse[slab.Kombination].FEResult.FEBeamResults[slab.Edges[0].ID].Results;
            // The shear at the supports exceeds the strut resistance: -1 stays.
            Assert.Equal(-1, werte.First().Asw);
            Assert.Equal(-1, werte.Last().Asw);
            // Where compression steel is needed (0.30 <= |My| / (b d² fcd) < 0.38, d = 55 cm), the
            // excess moment is carried at d - d2 = 50 cm: the lever arm |My| / (As fyd) lies
            // between 0.8 d and d - d2.
            var druckbereich = werte.Where(w => !double.IsNaN(w.As_main) && Math.Abs(w.My) / (0.1 * 0.55 * 0.55 * 25 / 1.5) >= 0.30).ToList();
            Assert.NotEmpty(druckbereich);
            Assert.All(druckbereich, w => Assert.InRange(Math.Abs(w.My) / (w.As_main / 10000 * 500 / 1.15), 0.8 * 0.55, 0.5));
        }

        [Fact]
        public void SlabOnNodeSprings_SpringReactionsCarryTheLoad()
        {
            var slab = TestSlab.Build();
            slab.Edges[1].CurrentLager.Dw = false;
            slab.Edges[3].CurrentLager.Dw = false;
            foreach (NodeModel node in slab.Nodes)
            {
                node.Spring = new SpringModel { StiffnessFz = 100 };
            }

            Assert.True(TestSlab.Calculate());

            var reaktionen = slab.Nodes.Select(n => CDUtil.GetReactionForNode(n, slab.Lastfall, AxisType.Z)).ToList();
            Assert.Equal(-TotalLoad, reaktionen.Sum(), 1);
            Assert.All(reaktionen, r => Assert.Equal(-TotalLoad / 4, r, 1));
        }

        [Fact]
        public void SlabOnEdgeSprings_CornerNodesGetTheSharesOfBothEdges()
        {
            var slab = TestSlab.Build();
            slab.Edges[1].CurrentLager.Dw = false;
            slab.Edges[3].CurrentLager.Dw = false;
            foreach (EdgeModel edge in slab.Edges)
            {
                edge.BeamOrSpring = new SpringModel { StiffnessFz = 1 };
            }

            Assert.True(TestSlab.Calculate());

            // Springs this soft let the slab settle almost as a rigid body, so each node's reaction
            // follows its spring: a corner has half a segment of each of its two edges, as much as
            // the inner node beside it. The combination is calculated after the load case.
            var knoten = Output.LFKErgebnisse[slab.Kombination].OOFEMResult.NodeResults;
            var reaktionen = CDUtil.GetEdgePointIDs(slab.Edges[0]).Select(id => knoten[id].Dof3.Reaction).ToList();
            Assert.InRange(reaktionen[0] / reaktionen[1], 0.9, 1.1);
            Assert.InRange(reaktionen.Last() / reaktionen[reaktionen.Count - 2], 0.9, 1.1);
        }

        [Fact]
        public void FoundationSlab_WinklerSubsoil_GivesSigmaZUnderTheLoad()
        {
            var slab = TestSlab.Build();
            slab.Edges[1].CurrentLager.Dw = false;
            slab.Edges[3].CurrentLager.Dw = false;
            TestSlab.Input.IstBodenplatte = true;

            Assert.True(TestSlab.Calculate());

            // A uniform load on a free slab on Winkler springs settles evenly: σz = q everywhere.
            var elemente = Output.LastfallErgebnisse[slab.Lastfall].FEResult.FEElementResults.Values.ToList();
            Assert.Equal(Output.TriangleResult.CurrentTriangles.Count, elemente.Count);
            Assert.All(elemente, e => Assert.Equal(TestSlab.Load, e.sigma_z, 3));
        }

        [Fact]
        public void LoadsWithoutNodeOrSurface_AreSkipped_TheRestIsCalculated()
        {
            var slab = TestSlab.Build();
            slab.Lastfall.PointLoads.Add(new Punktlast { Node = null, Dw = 50 });
            slab.Lastfall.BodyLoads.Add(new Flächenlast { Surface = null, Dw = 50 });

            Assert.True(TestSlab.Calculate());

            var knoten = Output.LastfallErgebnisse[slab.Lastfall].OOFEMResult.NodeResults.Values;
            Assert.Equal(-TotalLoad, knoten.Sum(n => n.Dof3.Reaction) * 1000, 1);
        }

        [Fact]
        public void SmoothedMesh_KeepsEveryInputVertex_NoTriangleTurnsOver()
        {
            var slab = TestSlab.Build();
            var innen = TestSlab.Node(1.3, 2.7);

            Assert.True(TestSlab.Calculate());

            // Nodes and the equally spaced split points of the edges stay where they were put.
            var input = slab.Nodes.Append(innen).Select(n => new Point(n.X, n.Y)).Concat(slab.Edges.SelectMany(e => Enumerable.Range(1, e.SegmentInnerVertices.Count)
                .Select(i => new Point(e.StartNode.X, e.StartNode.Y) + new System.Windows.Vector(e.EndNode.X - e.StartNode.X, e.EndNode.Y - e.StartNode.Y) * i / (e.SegmentInnerVertices.Count + 1)))).ToList();
            var mesh = Output.TriangleResult.CurrentMesh;
            Assert.All(input, p => Assert.Contains(mesh.Vertices, v => Math.Abs(v.X - p.X) < 1e-9 && Math.Abs(v.Y - p.Y) < 1e-9));
            Assert.True(mesh.Vertices.Count > input.Count);
            var areas = Output.TriangleResult.CurrentTriangles.Values.Select(t => System.Windows.Vector.CrossProduct(t.P1 - t.P0, t.P2 - t.P0) / 2).ToList();
            Assert.All(areas, a => Assert.True(a > 0));
            Assert.Equal(TestSlab.Span * TestSlab.Width, areas.Sum(), 9);
        }
    }
}
