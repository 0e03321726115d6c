using CentralDataManager;
using DataModel;
using FELibrary;

namespace Pollux.Tests
{
    /// <summary>
    /// A slab for the tests: a Span x Width rectangle (nodes (0,0), (4,0), (4,6), (0,6); Edges
    /// bottom, right, top, left) with line bearings (Dw) on the edges x = 0 and x = 4, a master
    /// surface C25/30 of 20 cm, a load case with the surface load Load [kN/m²] and a combination
    /// of it with Factor. Calculate runs the calculation as MainViewModel does.
    /// </summary>
    public class TestSlab
    {
        public const double Span = 4, Width = 6, Load = 10, Factor = 1.35, LinesplitMaxLength = 0.5;

        public NodeModel[] Nodes;
        public EdgeModel[] Edges;
        public SurfaceModel Surface;
        public Lastfall Lastfall;
        public LastfallKombination Kombination;

        public static DataInput Input { get { return DataManager.Instance.Input; } }
        public static DataOutput Output { get { return DataManager.Instance.Output; } }

        /// <summary>
        /// Empties input and output and the static ID registries of the model classes.
        /// </summary>
        public static void Reset()
        {
            DataManager.Instance.ResetAll();
            NodeModel.ResetID();
            EdgeModel.ResetID();
            HoleModel.ResetID();
            SurfaceModel.ResetID();
            SpringModel.ResetID();
            BeamModel.ResetID();
            Lastfall.ResetID();
            LastfallKombination.ResetID();
            SurfaceModel.MasterBetonDaten = new BetonDaten();
        }

        /// <summary>
        /// Resets the input and builds the slab described above.
        /// </summary>
        public static TestSlab Build()
        {
            Reset();
            var slab = new TestSlab();
            slab.Nodes = new[] { Node(0, 0), Node(Span, 0), Node(Span, Width), Node(0, Width) };
            slab.Edges = new EdgeModel[4];
            for (int i = 0; i < 4; i++)
            {
                slab.Edges[i] = new EdgeModel { StartNode = slab.Nodes[i], EndNode = slab.Nodes[(i + 1) % 4] };
                Input.UserEdges.Add(slab.Edges[i]);
            }
            slab.Edges[1].CurrentLager.Dw = true;
            slab.Edges[3].CurrentLager.Dw = true;
            slab.Surface = new SurfaceModel { IsMasterSurface = true, CustomConcreteSettings = new BetonDaten { ConcreteClass = "C2530", Thickness = 20 } };
            Input.UserSurfaces.Add(slab.Surface);
            slab.Lastfall = new Lastfall { Name = "Nutzlast" };
            slab.Lastfall.BodyLoads.Add(new Flächenlast { Surface = slab.Surface, Dw = Load });
            Input.Lastfälle.Add(slab.Lastfall);
            slab.Kombination = new LastfallKombination { Name = "GZT" };
            slab.Kombination.LastfälleMitFaktor.Add(new LastfallMitFaktor { CurrentLastfall = slab.Lastfall, Sicherheitsfaktor = Factor });
            Input.LastfallKombinationen.Add(slab.Kombination);
            return slab;
        }

        public static NodeModel Node(double x, double y)
        {
            var node = new NodeModel { X = x, Y = y };
            Input.UserNodes.Add(node);
            return node;
        }

        /// <summary>
        /// As MainViewModel.CalculateResultNew inside its progress dialog: renumbers the nodes 1..n,
        /// clears the output and runs the FE process (edges split into segments of at most
        /// linesplitMaxLength [m]). False when the FE process reports failure.
        /// </summary>
        public static bool Calculate(double linesplitMaxLength = LinesplitMaxLength)
        {
            int nodeID = 1;
            foreach (NodeModel node in Input.UserNodes)
            {
                node.ID = nodeID++;
            }
            Output.ClearAll();
            return new FEProcessor().ExecuteFEProcess(linesplitMaxLength, Input.TriangleMaxEdgeLength);
        }
    }
}
