// Stand-in for the OOFEM 2.4 solver: nodes, elements and the equation solver of the stand-in (see Program.cs).
// Sign conventions (as FEParser/FEAnalyzer expect): w (dof 3) along +z, the direction positive loads act in;
// dof 4 = rotation about x, dof 5 = rotation about y (right-hand rule); sagging plate moments are positive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OofemStandIn
{
    /// <summary>One degree of freedom of a node, in the node's local axes when it has an lcs.</summary>
    class Dof
    {
        public Node Node;
        public int Id;
        public int BcId;
        public bool Fixed;
        public Dof Master;
        public int Eq = -1;
        public double Value, Load, Reaction;

        /// <summary>The DOF that carries the value: the master of a slave DOF, else this one.</summary>
        public Dof Target => Master == null ? this : Master.Target;
    }

    class Node
    {
        public int Label;
        public double X, Y, Z;
        public Dof[] Dofs;
        public List<int> Loads;
        public bool Connected;
        int[] bc, masterMask, dofType;
        double[,] lambda = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };

        public Node(Record r)
        {
            Label = r.Id;
            double[] c = r.Arr("coords") ?? throw new DeckException("node " + Label + ": coords missing");
            X = c[0];
            Y = c.Length > 1 ? c[1] : 0;
            Z = c.Length > 2 ? c[2] : 0;
            // The domain 2dMindlinPlate gives a node w, rotation x and rotation y unless a dofidmask says otherwise.
            int[] ids = r.Ints("dofidmask") ?? new[] { 3, 4, 5 };
            Dofs = ids.Select(id => new Dof { Node = this, Id = id }).ToArray();
            if (ids.Any(id => id < 1 || id > 6))
                throw new DeckException("node " + Label + ": dof ids must be 1..6");
            bc = r.Ints("bc");
            masterMask = r.Ints("mastermask");
            dofType = r.Ints("doftype");
            foreach (int[] a in new[] { bc, masterMask, dofType })
                if (a != null && a.Length != ids.Length)
                    throw new DeckException("node " + Label + ": bc/mastermask/doftype size differs from the dofs");
            Loads = (r.Ints("load") ?? new int[0]).ToList();
            double[] lcs = r.Arr("lcs");
            if (lcs != null)
            {
                if (lcs.Length != 6)
                    throw new DeckException("node " + Label + ": lcs needs 6 values");
                double[] e1 = Vec.Unit(new[] { lcs[0], lcs[1], lcs[2] });
                double[] f = new[] { lcs[3], lcs[4], lcs[5] };
                double[] e2 = Vec.Unit(Vec.Sub(f, Vec.Scale(e1, Vec.Dot(f, e1))));
                double[] e3 = Vec.Cross(e1, e2);
                for (int j = 0; j < 3; j++)
                {
                    lambda[0, j] = e1[j];
                    lambda[1, j] = e2[j];
                    lambda[2, j] = e3[j];
                }
            }
        }

        /// <summary>Checks the bc entries against the BoundaryCondition records and joins slave DOFs to their masters.</summary>
        public void Link(Dictionary<int, Node> nodes, Func<int, Record> condition)
        {
            for (int j = 0; j < Dofs.Length; j++)
            {
                bool slave = dofType != null ? dofType[j] == 1 : masterMask != null && masterMask[j] != 0;
                if (dofType != null && dofType[j] > 1)
                    throw new DeckException($"node {Label}: doftype {dofType[j]} is not supported");
                if (slave)
                {
                    Dof master = nodes.ContainsKey(masterMask?[j] ?? 0) ? nodes[masterMask[j]].Dofs.FirstOrDefault(d => d.Id == Dofs[j].Id) : null;
                    if (master == null || master.Node == this)
                        throw new DeckException($"node {Label}: master of dof {Dofs[j].Id} not found");
                    Dofs[j].Master = master;
                }
                else if (bc != null && bc[j] != 0)
                {
                    condition(bc[j]);
                    Dofs[j].BcId = bc[j];
                    Dofs[j].Fixed = true;
                }
            }
        }

        /// <summary>Share of local DOF id (1..6) in the global component comp (0..2 translations, 3..5 rotations).</summary>
        public double Coefficient(int comp, int id)
        {
            if (comp < 3 && id <= 3)
                return lambda[id - 1, comp];
            if (comp >= 3 && id >= 4)
                return lambda[id - 4, comp - 3];
            return 0;
        }
    }

    static class Vec
    {
        public static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        public static double[] Sub(double[] a, double[] b) => new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] };
        public static double[] Scale(double[] a, double s) => new[] { a[0] * s, a[1] * s, a[2] * s };
        public static double[] Cross(double[] a, double[] b) => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };

        public static double[] Unit(double[] a)
        {
            double l = Math.Sqrt(Dot(a, a));
            if (l < 1e-12)
                throw new DeckException("zero direction vector");
            return Scale(a, 1 / l);
        }

        public static double[] Mul(double[,] m, double[] v)
        {
            double[] r = new double[m.GetLength(0)];
            for (int i = 0; i < r.Length; i++)
                for (int j = 0; j < v.Length; j++)
                    r[i] += m[i, j] * v[j];
            return r;
        }

        /// <summary>Adds factor * A^T B C to target.</summary>
        public static void AddTriple(double[,] target, double[,] a, double[,] b, double[,] c, double factor)
        {
            int n = a.GetLength(0), m = a.GetLength(1), p = c.GetLength(1);
            double[,] bc = new double[n, p];
            for (int i = 0; i < n; i++)
                for (int k = 0; k < n; k++)
                    if (b[i, k] != 0)
                        for (int j = 0; j < p; j++)
                            bc[i, j] += b[i, k] * c[k, j];
            for (int i = 0; i < m; i++)
                for (int k = 0; k < n; k++)
                    if (a[k, i] != 0)
                        for (int j = 0; j < p; j++)
                            target[i, j] += factor * a[k, i] * bc[k, j];
        }

        public static string Join(IEnumerable<double> values) => string.Join(" ", values.Select(Model.F));
    }

    /// <summary>
    /// An element works in global components (Comps, per node); Map turns each of its rows into the node DOFs
    /// (local axes, slaves replaced by their masters) with their shares.
    /// </summary>
    abstract class Element
    {
        public int Label;
        public Node[] Nodes;
        public int[] Comps;
        public double[,] K;
        public double[] Load;
        public double[] Forces;
        public List<Tuple<Dof, double>>[] Map;
        protected double[] U;

        protected Element(int label, Node[] nodes, int count, string type, params int[] comps)
        {
            if (nodes.Length != count)
                throw new DeckException($"{type} {label}: {count} nodes expected");
            Label = label;
            Nodes = nodes;
            Comps = comps;
            Load = new double[count * comps.Length];
        }

        public void BuildMap()
        {
            Map = new List<Tuple<Dof, double>>[Nodes.Length * Comps.Length];
            for (int r = 0; r < Map.Length; r++)
            {
                Node n = Nodes[r / Comps.Length];
                Map[r] = new List<Tuple<Dof, double>>();
                foreach (Dof d in n.Dofs)
                {
                    double a = n.Coefficient(Comps[r % Comps.Length], d.Id);
                    if (Math.Abs(a) > 1e-14)
                        Map[r].Add(Tuple.Create(d.Target, a));
                }
            }
        }

        public virtual void ComputeResults()
        {
            U = Map.Select(m => m.Sum(t => t.Item2 * t.Item1.Value)).ToArray();
            Forces = Vec.Mul(K, U);
        }

        public virtual void WriteResult(TextWriter w) { }

        protected void WriteBlock(TextWriter w, string kind, IEnumerable<double> strains, IEnumerable<double> stresses)
        {
            w.WriteLine($"{kind} {Label} ( {Label,6}) :");
            w.WriteLine("  GP  1.1  :  strains " + Vec.Join(strains));
            w.WriteLine("              stresses " + Vec.Join(stresses));
        }
    }

    /// <summary>
    /// Plate bending triangle (cctplate): discrete Kirchhoff triangle with nodal w, rotation x, rotation y.
    /// The rotations of the normal (beta x, beta y; u = z beta x, v = z beta y) are quadratic; at the side midpoints they
    /// follow from a cubic w along the side (Kirchhoff there) and a linear normal rotation. Here beta x = rot y,
    /// beta y = -rot x. The body load q (= d * thick * Components) is lumped as q A / 3 on each w.
    /// </summary>
    class Plate : Element
    {
        double[,] d;
        double[] bx = new double[3], by = new double[3];
        double[][,] c = new double[6][,];
        double[] kappa, moments;
        double vx, vy, area, cx, cy;

        public Plate(int label, Node[] nodes, double e, double nu, double t, double q) : base(label, nodes, 3, "cctplate", 2, 3, 4)
        {
            double[] x = nodes.Select(n => n.X).ToArray(), y = nodes.Select(n => n.Y).ToArray();
            double a2 = (x[1] - x[0]) * (y[2] - y[0]) - (x[2] - x[0]) * (y[1] - y[0]);
            if (Math.Abs(a2) < 1e-12)
                throw new DeckException($"cctplate {label}: degenerate triangle");
            for (int i = 0; i < 3; i++)
            {
                int j = (i + 1) % 3, k = (i + 2) % 3;
                bx[i] = (y[j] - y[k]) / a2;
                by[i] = (x[k] - x[j]) / a2;
                c[i] = new double[2, 9];
                c[i][0, 3 * i + 2] = 1;
                c[i][1, 3 * i + 1] = -1;
            }
            for (int i = 0; i < 3; i++)
            {
                int j = (i + 1) % 3;
                double len = Math.Sqrt((x[j] - x[i]) * (x[j] - x[i]) + (y[j] - y[i]) * (y[j] - y[i]));
                double[] s = { (x[j] - x[i]) / len, (y[j] - y[i]) / len };
                // Midside rotation = -3/(2L) (wj - wi) s + (I/2 - 3/4 s s^T)(beta_i + beta_j)
                double[,] mid = new double[2, 9];
                for (int a = 0; a < 2; a++)
                {
                    mid[a, 3 * j] -= 1.5 / len * s[a];
                    mid[a, 3 * i] += 1.5 / len * s[a];
                    for (int b = 0; b < 2; b++)
                    {
                        double f = (a == b ? 0.5 : 0) - 0.75 * s[a] * s[b];
                        for (int col = 0; col < 9; col++)
                            mid[a, col] += f * (c[i][b, col] + c[j][b, col]);
                    }
                }
                c[3 + i] = mid;
            }
            area = Math.Abs(a2) / 2;
            cx = x.Average();
            cy = y.Average();
            double dd = e * t * t * t / (12 * (1 - nu * nu));
            d = new double[,] { { dd, nu * dd, 0 }, { nu * dd, dd, 0 }, { 0, 0, dd * (1 - nu) / 2 } };
            K = new double[9, 9];
            // Curvatures are linear, so the three side midpoints integrate B^T D B exactly.
            foreach (double[] l in new[] { new[] { .5, .5, 0 }, new[] { 0, .5, .5 }, new[] { .5, 0, .5 } })
            {
                double[,] b = B(l);
                Vec.AddTriple(K, b, d, b, area / 3);
            }
            for (int i = 0; i < 3; i++)
                Load[3 * i] = q * area / 3;
        }

        /// <summary>Curvature matrix (kx, ky, kxy) at area coordinates l.</summary>
        double[,] B(double[] l)
        {
            double[,] b = new double[3, 9];
            for (int n = 0; n < 6; n++)
            {
                double dx, dy;
                if (n < 3)
                {
                    dx = (4 * l[n] - 1) * bx[n];
                    dy = (4 * l[n] - 1) * by[n];
                }
                else
                {
                    int i = n - 3, j = (n - 2) % 3;
                    dx = 4 * (l[j] * bx[i] + l[i] * bx[j]);
                    dy = 4 * (l[j] * by[i] + l[i] * by[j]);
                }
                for (int col = 0; col < 9; col++)
                {
                    b[0, col] += dx * c[n][0, col];
                    b[1, col] += dy * c[n][1, col];
                    b[2, col] += dy * c[n][0, col] + dx * c[n][1, col];
                }
            }
            return b;
        }

        public override void ComputeResults()
        {
            base.ComputeResults();
            kappa = Vec.Mul(B(new[] { 1 / 3.0, 1 / 3.0, 1 / 3.0 }), U);
            moments = Vec.Mul(d, kappa);
            // Shear forces of this element alone (FitShear replaces them): vx = dmx/dx + dmxy/dy, vy = dmxy/dx + dmy/dy.
            double[] gx = new double[3], gy = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double[] l = new double[3];
                l[i] = 1;
                double[] m = Vec.Mul(d, Vec.Mul(B(l), U));
                for (int k = 0; k < 3; k++)
                {
                    gx[k] += m[k] * bx[i];
                    gy[k] += m[k] * by[i];
                }
            }
            vx = gx[0] + gy[2];
            vy = gx[2] + gy[1];
        }

        /// <summary>
        /// Replaces the shear forces above by the gradient of a least-squares plane (area weighted) through the
        /// centroid moments of the patch, the elements sharing a node with this one. The centroid moments are
        /// far more accurate than the corner values, so this shear converges; a degenerate patch keeps the above.
        /// </summary>
        public void FitShear(IEnumerable<Plate> patch)
        {
            double[,] a = new double[3, 3];
            double[,] rhs = new double[3, 3];
            foreach (Plate p in patch)
            {
                double[] row = { 1, p.cx - cx, p.cy - cy };
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                        a[i, j] += p.area * row[i] * row[j];
                    for (int k = 0; k < 3; k++)
                        rhs[i, k] += p.area * row[i] * p.moments[k];
                }
            }
            double det = Det(a);
            // det = (sum of areas) * det(centred second moments): about zero when the centroids lie on a line.
            if (det <= 1e-6 * (a[1, 1] + a[2, 2]) * (a[1, 1] + a[2, 2]) / a[0, 0])
                return;
            double[] gx = new double[3], gy = new double[3];
            for (int k = 0; k < 3; k++)
            {
                gx[k] = Det(Replace(a, 1, rhs, k)) / det;
                gy[k] = Det(Replace(a, 2, rhs, k)) / det;
            }
            vx = gx[0] + gy[2];
            vy = gx[2] + gy[1];
        }

        static double Det(double[,] m) => m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0]) + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);

        /// <summary>Copy of m with column col replaced by column c of rhs (Cramer's rule).</summary>
        static double[,] Replace(double[,] m, int col, double[,] rhs, int c)
        {
            double[,] r = (double[,])m.Clone();
            for (int i = 0; i < 3; i++)
                r[i, col] = rhs[i, c];
            return r;
        }

        public override void WriteResult(TextWriter w)
        {
            WriteBlock(w, "element", new[] { 0, 0, 0, kappa[0], kappa[1], kappa[2], 0, 0 },
                new[] { 0, 0, 0, moments[0], moments[1], moments[2], vx, vy });
        }
    }

    /// <summary>Winkler subsoil under a plate triangle (tria1platesubsoil): area spring c1 on w; stress 3 = c1 w.</summary>
    class Subsoil : Element
    {
        double c1, settlement;

        public Subsoil(int label, Node[] nodes, double c1) : base(label, nodes, 3, "tria1platesubsoil", 2)
        {
            this.c1 = c1;
            double area = Math.Abs((nodes[1].X - nodes[0].X) * (nodes[2].Y - nodes[0].Y) - (nodes[2].X - nodes[0].X) * (nodes[1].Y - nodes[0].Y)) / 2;
            K = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    K[i, j] = c1 * area / 12 * (i == j ? 2 : 1);
        }

        public override void ComputeResults()
        {
            base.ComputeResults();
            settlement = U.Average();
        }

        public override void WriteResult(TextWriter w)
        {
            WriteBlock(w, "element", new[] { 0, 0, settlement, 0, 0, 0, 0, 0 }, new[] { 0, 0, c1 * settlement, 0, 0, 0, 0, 0 });
        }
    }

    /// <summary>Spring between two nodes: mode 4 along the orientation, mode 5 about it; force k times the difference.</summary>
    class Spring : Element
    {
        public Spring(int label, Node[] nodes, int mode, double[] orientation, double k)
            : base(label, nodes, 2, "Spring", mode == 4 ? new[] { 0, 1, 2 } : new[] { 3, 4, 5 })
        {
            if (orientation == null || orientation.Length != 3)
                throw new DeckException($"Spring {label}: orientation 3 .. expected");
            double[] o = Vec.Unit(orientation);
            K = new double[6, 6];
            for (int a = 0; a < 2; a++)
                for (int b = 0; b < 2; b++)
                    for (int i = 0; i < 3; i++)
                        for (int j = 0; j < 3; j++)
                            K[3 * a + i, 3 * b + j] = (a == b ? k : -k) * o[i] * o[j];
        }
    }

    /// <summary>
    /// 3D beam (Beam3d), 6 DOFs a node. Local x = node 1 to node 2, local y towards the reference node,
    /// z = x cross y. Bending in x-z with Iy, in x-y with Iz; shear deformation when a shear area is given.
    /// Section forces in the order N, Qz, Qy, Mx, My, Mz; end forces F1 = -S(0), F2 = S(L).
    /// </summary>
    class Beam : Element
    {
        double[,] t = new double[12, 12], kl = new double[12, 12];
        double[] stiff, dl, fl;
        double length;

        public Beam(int label, Node[] nodes, Node refNode, double e, double nu, double area, double iy, double iz, double ik, double shearArea)
            : base(label, nodes, 2, "Beam3d", 0, 1, 2, 3, 4, 5)
        {
            double[] p1 = { nodes[0].X, nodes[0].Y, nodes[0].Z }, p2 = { nodes[1].X, nodes[1].Y, nodes[1].Z };
            double[] ex = Vec.Sub(p2, p1);
            length = Math.Sqrt(Vec.Dot(ex, ex));
            if (length < 1e-9)
                throw new DeckException($"Beam3d {label}: zero length");
            ex = Vec.Scale(ex, 1 / length);
            double[] ez = Vec.Cross(ex, Vec.Sub(new[] { refNode.X, refNode.Y, refNode.Z }, p1));
            if (Math.Sqrt(Vec.Dot(ez, ez)) < 1e-9)
                throw new DeckException($"Beam3d {label}: reference node lies on the beam axis");
            ez = Vec.Unit(ez);
            double[] ey = Vec.Cross(ez, ex);
            for (int b = 0; b < 4; b++)
                for (int j = 0; j < 3; j++)
                {
                    t[3 * b, 3 * b + j] = ex[j];
                    t[3 * b + 1, 3 * b + j] = ey[j];
                    t[3 * b + 2, 3 * b + j] = ez[j];
                }
            double g = e / (2 * (1 + nu)), l = length;
            stiff = new[] { e * area, g * shearArea, g * shearArea, g * ik, e * iy, e * iz };
            Pair(0, 6, e * area / l);
            Pair(3, 9, g * ik / l);
            Bending(1, 5, e * iz, g * shearArea, 1);
            Bending(2, 4, e * iy, g * shearArea, -1);
            K = new double[12, 12];
            Vec.AddTriple(K, t, kl, t, 1);
        }

        void Pair(int i, int j, double k)
        {
            kl[i, i] = kl[j, j] = k;
            kl[i, j] = kl[j, i] = -k;
        }

        /// <summary>Bending of displacement dof v and rotation dof r; sign -1 where the rotation is -dv/dx.</summary>
        void Bending(int v, int r, double ei, double gas, double sign)
        {
            double l = length, phi = gas > 0 ? 12 * ei / (gas * l * l) : 0, c = ei / (l * l * l * (1 + phi));
            int[] idx = { v, r, v + 6, r + 6 };
            double[,] m =
            {
                { 12, 6 * l * sign, -12, 6 * l * sign },
                { 6 * l * sign, (4 + phi) * l * l, -6 * l * sign, (2 - phi) * l * l },
                { -12, -6 * l * sign, 12, -6 * l * sign },
                { 6 * l * sign, (2 - phi) * l * l, -6 * l * sign, (4 + phi) * l * l },
            };
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    kl[idx[i], idx[j]] = c * m[i, j];
        }

        public override void ComputeResults()
        {
            base.ComputeResults();
            dl = Vec.Mul(t, U);
            fl = Vec.Mul(kl, dl);
        }

        public override void WriteResult(TextWriter w)
        {
            w.WriteLine($"beam element {Label} ( {Label,6}) :");
            w.WriteLine("  local displacements " + Vec.Join(dl));
            w.WriteLine("  local end forces    " + Vec.Join(fl));
            int[] order = { 0, 2, 1, 3, 4, 5 };
            double[] gauss = { (1 - Math.Sqrt(0.6)) / 2, 0.5, (1 + Math.Sqrt(0.6)) / 2 };
            for (int p = 0; p < 3; p++)
            {
                // Without span loads every section force is linear between -F1 and F2.
                double[] s = order.Select(i => -(1 - gauss[p]) * fl[i] + gauss[p] * fl[i + 6]).ToArray();
                double[] e = s.Select((v, i) => stiff[i] > 0 ? v / stiff[i] : 0).ToArray();
                w.WriteLine($"  GP  1.{p + 1}  :  strains " + Vec.Join(e));
                w.WriteLine("              stresses " + Vec.Join(s));
            }
        }
    }

    /// <summary>Symmetric skyline matrix with an LDL^T factorisation (column by column).</summary>
    class Skyline
    {
        int[] top;
        double[][] col;

        public Skyline(int[] height)
        {
            top = new int[height.Length];
            col = new double[height.Length][];
            for (int j = 0; j < height.Length; j++)
            {
                top[j] = j - height[j];
                col[j] = new double[height[j] + 1];
            }
        }

        /// <summary>Adds v at row i, column j (i &lt;= j).</summary>
        public void Add(int i, int j, double v) => col[j][i - top[j]] += v;

        public void Factor(Func<int, string> name)
        {
            for (int j = 0; j < col.Length; j++)
            {
                double[] cj = col[j];
                int tj = top[j];
                for (int i = tj + 1; i < j; i++)
                {
                    double[] ci = col[i];
                    int ti = top[i], k0 = Math.Max(ti, tj);
                    double s = 0;
                    for (int k = k0; k < i; k++)
                        s += ci[k - ti] * cj[k - tj];
                    cj[i - tj] -= s;
                }
                double original = cj[j - tj], dj = original;
                for (int i = tj; i < j; i++)
                {
                    double g = cj[i - tj], l = g / col[i][i - top[i]];
                    cj[i - tj] = l;
                    dj -= l * g;
                }
                if (!(dj > 1e-10 * Math.Abs(original)) || original == 0)
                    throw new DeckException("singular stiffness matrix (mechanism or missing support) at " + name(j));
                cj[j - tj] = dj;
            }
        }

        public double[] Solve(double[] b)
        {
            double[] y = (double[])b.Clone();
            for (int j = 0; j < y.Length; j++)
                for (int k = top[j]; k < j; k++)
                    y[j] -= col[j][k - top[j]] * y[k];
            for (int j = 0; j < y.Length; j++)
                y[j] /= col[j][j - top[j]];
            for (int j = y.Length - 1; j >= 0; j--)
                for (int k = top[j]; k < j; k++)
                    y[k] -= col[j][k - top[j]] * y[j];
            return y;
        }
    }
}
