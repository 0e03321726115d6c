/*
 * Builds a small slab model, writes it to XML in the save-file order, resets the static
 * registries, reads it back in the same order and writes it again, so equal text plus identity
 * checks prove every value and every link survives. Further tests cover the ID registries, the
 * load case rules for emptiness and self weight, the mapping of old saved load case types, and the
 * outline check and point lookup of surfaces. Each test begins with TestSlab.Reset, because IDs,
 * the master concrete data and the registries are static and shared across tests.
 */
using DataModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Util;
using Xunit;

namespace Pollux.Tests
{
    /// <summary>
    /// xUnit runs classes of the same collection one after another, which these tests need because
    /// they all change the same static model state and culture.
    /// </summary>
    [Collection("Model")]
    public class DataModelTests
    {

        /// <summary>
        /// The new node takes the next free ID from the node registry, so the order of calls
        /// decides the IDs written to XML.
        /// </summary>
        private static NodeModel Node(double x, double y)
        {
            return new NodeModel { X = x, Y = y };
        }

        /// <summary>
        /// Only the two end nodes are set; the edge gets its ID from the edge registry as nodes do.
        /// </summary>
        private static EdgeModel Edge(NodeModel start, NodeModel end)
        {
            return new EdgeModel { StartNode = start, EndNode = end };
        }

        /// <summary>
        /// Writes the model parts in the order of MainViewModel.SerializeToXML.
        /// </summary>
        private static XElement Save(List<SpringModel> nodeSprings, List<SpringModel> edgeSprings, List<BeamModel> beams, List<NodeModel> nodes, List<EdgeModel> edges,
            List<HoleModel> holes, List<SurfaceModel> surfaces, List<Lastfall> lastfälle, List<LastfallKombination> kombinationen)
        {
            // Later lists refer to items of earlier ones (node to spring, edge to beam or spring,
            // surface to edges, loads to nodes, edges and surfaces, combinations to load cases),
            // and the loader below reads them back in this same order.
            return new XElement("PolluxSaveFile",
                new XElement("NodeSprings", nodeSprings.Select(s => s.SerializeToXML())),
                new XElement("EdgeSprings", edgeSprings.Select(s => s.SerializeToXML())),
                new XElement("Beams", beams.Select(b => b.SerializeToXML())),
                new XElement("UserNodes", nodes.Select(n => n.SerializeToXML())),
                new XElement("UserEdges", edges.Select(e => e.SerializeToXML())),
                new XElement("Holes", holes.Select(h => h.SerializeToXML())),
                new XElement("Surfaces", surfaces.Select(s => s.SerializeToXML())),
                new XElement("Lastfälle", lastfälle.Select(l => l.SerializeToXML())),
                new XElement("Lastfallkombinationen", kombinationen.Select(k => k.SerializeToXML())));
        }

        /// <summary>
        /// Elements keeps document order, so index i of the result is the i-th saved item, which
        /// the Assert.Same checks rely on; a missing list element makes root.Element return null
        /// and the call throw.
        /// </summary>
        private static List<T> Load<T>(XElement root, string list, string item, Func<XElement, T> load)
        {
            return root.Element(list).Elements(item).Select(load).ToList();
        }

        [Fact]
        public void SaveAndLoad_GivesBackTheSameModel()
        {
            // Starts the registries empty so the IDs written below come from a known state.
            TestSlab.Reset();
            // Kept here and put back in finally, so a failing assert does not leave de-DE in place
            // for other tests.
            CultureInfo culture = Globals.CurrentCulture;
            // de-DE writes a comma as decimal separator, so fractional values such as 10.5 and
            // 30.5 check that saving and loading agree under a non-invariant culture.
            Globals.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var nodeSpring = new SpringModel { StiffnessFz = 10.5, StiffnessMx = 2, StiffnessMy = 3 };
                var edgeSpring = new SpringModel { Name = "Randfeder", StiffnessFz = 5.25 };
                var beam = new BeamModel { A = 1800, Iy = 540000, BeamWidth = 30, BeamHeight = 60, PlateWidth = 100, PlateHeight = 20, BeamType = BeamType.UZ,
                    BeamInputMode = BeamInputMode.Graphical, BeamConcreteClass = Betonfestigkeiten.GetConcreteclassByName(Betonfestigkeiten.ConcreteClassDictionary.Keys.Last()) };
                // A 4 by 3.5 rectangle, corners in order n1 to n4.
                NodeModel n1 = Node(0, 0), n2 = Node(4, 0), n3 = Node(4, 3.5), n4 = Node(0, 3.5);
                n1.CurrentLager.Dw = true;
                n1.CurrentLager.Ru = true;
                n2.CurrentLager.Dw = true;
                n3.Spring = nodeSpring;
                // The four edges run n1→n2→n3→n4→n1, a closed loop that IsClosed reports as OK
                // after loading.
                EdgeModel e1 = Edge(n1, n2), e2 = Edge(n2, n3), e3 = Edge(n3, n4), e4 = Edge(n4, n1);
                e1.CurrentLager.Rv = true;
                e2.BeamOrSpring = edgeSpring;
                e3.BeamOrSpring = beam;
                // After loading, the master surface's settings are the static
                // SurfaceModel.MasterBetonDaten object, so this thickness of 25 is shared master
                // data.
                var master = new SurfaceModel { IsMasterSurface = true };
                master.CustomConcreteSettings.Thickness = 25;
                var surface = new SurfaceModel { SurfaceName = "Balkon" };
                foreach (EdgeModel edge in new[] { e1, e2, e3, e4 })
                    surface.SurfaceEdges.Add(edge);
                surface.CustomConcreteSettings.Thickness = 30.5;
                surface.CustomConcreteSettings.d_x_u = 4.5;
                var hole = new HoleModel(1.5, 2.25);
                var eigengewicht = new Lastfall { Name = "Eigengewicht", HatEigenlast = true, IstMasterlastfall = true };
                eigengewicht.PointLoads.Add(new Punktlast { Node = n3, Dw = 12.5 });
                eigengewicht.EdgeLoads.Add(new Linienlast { Edge = e2, Dw = 3.25, Ru = 1 });
                var schnee = new Lastfall { Name = "Schnee", LastfallArt = LastfallArten.Schneelast };
                schnee.BodyLoads.Add(new Flächenlast { Surface = surface, Dw = 1.75 });
                var kombination = new LastfallKombination { Name = "GZT" };
                kombination.LastfälleMitFaktor.Add(new LastfallMitFaktor { CurrentLastfall = eigengewicht, Sicherheitsfaktor = 1.2 });
                // No factor is set, so the saved and reloaded default factor must match as well.
                kombination.LastfälleMitFaktor.Add(new LastfallMitFaktor { CurrentLastfall = schnee });
                // Turned into text once; the comparison after loading is on this string, so
                // attribute and element order count too.
                string saved = Save(new List<SpringModel> { nodeSpring }, new List<SpringModel> { edgeSpring }, new List<BeamModel> { beam }, new List<NodeModel> { n1, n2, n3, n4 },
                    new List<EdgeModel> { e1, e2, e3, e4 }, new List<HoleModel> { hole }, new List<SurfaceModel> { master, surface },
                    new List<Lastfall> { eigengewicht, schnee }, new List<LastfallKombination> { kombination }).ToString();

                // Clears the registries again, so the loaded objects can take the saved IDs;
                // setting an ID another living object holds throws, as the registry test shows.
                TestSlab.Reset();
                // Loaded in the order and with the relinking of MainViewModel.DeserializeFromXML.
                XElement root = XElement.Parse(saved);
                // Node and edge springs share the element name Spring and are told apart only by
                // their parent list.
                var nodeSprings = Load(root, "NodeSprings", "Spring", x => { var s = new SpringModel(); s.DeserializeFromXML(x); return s; });
                var edgeSprings = Load(root, "EdgeSprings", "Spring", x => { var s = new SpringModel(); s.DeserializeFromXML(x); return s; });
                var beams = Load(root, "Beams", "Beam", x => { var b = new BeamModel(); b.DeserializeFromXML(x); return b; });
                var nodes = Load(root, "UserNodes", "Node", x => { var n = new NodeModel(); n.DeserializeFromXML(x); return n; });
                var edges = Load(root, "UserEdges", "Edge", x => { var e = new EdgeModel(); e.DeserializeFromXML(x); return e; });
                var holes = Load(root, "Holes", "Hole", x => { var h = new HoleModel(); h.DeserializeFromXML(x); return h; });
                var surfaces = Load(root, "Surfaces", "Surface", x => { var s = new SurfaceModel(); s.DeserializeFromXML(x); return s; });
                // Point and edge loads come back with only their saved IDs, so they are linked to
                // the loaded nodes and edges here; body loads and combination entries are not
                // relinked here, and the asserts below show DeserializeFromXML finds them itself.
                var lastfälle = Load(root, "Lastfälle", "Lastfall", x =>
                {
                    var l = new Lastfall();
                    l.DeserializeFromXML(x);
                    foreach (Punktlast pointLoad in l.PointLoads)
                        pointLoad.Node = NodeModel.GetNodeWithID(pointLoad.NodeID);
                    foreach (Linienlast edgeLoad in l.EdgeLoads)
                        edgeLoad.Edge = EdgeModel.GetEdgeWithID(edgeLoad.EdgeID);
                    return l;
                });
                var kombinationen = Load(root, "Lastfallkombinationen", "Lastfallkombination", x => { var k = new LastfallKombination(); k.DeserializeFromXML(x); return k; });

                // Saving what was loaded gives the same text, so every value came back.
                Assert.Equal(saved, Save(nodeSprings, edgeSprings, beams, nodes, edges, holes, surfaces, lastfälle, kombinationen).ToString());
                // Assert.Same checks identity: links must point at the loaded instances in these
                // lists, not at equal copies.
                Assert.Same(nodeSprings[0], nodes[2].Spring);
                Assert.Same(edgeSprings[0], edges[1].BeamOrSpring);
                Assert.Same(beams[0], edges[2].BeamOrSpring);
                // Index 2 is e3, so surface edges keep their saved order.
                Assert.Same(edges[2], surfaces[1].SurfaceEdges[2]);
                Assert.Equal(SurfaceModel.SurfaceCheckResult.OK, surfaces[1].IsClosed);
                // The loaded master surface is bound to the shared static master data again rather
                // than to a copy of it.
                Assert.Same(SurfaceModel.MasterBetonDaten, surfaces[0].CustomConcreteSettings);
                Assert.Same(nodes[2], lastfälle[0].PointLoads[0].Node);
                Assert.Same(edges[1], lastfälle[0].EdgeLoads[0].Edge);
                Assert.Same(surfaces[1], lastfälle[1].BodyLoads[0].Surface);
                Assert.Same(lastfälle[1], kombinationen[0].LastfälleMitFaktor[1].CurrentLastfall);
            }
            finally
            {
                Globals.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Two objects are made; moving the second onto the first's ID must throw, then moving it
        /// to 7 must push the counter on, so the next new object gets 8.
        /// </summary>
        private static void AssertRegistry<T>(Func<T> create, Func<T, int> getId, Action<T, int> setId)
        {
            T first = create();
            T second = create();
            // ThrowsAny accepts any exception type, so the registry may signal the clash with any
            // exception.
            Assert.ThrowsAny<Exception>(() => setId(second, getId(first)));
            setId(second, 7);
            Assert.Equal(8, getId(create()));
        }

        [Fact]
        public void Registries_RejectAUsedIDAndContinuePastASetID()
        {
            TestSlab.Reset();
            AssertRegistry(() => new NodeModel(), n => n.ID, (n, id) => n.ID = id);
            AssertRegistry(() => new EdgeModel(), e => e.ID, (e, id) => e.ID = id);
            AssertRegistry(() => new SpringModel(), s => s.ID, (s, id) => s.ID = id);
            AssertRegistry(() => new BeamModel(), b => b.ID, (b, id) => b.ID = id);
            AssertRegistry(() => new HoleModel(), h => h.ID, (h, id) => h.ID = id);
            AssertRegistry(() => new SurfaceModel(), s => s.ID, (s, id) => s.ID = id);
            AssertRegistry(() => new Lastfall(), l => l.ID, (l, id) => l.ID = id);
            AssertRegistry(() => new LastfallKombination(), k => k.ID, (k, id) => k.ID = id);
            // The moved node is found under its new ID 7; an ID with no node, here 2, gives null
            // rather than throwing.
            Assert.Equal(7, NodeModel.GetNodeWithID(7).ID);
            Assert.Null(NodeModel.GetNodeWithID(2));
        }

        [Fact]
        public void Lastfall_MasterIsNeverEmptyAndOnlyPermanentCasesCarrySelfWeight()
        {
            TestSlab.Reset();
            var lastfall = new Lastfall();
            // A new load case with no loads counts as empty.
            Assert.True(lastfall.IsEmpty());
            lastfall.IstMasterlastfall = true;
            // The master flag alone makes the case non-empty, even with no loads.
            Assert.False(lastfall.IsEmpty());

            // A new load case defaults to the permanent type Ständige_Last.
            Assert.Equal(LastfallArten.Ständige_Last, lastfall.LastfallArt);
            lastfall.HatEigenlast = true;
            Assert.True(lastfall.HatEigenlast);
            lastfall.LastfallArt = LastfallArten.Sonstige;
            // Switching to Sonstige makes HatEigenlast read false although true was set, so the
            // type governs it.
            Assert.False(lastfall.HatEigenlast);
            lastfall.HatEigenlast = false;
            lastfall.LastfallArt = LastfallArten.Ständige_Last;
            // Back on Ständige_Last it reads true again, even though false was set while the case
            // was Sonstige.
            Assert.True(lastfall.HatEigenlast);
        }

        /// <summary>
        /// Two old saved names map to their current types, and an unknown name, here Windlast,
        /// falls back to Sonstige.
        /// </summary>
        [Theory]
        [InlineData("Schnee_Eislast", LastfallArten.Schneelast)]
        [InlineData("Temperaturlast", LastfallArten.Temperatureinwirkung)]
        [InlineData("Windlast", LastfallArten.Sonstige)]
        public void Lastfall_MapsOldOrUnknownSavedTypes(string typ, LastfallArten expected)
        {
            TestSlab.Reset();
            var lastfall = new Lastfall();
            // The element holds only Typ, so deserializing must cope with every other child being
            // absent.
            lastfall.DeserializeFromXML(new XElement("Lastfall", new XElement("Typ", typ)));
            Assert.Equal(expected, lastfall.LastfallArt);
        }

        [Fact]
        public void Surface_OutlineCheckAndPointLookup()
        {
            TestSlab.Reset();
            // A 2 by 2 square a-b-c-d plus a node at (5,5) outside it.
            NodeModel a = Node(0, 0), b = Node(2, 0), c = Node(2, 2), d = Node(0, 2), far = Node(5, 5);
            var surface = new SurfaceModel();
            surface.SurfaceEdges.Add(Edge(a, b));
            surface.SurfaceEdges.Add(Edge(b, c));
            // The chain a-b-c does not return to a, so the outline is open.
            Assert.Equal(SurfaceModel.SurfaceCheckResult.SurfaceOpened, surface.IsClosed);
            surface.SurfaceEdges.Add(Edge(c, d));
            surface.SurfaceEdges.Add(Edge(d, a));
            Assert.Equal(SurfaceModel.SurfaceCheckResult.OK, surface.IsClosed);
            var master = new SurfaceModel { IsMasterSurface = true };
            // (1, 0.5) lies inside the square, so that surface is found; (3, 1) lies right of it
            // and gives null.
            Assert.Same(surface, new SurfaceHelper().GetPolygonForPoint(new Point(1, 0.5)));
            Assert.Null(new SurfaceHelper().GetPolygonForPoint(new Point(3, 1)));

            EdgeModel branch = Edge(c, far);
            surface.SurfaceEdges.Add(branch);
            // A third edge at c makes a branch in the outline, reported as split.
            Assert.Equal(SurfaceModel.SurfaceCheckResult.ElementSplitted, surface.IsClosed);
            surface.SurfaceEdges.Remove(branch);
            surface.SurfaceEdges.Add(Edge(far, Node(6, 5)));
            // far to (6,5) touches no other edge of the loop, so it is reported as orphaned.
            Assert.Equal(SurfaceModel.SurfaceCheckResult.ElementOrphaned, surface.IsClosed);
        }
    }
}
