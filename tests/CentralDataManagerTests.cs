/*
 * Tests how DataManager's editing operations and ModelCleaner change the shared
 * DataManager.Instance.Input. Each test calls TestSlab.Reset first, then builds a small model.
 * TestSlab.Node adds nodes, and the assertions rely on each one landing in Input.UserNodes. The
 * local helpers register edges and load cases directly in the input lists. After one operation
 * runs, the test checks the node, edge and load lists and the identity of what they reference.
 */
using CentralDataManager;
using DataModel;
using System.Linq;
using System.Windows;
using Xunit;

namespace Pollux.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one after another; these tests share this collection with
    /// the calculation tests because all of them modify the same singleton.
    /// </summary>
    [Collection("Model")]
    public class CentralDataManagerTests
    {
        private static DataInput Input { get { return DataManager.Instance.Input; } }

        /// <summary>
        /// Adds the edge to UserEdges but not its nodes, so the nodes must already be registered
        /// through TestSlab.Node.
        /// </summary>
        private static EdgeModel Edge(NodeModel start, NodeModel end)
        {
            var edge = new EdgeModel { StartNode = start, EndNode = end };
            Input.UserEdges.Add(edge);
            return edge;
        }

        private static Lastfall NewLastfall()
        {
            var lastfall = new Lastfall();
            Input.Lastfälle.Add(lastfall);
            return lastfall;
        }

        /// <summary>
        /// Runs twice, with one flag driving both the bearing-copy and load-copy arguments, so the
        /// test checks the all-or-nothing cases.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CloneNode_CopiesBearingAndPointLoadsOnlyWhenAsked(bool copy)
        {
            TestSlab.Reset();
            var original = TestSlab.Node(1, 2);
            original.CurrentLager.Dw = true;
            var lastfall = NewLastfall();
            lastfall.PointLoads.Add(new Punktlast { Node = original, Dw = 5, Ru = 1 });

            var clone = DataManager.Instance.CloneNode(original, new Point(3, 4), copy, copy);

            Assert.Contains(clone, Input.UserNodes);
            Assert.Equal(new Point(3, 4), new Point(clone.X, clone.Y));
            Assert.Equal(copy, clone.CurrentLager.Dw);
            var cloneLoads = lastfall.PointLoads.Where(p => p.Node == clone).ToList();
            Assert.Equal(copy ? 1 : 0, cloneLoads.Count);
            if (copy)
                Assert.Equal(new[] { 5.0, 1.0, 0.0 }, new[] { cloneLoads[0].Dw, cloneLoads[0].Ru, cloneLoads[0].Rv });
            // Cloning adds a new load for the clone and leaves the original's load in place.
            Assert.Single(lastfall.PointLoads, p => p.Node == original);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CloneEdge_NewNodesWithoutBearings_EdgeBearingAndLineLoadsOnlyWhenAsked(bool copy)
        {
            TestSlab.Reset();
            var start = TestSlab.Node(0, 0);
            start.CurrentLager.Dw = true;
            var original = Edge(start, TestSlab.Node(2, 0));
            original.CurrentLager.Ru = true;
            var lastfall = NewLastfall();
            lastfall.EdgeLoads.Add(new Linienlast { Edge = original, Dw = 7 });

            DataManager.Instance.CloneEdge(original, new Point(0, 3), new Point(2, 3), copy, copy);

            // The clone is found as the last edge, so CloneEdge must append it.
            var clone = Input.UserEdges.Last();
            // Two nodes from the original edge plus two new ones: the clone gets fresh end nodes
            // even where positions match nothing existing.
            Assert.Equal(4, Input.UserNodes.Count);
            Assert.Equal(new Point(0, 3), new Point(clone.StartNode.X, clone.StartNode.Y));
            Assert.Equal(new Point(2, 3), new Point(clone.EndNode.X, clone.EndNode.Y));
            Assert.False(clone.StartNode.CurrentLager.Dw);
            Assert.Equal(copy, clone.CurrentLager.Ru);
            // SingleOrDefault gives null when the clone has no load, and ?. then compares null
            // against the expected null; it throws if the clone has two loads.
            Assert.Equal(copy ? 7.0 : (double?)null, lastfall.EdgeLoads.SingleOrDefault(l => l.Edge == clone)?.Dw);
        }

        [Fact]
        public void ResetAll_LeavesEmptyInputAndOutput()
        {
            TestSlab.Reset();
            Edge(TestSlab.Node(0, 0), TestSlab.Node(1, 0));
            var lastfall = NewLastfall();
            lastfall.PointLoads.Add(new Punktlast { Node = Input.UserNodes[0], Dw = 1 });
            DataManager.Instance.Output.LastfallErgebnisse.Add(lastfall, new LastfallResult(lastfall));
            Input.ProjectName = "Projekt";
            Input.CurrentFileName = "a.pxs";
            Input.Bettungsmodul = 80;
            DataManager.Instance.Output.ConnectedNodeSpringIDs.Add(5, 1);

            DataManager.Instance.ResetAll();

            Assert.Empty(Input.UserNodes);
            Assert.Empty(Input.UserEdges);
            Assert.Empty(Input.Lastfälle);
            Assert.Equal("", Input.ProjectName);
            Assert.Equal("", Input.CurrentFileName);
            // The reset value is 50, not zero.
            Assert.Equal(50, Input.Bettungsmodul);
            Assert.Empty(DataManager.Instance.Output.ConnectedNodeSpringIDs);
            Assert.Empty(DataManager.Instance.Output.LastfallErgebnisse);
        }

        [Fact]
        public void IsValidSystem_CountsDuplicatePositionsOnce()
        {
            TestSlab.Reset();
            TestSlab.Node(0, 0);
            TestSlab.Node(1, 0);
            TestSlab.Node(1, 0);
            // Three nodes but only two distinct positions, because the duplicate at (1, 0) counts
            // once, so the system is invalid.
            Assert.False(Input.IsValidSystem);

            TestSlab.Node(0, 1);
            // A third distinct position makes it valid.
            Assert.True(Input.IsValidSystem);
        }

        [Fact]
        public void CleanInputModel_MergesNodesAndRemovesInvalidEdgesEmptyLoadsAndUnusedNodes()
        {
            TestSlab.Reset();
            NodeModel a = TestSlab.Node(0, 0), b = TestSlab.Node(4, 0), c = TestSlab.Node(4, 3);
            NodeModel bDuplicate = TestSlab.Node(4, 0);
            bDuplicate.CurrentLager.Dw = true;
            NodeModel unused = TestSlab.Node(9, 9);
            NodeModel pointLoaded = TestSlab.Node(2, 1);
            EdgeModel ab = Edge(a, b), bc = Edge(bDuplicate, c), ca = Edge(c, a);
            EdgeModel acDuplicate = Edge(a, c);
            EdgeModel zeroLength = Edge(b, bDuplicate);
            var surface = new SurfaceModel();
            Input.UserSurfaces.Add(surface);
            foreach (EdgeModel edge in new[] { ab, bc, acDuplicate })
                surface.SurfaceEdges.Add(edge);
            var lastfall = NewLastfall();
            lastfall.EdgeLoads.Add(new Linienlast { Edge = acDuplicate, Dw = 3 });
            lastfall.EdgeLoads.Add(new Linienlast { Edge = ab });
            lastfall.PointLoads.Add(new Punktlast { Node = pointLoaded, Dw = 2 });
            lastfall.PointLoads.Add(new Punktlast { Node = unused });

            // The expected result traced: bDuplicate merges into b, b takes over its bearing, and
            // bc is rewired to start at b. After the merge, zeroLength joins b to itself and is
            // removed. acDuplicate joins the same nodes as ca and is dropped, and its surface
            // entry and load move to ca. The ab load without a value is removed. The unused node
            // goes with its empty load. pointLoaded stays because a load references it.
            new ModelCleaner().CleanInputModel(true, true, true, true);

            Assert.Equal(new[] { a, b, c, pointLoaded }, Input.UserNodes);
            Assert.True(b.CurrentLager.Dw);
            Assert.Equal(new[] { ab, bc, ca }, Input.UserEdges);
            Assert.Same(b, bc.StartNode);
            Assert.Equal(new[] { ab, bc, ca }, surface.SurfaceEdges);
            Assert.Same(ca, lastfall.EdgeLoads.Single().Edge);
            Assert.Equal(3, lastfall.EdgeLoads.Single().Dw);
            Assert.Same(pointLoaded, lastfall.PointLoads.Single().Node);
        }

        [Fact]
        public void CleanInputModel_CleanModelStaysUnchanged()
        {
            TestSlab.Reset();
            NodeModel a = TestSlab.Node(0, 0), b = TestSlab.Node(4, 0), c = TestSlab.Node(4, 3);
            a.CurrentLager.Dw = true;
            var edges = new[] { Edge(a, b), Edge(b, c), Edge(c, a) };
            var lastfall = NewLastfall();
            lastfall.EdgeLoads.Add(new Linienlast { Edge = edges[0], Dw = 3 });

            new ModelCleaner().CleanInputModel(true, true, true, true);

            // A model with nothing to merge or remove keeps its list order, references and
            // bearings.
            Assert.Equal(new[] { a, b, c }, Input.UserNodes);
            Assert.Equal(edges, Input.UserEdges);
            Assert.Same(edges[0], lastfall.EdgeLoads.Single().Edge);
            Assert.True(a.CurrentLager.Dw);
        }
    }
}
