// Stand-in for the OOFEM 2.4 solver (oofem_2.4\oofem.exe, started by FELibrary.FEConnector as `-f "<deck>"`).
// Own code written from FEInputCreator (the deck records it writes) and FEParser (the result layout it reads):
// a linear static solver for plate triangles, Winkler subsoil, node springs and 3D beams, units MN and m.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace OofemStandIn
{
    /// <summary>
    /// A deck the stand-in cannot read or solve; Main writes the message to stderr and exits with 1.
    /// </summary>
    class DeckException : Exception
    {
        public DeckException(string message) : base(message) { }
    }

    /// <summary>
    /// One deck record: keyword, number and the keyword/value tokens after the number. Keywords are
    /// matched case-insensitively, arrays are written as `keyword n v1 .. vn`.
    /// </summary>
    class Record
    {
        public string Type;
        public int Id;
        public string[] Tokens;

        public Record(string line)
        {
            string[] tok = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            Type = tok[0].ToLowerInvariant();
            if (tok.Length < 2 || !int.TryParse(tok[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out Id))
                throw new DeckException("record without number: " + line);
            Tokens = tok.Skip(2).ToArray();
        }

        int Find(string key)
        {
            for (int i = 0; i < Tokens.Length - 1; i++)
                if (string.Equals(Tokens[i], key, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        public static double Parse(string s)
        {
            double v;
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                throw new DeckException("not a number: '" + s + "'");
            return v;
        }

        public double? Opt(string key)
        {
            int i = Find(key);
            return i < 0 ? (double?)null : Parse(Tokens[i + 1]);
        }

        public double Req(string key)
        {
            double? v = Opt(key);
            if (v == null)
                throw new DeckException($"{Type} {Id}: keyword '{key}' missing");
            return v.Value;
        }

        public double[] Arr(string key, bool required = false)
        {
            int i = Find(key);
            if (i < 0 && required)
                throw new DeckException($"{Type} {Id}: keyword '{key}' missing");
            if (i < 0)
                return null;
            int n = (int)Parse(Tokens[i + 1]);
            if (i + 2 + n > Tokens.Length)
                throw new DeckException($"{Type} {Id}: array '{key}' too short");
            return Tokens.Skip(i + 2).Take(n).Select(Parse).ToArray();
        }

        public int[] Ints(string key) => Arr(key)?.Select(v => (int)v).ToArray();
    }

    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                int f = Array.IndexOf(args, "-f");
                if (f < 0 || f + 1 >= args.Length)
                    throw new DeckException("usage: oofem -f <input deck>");
                Model model = new Model(args[f + 1]);
                // This stub solves one step only and ignores any nsteps on the problem line,
                // unlike OOFEM's LinearStatic, which solves each step the problem line asks for.
                model.Solve();
                model.Write();
                Console.WriteLine("Analysis finished, results written to " + model.OutputPath);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("oofem (stand-in): " + (ex is DeckException || ex is IOException ? ex.Message : ex.ToString()));
                return 1;
            }
        }
    }

    /// <summary>
    /// The domain of one deck: reads it, assembles and solves K u = f, writes the result file.
    /// </summary>
    class Model
    {
        public string OutputPath;
        string inputPath;
        string[] headerLines;
        Dictionary<string, int> sizes = new Dictionary<string, int>();
        List<Node> nodes = new List<Node>();
        Dictionary<int, Node> nodeMap = new Dictionary<int, Node>();
        List<Element> elements = new List<Element>();
        Dictionary<int, Record> crossSections = new Dictionary<int, Record>();
        Dictionary<int, Record> materials = new Dictionary<int, Record>();
        Dictionary<int, Record> conditions = new Dictionary<int, Record>();
        Dictionary<int, double> timeFunctions = new Dictionary<int, double>();
        List<Dof> equations = new List<Dof>();
        long skylineSize;

        public Model(string path)
        {
            inputPath = path;
            string[] lines = File.ReadAllText(path).Split('\n').Select(l => l.Trim()).ToArray();
            List<string> content = lines.Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
            if (content.Count < 6)
                throw new DeckException("deck has less than six lines");
            OutputPath = content[0];
            headerLines = content.Take(5).ToArray();
            // Only a LinearStatic problem line is accepted here; OOFEM itself also runs other
            // problem types, such as NonLinearStatic, which this stub rejects with a
            // DeckException.
            if (!content[2].StartsWith("LinearStatic", StringComparison.OrdinalIgnoreCase))
                throw new DeckException("only LinearStatic is supported: " + content[2]);
            // Only the 2dMindlinPlate domain type is accepted, while OOFEM also offers other
            // domain types, such as 3d or 2dPlaneStress.
            if (!content[3].EndsWith("2dMindlinPlate", StringComparison.OrdinalIgnoreCase))
                throw new DeckException("only domain 2dMindlinPlate is supported: " + content[3]);
            string[] size = content[5].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i + 1 < size.Length; i += 2)
                sizes[size[i].ToLowerInvariant()] = (int)Record.Parse(size[i + 1]);

            List<Record> elementRecords = new List<Record>();
            foreach (string line in content.Skip(6))
            {
                Record r = new Record(line);
                switch (r.Type)
                {
                    case "node":
                        Node n = new Node(r);
                        if (nodeMap.ContainsKey(n.Label))
                            throw new DeckException("node " + n.Label + " defined twice");
                        nodes.Add(n);
                        nodeMap.Add(n.Label, n);
                        break;
                    case "cctplate":
                    case "tria1platesubsoil":
                    case "spring":
                    case "beam3d":
                        elementRecords.Add(r);
                        break;
                    case "simplecs":
                        Add(crossSections, r);
                        break;
                    case "isole":
                    case "winklerpasternak":
                        Add(materials, r);
                        break;
                    case "deadweight":
                    case "nodalload":
                    case "boundarycondition":
                        Add(conditions, r);
                        break;
                    case "constantfunction":
                        // Only constant load-time functions are read here; OOFEM also provides
                        // others, such as PiecewiseLinFunction, which this stub rejects as unknown
                        // records.
                        timeFunctions.Add(r.Id, r.Req("f(t)"));
                        break;
                    // Any record type outside the short list above ends the run in this stub,
                    // while OOFEM knows many more element, material, load and time-function
                    // records.
                    default:
                        throw new DeckException("unknown record: " + line);
                }
            }
            Check("ndofman", nodes.Count);
            Check("nelem", elementRecords.Count);
            Check("ncrosssect", crossSections.Count);
            Check("nmat", materials.Count);
            Check("nbc", conditions.Count);
            Check("nltf", timeFunctions.Count);

            foreach (Record r in elementRecords.OrderBy(r => r.Id))
                elements.Add(CreateElement(r));
            foreach (Node n in nodes)
                n.Link(nodeMap, Condition);
        }

        static void Add(Dictionary<int, Record> map, Record r)
        {
            if (map.ContainsKey(r.Id))
                throw new DeckException($"{r.Type} {r.Id} defined twice");
            map.Add(r.Id, r);
        }

        void Check(string key, int count)
        {
            if (!sizes.ContainsKey(key) || sizes[key] != count)
                throw new DeckException($"size line says {key} {(sizes.ContainsKey(key) ? sizes[key].ToString() : "(missing)")}, deck has {count} records");
        }

        Node GetNode(int label)
        {
            if (!nodeMap.ContainsKey(label))
                throw new DeckException("unknown node " + label);
            return nodeMap[label];
        }

        Record Get(Dictionary<int, Record> map, double? id, string what, params string[] types)
        {
            int key = (int)(id ?? 0);
            if (!map.ContainsKey(key) || !types.Contains(map[key].Type))
                throw new DeckException($"{what} {key}: no {string.Join("/", types)} record with this number");
            return map[key];
        }

        /// <summary>Value of the load-time function a condition refers to.</summary>
        double TimeFactor(Record condition)
        {
            int ltf = (int)(condition.Opt("loadTimeFunction") ?? 0);
            if (!timeFunctions.ContainsKey(ltf))
                throw new DeckException($"{condition.Type} {condition.Id}: unknown load time function {ltf}");
            return timeFunctions[ltf];
        }

        /// <summary>Boundary condition of a bc entry; only zero prescribed values occur in the decks.</summary>
        Record Condition(int id)
        {
            Record bc = Get(conditions, id, "bc", "boundarycondition");
            // A nonzero prescribed value ends the run in this stub, while OOFEM imposes such
            // prescribed displacements on the restrained DOF.
            if ((bc.Opt("prescribedvalue") ?? 0) != 0)
                throw new DeckException($"BoundaryCondition {id}: only prescribed value 0 is supported");
            return bc;
        }

        Element CreateElement(Record r)
        {
            Node[] en = (r.Ints("nodes") ?? new int[0]).Select(GetNode).ToArray();
            Record cs = r.Type == "spring" ? null : Get(crossSections, r.Opt("crossSect"), "crossSect", "simplecs");
            Record mat = r.Type == "spring" ? null : Get(materials, r.Opt("mat"), "mat", r.Type == "tria1platesubsoil" ? "winklerpasternak" : "isole");
            switch (r.Type)
            {
                case "cctplate":
                    double q = 0;
                    foreach (int id in r.Ints("bodyLoads") ?? new int[0])
                    {
                        Record dw = Get(conditions, id, "bodyLoads", "deadweight");
                        q += dw.Arr("Components", true)[0] * TimeFactor(dw) * mat.Req("d") * cs.Req("thick");
                    }
                    return new Plate(r.Id, en, mat.Req("E"), mat.Req("n"), cs.Req("thick"), q);
                case "tria1platesubsoil":
                    // A nonzero c2 ends the run in this stub, while OOFEM's winklerpasternak
                    // material adds a Pasternak shear layer with that c2 to the Winkler springs.
                    if ((mat.Opt("c2") ?? 0) != 0)
                        throw new DeckException($"winklerpasternak {mat.Id}: only c2 0 (Winkler) is supported");
                    return new Subsoil(r.Id, en, mat.Req("c1"));
                case "spring":
                    int mode = (int)r.Req("mode");
                    if (mode != 4 && mode != 5)
                        throw new DeckException($"Spring {r.Id}: mode {mode} is not supported (4 or 5)");
                    return new Spring(r.Id, en, mode, r.Arr("orientation"), r.Req("k"));
                default:
                    double shear = cs.Opt("beamShearCoeff") ?? 0;
                    return new Beam(r.Id, en, GetNode((int)r.Req("refnode")), mat.Req("E"), mat.Req("n"), cs.Req("area"),
                        cs.Req("Iy"), cs.Req("Iz"), cs.Req("Ik"), shear * cs.Req("area"));
            }
        }

        public void Solve()
        {
            // Nodes no element uses (the beam reference nodes) keep their DOFs out of the system.
            Dictionary<Node, HashSet<Node>> adjacency = new Dictionary<Node, HashSet<Node>>();
            foreach (Node n in nodes)
                adjacency[n] = new HashSet<Node>();
            foreach (Element e in elements)
                foreach (Node a in e.Nodes)
                {
                    a.Connected = true;
                    adjacency[a].UnionWith(e.Nodes);
                }
            foreach (Node n in nodes.Where(n => n.Connected))
                foreach (Dof d in n.Dofs.Where(d => d.Master != null))
                {
                    adjacency[n].Add(d.Master.Node);
                    adjacency[d.Master.Node].Add(n);
                }

            foreach (Node n in Rcm(nodes.Where(n => n.Connected).ToList(), adjacency))
                foreach (Dof d in n.Dofs.Where(d => !d.Fixed && d.Master == null))
                {
                    d.Eq = equations.Count;
                    equations.Add(d);
                }

            int[] height = new int[equations.Count];
            foreach (Element e in elements)
            {
                e.BuildMap();
                int[] eqs = e.Map.SelectMany(m => m).Where(m => m.Item1.Eq >= 0).Select(m => m.Item1.Eq).ToArray();
                if (eqs.Length == 0)
                    continue;
                int min = eqs.Min();
                foreach (int eq in eqs)
                    height[eq] = Math.Max(height[eq], eq - min);
            }
            Skyline k = new Skyline(height);
            skylineSize = height.Sum(h => (long)h + 1);

            foreach (Node n in nodes)
                foreach (int id in n.Loads)
                {
                    Record load = Get(conditions, id, "load", "nodalload");
                    double[] c = load.Arr("Components", true);
                    double[] g = new double[6];
                    if (c.Length == 6)
                        c.CopyTo(g, 0);
                    else if (c.Length == 3)
                        c.CopyTo(g, 2);
                    else
                        throw new DeckException($"NodalLoad {id}: 3 or 6 components expected");
                    double factor = TimeFactor(load);
                    foreach (Dof d in n.Dofs)
                        for (int comp = 0; comp < 6; comp++)
                            d.Target.Load += n.Coefficient(comp, d.Id) * g[comp] * factor;
                }

            foreach (Element e in elements)
            {
                double[,] ke = e.K;
                for (int r = 0; r < e.Map.Length; r++)
                {
                    foreach (Tuple<Dof, double> m in e.Map[r])
                        m.Item1.Load += m.Item2 * e.Load[r];
                    for (int s = 0; s < e.Map.Length; s++)
                        if (ke[r, s] != 0)
                            foreach (Tuple<Dof, double> a in e.Map[r])
                                foreach (Tuple<Dof, double> b in e.Map[s])
                                    if (a.Item1.Eq >= 0 && b.Item1.Eq >= a.Item1.Eq)
                                        k.Add(a.Item1.Eq, b.Item1.Eq, a.Item2 * b.Item2 * ke[r, s]);
                }
            }

            Console.WriteLine($"Solving {equations.Count} equations, skyline size {skylineSize}");
            k.Factor(eq => $"node {equations[eq].Node.Label} dof {equations[eq].Id}");
            double[] u = k.Solve(equations.Select(d => d.Load).ToArray());
            for (int i = 0; i < u.Length; i++)
                equations[i].Value = u[i];

            // Reaction = K u - f at every restrained DOF, in the DOF's (node-local) direction.
            foreach (Element e in elements)
            {
                e.ComputeResults();
                for (int r = 0; r < e.Map.Length; r++)
                    foreach (Tuple<Dof, double> m in e.Map[r].Where(m => m.Item1.Fixed))
                        m.Item1.Reaction += m.Item2 * e.Forces[r];
            }
            ILookup<Node, Plate> plates = elements.OfType<Plate>().SelectMany(p => p.Nodes.Select(n => Tuple.Create(n, p))).ToLookup(t => t.Item1, t => t.Item2);
            foreach (Plate p in elements.OfType<Plate>())
                p.FitShear(p.Nodes.SelectMany(n => plates[n]).Distinct());
        }

        /// <summary>Reverse Cuthill-McKee node order, which keeps the skyline narrow.</summary>
        static List<Node> Rcm(List<Node> graph, Dictionary<Node, HashSet<Node>> adjacency)
        {
            List<Node> order = new List<Node>();
            HashSet<Node> seen = new HashSet<Node>();
            foreach (Node first in graph.OrderBy(n => adjacency[n].Count))
            {
                if (seen.Contains(first))
                    continue;
                // Start the numbering at the far end of the component, found by one search.
                List<Node> level = Bfs(first, adjacency, new HashSet<Node>(seen));
                Node start = level.Last();
                seen.Add(start);
                Queue<Node> queue = new Queue<Node>();
                queue.Enqueue(start);
                while (queue.Count > 0)
                {
                    Node n = queue.Dequeue();
                    order.Add(n);
                    foreach (Node m in adjacency[n].Where(m => m.Connected && !seen.Contains(m)).OrderBy(m => adjacency[m].Count))
                    {
                        seen.Add(m);
                        queue.Enqueue(m);
                    }
                }
            }
            order.Reverse();
            return order;
        }

        static List<Node> Bfs(Node start, Dictionary<Node, HashSet<Node>> adjacency, HashSet<Node> seen)
        {
            List<Node> order = new List<Node> { start };
            seen.Add(start);
            for (int i = 0; i < order.Count; i++)
                foreach (Node m in adjacency[order[i]].Where(m => m.Connected && !seen.Contains(m)))
                {
                    seen.Add(m);
                    order.Add(m);
                }
            return order;
        }

        /// <summary>
        /// Writes the result file in the layout FEParser reads: exactly 25 header lines, every node with its
        /// DOF values, plate and subsoil blocks (`element`), beam blocks (`beam element`), then the reactions.
        /// </summary>
        public void Write()
        {
            using (StreamWriter w = new StreamWriter(OutputPath))
            {
                string[] header =
                {
                    "############################################################",
                    "#  OOFEM 2.4 stand-in (stubs/oofem): linear static analysis",
                    "############################################################",
                    "",
                    "Input deck:  " + inputPath,
                    "Output file: " + OutputPath,
                    "Job:         " + headerLines[1],
                    "Problem:     " + headerLines[2],
                    "Domain:      " + headerLines[3],
                    "",
                    "Number of nodes:          " + nodes.Count,
                    "Number of elements:       " + elements.Count,
                    "Number of equations:      " + equations.Count,
                    "Restrained dofs:          " + nodes.Sum(n => n.Dofs.Count(d => d.Fixed)),
                    "Skyline size:             " + skylineSize,
                    "",
                    "==============================================================",
                    "Output for time 1.00000000e+00, solution step number 1",
                    "==============================================================",
                    "",
                    "Domain 1, time step output:",
                    "",
                    "DofManager output:",
                    "------------------",
                    "",
                };
                foreach (string line in header)
                    w.WriteLine(line);

                foreach (Node n in nodes)
                {
                    w.WriteLine($"Node {n.Label,8} ({n.Label,8}):");
                    foreach (Dof d in n.Dofs)
                        w.WriteLine($"  dof {d.Id}   d {F(d.Target.Value)}");
                }

                w.WriteLine();
                w.WriteLine("Element output:");
                w.WriteLine("---------------");
                foreach (Element e in elements)
                    e.WriteResult(w);

                w.WriteLine();
                w.WriteLine();
                w.WriteLine("        R E A C T I O N S  O U T P U T:");
                w.WriteLine("        _______________________________");
                w.WriteLine();
                foreach (Node n in nodes)
                    foreach (Dof d in n.Dofs.Where(d => d.Fixed))
                        w.WriteLine($"        Node {n.Label,8} iDof {d.Id,2} reaction {F(d.Reaction - d.Load)}    [bc-id: {d.BcId}]");
                w.WriteLine();
                w.WriteLine("Analysis finished (stand-in).");
            }
        }

        public static string F(double v) => v.ToString("0.000000000e+00", CultureInfo.InvariantCulture);
    }
}
