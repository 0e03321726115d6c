// Stand-in for the modified Triangle.NET: the mesh (constrained Delaunay build, hole removal, area refinement).
using System;
using System.Collections.Generic;
using System.Linq;
using TriangleNet.Geometry;
using TriangleNet.Meshing;
using TriangleNet.Topology;

namespace TriangleNet
{
    /// <summary>
    /// Triangle mesh of the region bounded by the segments. Input vertices keep their objects, coordinates and
    /// insertion order (IDs 0..k-1); Steiner vertices follow. Triangles are counter-clockwise with IDs 0..n-1.
    /// </summary>
    public class Mesh : IMesh
    {
        private readonly List<Vertex> vertices = new List<Vertex>();
        private readonly List<Triangle> triangles = new List<Triangle>();
        internal readonly HashSet<(Vertex, Vertex)> segments = new HashSet<(Vertex, Vertex)>();
        private Triangle last;

        /// <summary>
        /// Number of input vertices; they come first in Vertices.
        /// </summary>
        internal int InputCount;

        public ICollection<Vertex> Vertices { get { return vertices; } }
        public ICollection<Triangle> Triangles { get { return triangles; } }

        /// <summary>
        /// Incremental Bowyer-Watson triangulation inside a super triangle, segment recovery by inserting
        /// midpoints, then removal of everything reachable from outside or from a hole seed without crossing a segment.
        /// </summary>
        internal Mesh(Polygon polygon)
        {
            var seen = new HashSet<Vertex>();
            var input = polygon.Points.Concat(polygon.Segments.SelectMany(s => new[] { s.A, s.B })).Where(seen.Add).ToList();
            if (input.Count == 0) return;
            double minX = input.Min(p => p.X), maxX = input.Max(p => p.X), minY = input.Min(p => p.Y), maxY = input.Max(p => p.Y);
            double size = Math.Max(Math.Max(maxX - minX, maxY - minY), 1e-9), cx = (minX + maxX) / 2, cy = (minY + maxY) / 2;
            var sorted = input.OrderBy(p => p.X).ToList();
            for (int i = 0; i < sorted.Count; i++)
                for (int j = i + 1; j < sorted.Count && sorted[j].X - sorted[i].X <= 1e-9 * size; j++)
                    if (Math.Abs(sorted[j].Y - sorted[i].Y) <= 1e-9 * size)
                        throw new ArgumentException(String.Format("Duplicate input point at ({0}, {1})", sorted[i].X, sorted[i].Y));

            var super = new[] { new Vertex(cx - 30 * size, cy - 20 * size), new Vertex(cx + 30 * size, cy - 20 * size), new Vertex(cx, cy + 30 * size) };
            last = NewTriangle(super[0], super[1], super[2]);
            var steiner = new List<Vertex>();
            foreach (var v in input)
                if (Add(v) != v) throw new ArgumentException(String.Format("Input point at ({0}, {1}) coincides with another", v.X, v.Y));

            var todo = new Stack<(Vertex, Vertex)>(polygon.Segments.Where(s => s.A != s.B).Select(s => (s.A, s.B)));
            while (todo.Count > 0)
            {
                var (a, b) = todo.Pop();
                if (segments.Contains((a, b))) continue;
                if (Around(a).Any(t => t.v.Contains(b)))
                {
                    AddSegment(a, b);
                    continue;
                }
                Vertex c = Around(a).SelectMany(t => t.v).FirstOrDefault(x => x != a && x != b && OnLine(a, b, x)
                    && Dot(a, b, x) > 0 && Dot(a, b, x) < Dot(a, b, b));
                if (c == null)
                {
                    if (Dot(a, b, b) < 1e-18 * size * size)
                        throw new InvalidOperationException(String.Format("Segments cross or overlap near ({0}, {1})", a.X, a.Y));
                    c = Add(new Vertex((a.X + b.X) / 2, (a.Y + b.Y) / 2));
                    steiner.Add(c);
                }
                todo.Push((a, c));
                todo.Push((c, b));
            }

            var gone = new HashSet<Triangle>();
            var stack = new Stack<Triangle>(triangles.Where(t => !t.Dead && t.v.Any(super.Contains)));
            foreach (var hole in polygon.Holes)
            {
                var seed = triangles.FirstOrDefault(t => !t.Dead && Contains(t, hole));
                if (seed != null) stack.Push(seed);
            }
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!gone.Add(t)) continue;
                for (int i = 0; i < 3; i++)
                    if (t.n[i] != null && !IsSegment(t.v[(i + 1) % 3], t.v[(i + 2) % 3])) stack.Push(t.n[i]);
            }
            foreach (var t in gone)
            {
                t.Dead = true;
                for (int i = 0; i < 3; i++)
                    if (t.n[i] != null && !gone.Contains(t.n[i])) t.n[i].n[t.n[i].Opposite(t.v[(i + 1) % 3], t.v[(i + 2) % 3])] = null;
            }
            Finish();
            // Input vertices are kept even if no triangle uses them, so their IDs stay in insertion order.
            vertices.AddRange(input);
            InputCount = input.Count;
            vertices.AddRange(steiner.Distinct().Where(v => !seen.Contains(v) && v.Tri != null && !v.Tri.Dead));
            for (int i = 0; i < vertices.Count; i++) vertices[i].ID = i;
        }

        /// <summary>
        /// Splits, longest edge first (Lepp), every triangle larger than MaximumArea until none is; the midpoints are
        /// inserted as Delaunay points, and a split segment stays a chain of edges. The angle limits are not enforced.
        /// </summary>
        public void Refine(QualityOptions quality, bool delaunay)
        {
            double max = quality.MaximumArea;
            if (max <= 0) return;
            for (int k = 0; k < triangles.Count; k++)
            {
                while (!triangles[k].Dead && Area(triangles[k]) > max)
                {
                    Triangle t = triangles[k];
                    int e = Longest(t);
                    while (t.n[e] != null)
                    {
                        Triangle nb = t.n[e];
                        int f = Longest(nb);
                        if (EdgeLength2(nb, f) <= EdgeLength2(t, e) * (1 + 1e-9)) break;
                        t = nb;
                        e = f;
                    }
                    Vertex a = t.v[(e + 1) % 3], b = t.v[(e + 2) % 3];
                    var m = new Vertex((a.X + b.X) / 2, (a.Y + b.Y) / 2) { ID = vertices.Count };
                    vertices.Add(m);
                    Insert(m, t, e);
                }
            }
            Finish();
        }

        internal static double Area(Triangle t)
        {
            return Orient(t.v[0], t.v[1], t.v[2]) / 2;
        }

        internal static double Orient(Point a, Point b, Point c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }

        internal static double Dot(Point a, Point b, Point c)
        {
            return (b.X - a.X) * (c.X - a.X) + (b.Y - a.Y) * (c.Y - a.Y);
        }

        /// <summary>
        /// True if c lies on the line through a and b (within a relative tolerance).
        /// </summary>
        private static bool OnLine(Point a, Point b, Point c)
        {
            return Math.Abs(Orient(a, b, c)) <= 1e-10 * Dot(a, b, b);
        }

        private static bool Contains(Triangle t, Point p)
        {
            for (int i = 0; i < 3; i++)
                if (!OnLine(t.v[(i + 1) % 3], t.v[(i + 2) % 3], p) && Orient(t.v[(i + 1) % 3], t.v[(i + 2) % 3], p) < 0) return false;
            return true;
        }

        private static bool InCircle(Triangle t, Point p)
        {
            double adx = t.v[0].X - p.X, ady = t.v[0].Y - p.Y, bdx = t.v[1].X - p.X, bdy = t.v[1].Y - p.Y, cdx = t.v[2].X - p.X, cdy = t.v[2].Y - p.Y;
            return (adx * adx + ady * ady) * (bdx * cdy - cdx * bdy) + (bdx * bdx + bdy * bdy) * (cdx * ady - adx * cdy)
                + (cdx * cdx + cdy * cdy) * (adx * bdy - bdx * ady) > 0;
        }

        private static double EdgeLength2(Triangle t, int i)
        {
            return Dot(t.v[(i + 1) % 3], t.v[(i + 2) % 3], t.v[(i + 2) % 3]);
        }

        private static int Longest(Triangle t)
        {
            int e = 0;
            for (int i = 1; i < 3; i++)
                if (EdgeLength2(t, i) > EdgeLength2(t, e)) e = i;
            return e;
        }

        private bool IsSegment(Vertex a, Vertex b)
        {
            return segments.Contains((a, b));
        }

        private void AddSegment(Vertex a, Vertex b)
        {
            segments.Add((a, b));
            segments.Add((b, a));
        }

        private Triangle NewTriangle(Vertex a, Vertex b, Vertex c)
        {
            var t = new Triangle(a, b, c);
            a.Tri = b.Tri = c.Tri = t;
            triangles.Add(t);
            return t;
        }

        /// <summary>
        /// Triangles around vertex a, counter-clockwise first, then clockwise from the start if the fan is open.
        /// </summary>
        internal List<Triangle> Around(Vertex a)
        {
            var list = new List<Triangle>();
            if (a.Tri == null || a.Tri.Dead) a.Tri = triangles.FirstOrDefault(t => !t.Dead && t.v.Contains(a));
            Triangle start = a.Tri;
            for (Triangle t = start; t != null; t = t.n[(Array.IndexOf(t.v, a) + 1) % 3])
            {
                if (list.Count > 0 && t == start) return list;
                list.Add(t);
            }
            for (Triangle t = start?.n[(Array.IndexOf(start.v, a) + 2) % 3]; t != null; t = t.n[(Array.IndexOf(t.v, a) + 2) % 3])
                list.Add(t);
            return list;
        }

        /// <summary>
        /// Locates p (walk, then full search) and inserts it; returns the vertex already there if p coincides with one.
        /// An input vertex that coincides with another is an error.
        /// </summary>
        private Vertex Add(Vertex p)
        {
            Triangle t = last != null && !last.Dead ? last : triangles.First(x => !x.Dead);
            for (int steps = 0; t != null && !Contains(t, p) && steps <= triangles.Count; steps++)
            {
                int i = Enumerable.Range(0, 3).First(j => !OnLine(t.v[(j + 1) % 3], t.v[(j + 2) % 3], p) && Orient(t.v[(j + 1) % 3], t.v[(j + 2) % 3], p) < 0);
                t = t.n[i];
            }
            if (t == null || !Contains(t, p)) t = triangles.First(x => !x.Dead && Contains(x, p));
            var on = Enumerable.Range(0, 3).Where(j => OnLine(t.v[(j + 1) % 3], t.v[(j + 2) % 3], p)).ToList();
            if (on.Count > 1) return t.v[3 - on[0] - on[1]];
            Insert(p, t, on.Count == 1 ? on[0] : -1);
            return p;
        }

        /// <summary>
        /// Bowyer-Watson insertion of p into seed (or onto the seed's edge with index edge): removes the connected
        /// triangles whose circumcircle holds p, without crossing a segment, and fans the hole from p.
        /// </summary>
        private void Insert(Vertex p, Triangle seed, int edge)
        {
            Vertex ea = edge < 0 ? null : seed.v[(edge + 1) % 3], eb = edge < 0 ? null : seed.v[(edge + 2) % 3];
            var seeds = new List<Triangle> { seed };
            if (edge >= 0 && seed.n[edge] != null) seeds.Add(seed.n[edge]);
            var banned = new HashSet<Triangle>();
            List<Triangle> cavity;
            var border = new List<(Vertex, Vertex, Triangle)>();
            while (true)
            {
                cavity = new List<Triangle>(seeds);
                var inCavity = new HashSet<Triangle>(seeds);
                for (int k = 0; k < cavity.Count; k++)
                    for (int i = 0; i < 3; i++)
                    {
                        Triangle nb = cavity[k].n[i];
                        if (nb != null && !inCavity.Contains(nb) && !banned.Contains(nb) && !IsSegment(cavity[k].v[(i + 1) % 3], cavity[k].v[(i + 2) % 3]) && InCircle(nb, p))
                        {
                            inCavity.Add(nb);
                            cavity.Add(nb);
                        }
                    }
                border.Clear();
                Triangle bad = null;
                foreach (var t in cavity)
                    for (int i = 0; i < 3; i++)
                    {
                        Vertex a = t.v[(i + 1) % 3], b = t.v[(i + 2) % 3];
                        if (inCavity.Contains(t.n[i]) || (a == ea && b == eb) || (a == eb && b == ea)) continue;
                        // Rounding can make the cavity non-star-shaped; drop the offending triangle and try again.
                        if (Orient(a, b, p) <= 0 && !seeds.Contains(t)) bad = t;
                        border.Add((a, b, t.n[i]));
                    }
                if (bad == null) break;
                banned.Add(bad);
            }
            foreach (var t in cavity) t.Dead = true;
            var startingAt = new Dictionary<Vertex, Triangle>();
            foreach (var (a, b, nb) in border)
            {
                Triangle t = NewTriangle(a, b, p);
                t.n[2] = nb;
                if (nb != null) nb.n[nb.Opposite(a, b)] = t;
                startingAt[a] = t;
                last = t;
            }
            foreach (var t in startingAt.Values)
                if (startingAt.TryGetValue(t.v[1], out Triangle next))
                {
                    t.n[0] = next;
                    next.n[1] = t;
                }
            if (ea != null && IsSegment(ea, eb))
            {
                segments.Remove((ea, eb));
                segments.Remove((eb, ea));
                AddSegment(ea, p);
                AddSegment(p, eb);
            }
        }

        /// <summary>
        /// Drops removed triangles and numbers the rest 0..n-1.
        /// </summary>
        private void Finish()
        {
            triangles.RemoveAll(t => t.Dead);
            for (int i = 0; i < triangles.Count; i++)
            {
                triangles[i].ID = i;
                foreach (var v in triangles[i].v) v.Tri = triangles[i];
            }
        }
    }
}
