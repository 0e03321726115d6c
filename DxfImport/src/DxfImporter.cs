using CentralDataManager;
using DataModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DxfImport
{
    /// <summary>
    /// Reads the layers, points, lines, polylines and block inserts of an ASCII DXF file (pairs of
    /// group code and value lines) and loads them as nodes and edges into the current input.
    /// </summary>
    public class DxfImporter
    {
        /// <summary>
        /// A POINT (one point), a LINE or polyline (two or more points) or a block INSERT
        /// (BlockName set, insertion point in Points).
        /// </summary>
        private class DxfEntity
        {
            public string Layer = "0";
            public List<Point> Points = new List<Point>();
            public bool IsPoint;
            public bool IsClosed;
            public string BlockName;
            public double ScaleX = 1.0;
            public double ScaleY = 1.0;
            public double Rotation;
        }

        private class DxfBlock
        {
            public Point BasePoint;
            public List<DxfEntity> Entities = new List<DxfEntity>();
        }

        private readonly List<string> layers = new List<string>();
        private readonly Dictionary<string, int> layerIndices = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly List<DxfEntity> entities = new List<DxfEntity>();
        private readonly Dictionary<string, DxfBlock> blocks = new Dictionary<string, DxfBlock>(StringComparer.OrdinalIgnoreCase);

        public string FileName { get; }

        /// <summary>
        /// Layer names by layer key, filled by UpdateLayerCounts.
        /// </summary>
        public Dictionary<int, string> LayerNames { get; } = new Dictionary<int, string>();

        /// <summary>
        /// Number of points and lines per layer key (same keys as LayerNames), filled by UpdateLayerCounts.
        /// </summary>
        public Dictionary<int, int> LayerElementCounts { get; } = new Dictionary<int, int>();

        public DxfImporter(string fileName)
        {
            FileName = fileName;
            string[] lines = File.ReadAllLines(fileName);
            string type = null, section = null;
            List<DxfEntity> target = null;
            DxfEntity entity = null, polyline = null;
            DxfBlock block = null;
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                int code = int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture);
                string value = lines[i + 1].Trim();
                if (code == 0)
                {
                    type = value;
                    entity = null;
                    if (type == "ENDSEC" || type == "ENDBLK")
                        target = null;
                    else if (type == "SEQEND")
                        polyline = null;
                    else if (target != null && (type == "LINE" || type == "POINT" || type == "LWPOLYLINE" || type == "POLYLINE" || type == "INSERT"))
                    {
                        entity = new DxfEntity { IsPoint = type == "POINT", BlockName = type == "INSERT" ? "" : null };
                        target.Add(entity);
                        if (type == "POLYLINE")
                            polyline = entity;
                    }
                }
                else if (type == "SECTION" && code == 2)
                {
                    section = value;
                    target = section == "ENTITIES" ? entities : null;
                }
                else if (type == "LAYER" && section == "TABLES" && code == 2)
                    AddLayer(value);
                else if (type == "BLOCK" && code == 2)
                {
                    block = new DxfBlock();
                    blocks[value] = block;
                    target = block.Entities;
                }
                else if (type == "BLOCK" && block != null && (code == 10 || code == 20))
                    block.BasePoint = code == 10 ? new Point(ParseDouble(value), 0.0) : new Point(block.BasePoint.X, ParseDouble(value));
                else if (type == "VERTEX" && polyline != null && (code == 10 || code == 20))
                    AddCoordinate(polyline, code, value);
                else if (entity != null)
                {
                    if (code == 8)
                        AddLayer(entity.Layer = value);
                    else if (code == 10 || code == 20 || code == 11 || code == 21)
                    {
                        // the point of a POLYLINE header is no vertex
                        if (type != "POLYLINE") AddCoordinate(entity, code, value);
                    }
                    else if (code == 70)
                        entity.IsClosed = (int.Parse(value, CultureInfo.InvariantCulture) & 1) != 0;
                    else if (code == 2 && entity.BlockName != null)
                        entity.BlockName = value;
                    else if (code == 41)
                        entity.ScaleX = ParseDouble(value);
                    else if (code == 42)
                        entity.ScaleY = ParseDouble(value);
                    else if (code == 50)
                        entity.Rotation = ParseDouble(value);
                    else if (code == 67 && value == "1")
                        target.Remove(entity); // paper space
                }
            }
        }

        private static double ParseDouble(string value)
        {
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A code 10/11 starts a new point, a code 20/21 sets the y value of the last point.
        /// </summary>
        private static void AddCoordinate(DxfEntity entity, int code, string value)
        {
            if (code == 10 || code == 11)
                entity.Points.Add(new Point(ParseDouble(value), 0.0));
            else if (entity.Points.Count > 0)
                entity.Points[entity.Points.Count - 1] = new Point(entity.Points[entity.Points.Count - 1].X, ParseDouble(value));
        }

        /// <summary>
        /// Returns the key of the layer, adding the layer if it is not known yet.
        /// </summary>
        private int AddLayer(string name)
        {
            int index;
            if (!layerIndices.TryGetValue(name, out index))
            {
                index = layers.Count;
                layerIndices[name] = index;
                layers.Add(name);
            }
            return index;
        }

        /// <summary>
        /// Adds the points (one point) and line segments (two points) of the entities to result, each
        /// with its layer key. Block inserts are expanded only if expandBlocks is set; entities of a block on
        /// layer 0 take the layer of the insert.
        /// </summary>
        private void Collect(List<DxfEntity> source, Matrix transform, string insertLayer, bool expandBlocks, List<Tuple<int, Point[]>> result)
        {
            foreach (DxfEntity entity in source)
            {
                string layer = insertLayer != null && entity.Layer == "0" ? insertLayer : entity.Layer;
                List<Point> points = entity.Points.Select(p => transform.Transform(p)).ToList();
                if (points.Count == 0)
                    continue;
                if (entity.BlockName != null)
                {
                    DxfBlock block;
                    if (expandBlocks && this.blocks.TryGetValue(entity.BlockName, out block))
                    {
                        Matrix insert = Matrix.Identity;
                        insert.Translate(-block.BasePoint.X, -block.BasePoint.Y);
                        insert.Scale(entity.ScaleX, entity.ScaleY);
                        insert.Rotate(entity.Rotation);
                        insert.Translate(entity.Points[0].X, entity.Points[0].Y);
                        Collect(block.Entities, insert * transform, layer, expandBlocks, result);
                    }
                }
                else if (entity.IsPoint)
                    result.Add(Tuple.Create(AddLayer(layer), new[] { points[0] }));
                else
                {
                    if (entity.IsClosed)
                        points.Add(points[0]);
                    for (int i = 1; i < points.Count; i++)
                    {
                        if (points[i] != points[i - 1])
                            result.Add(Tuple.Create(AddLayer(layer), new[] { points[i - 1], points[i] }));
                    }
                }
            }
        }

        /// <summary>
        /// Points (nodes) and line segments (edges) of the chosen kinds on the given layers (all layers if null).
        /// </summary>
        private List<Tuple<int, Point[]>> GetElements(bool expandBlocks, bool nodes, bool edges, List<int> layers)
        {
            var elements = new List<Tuple<int, Point[]>>();
            Collect(entities, Matrix.Identity, null, expandBlocks, elements);
            return elements.Where(e => (e.Item2.Length == 1 ? nodes : edges) && (layers == null || layers.Contains(e.Item1))).ToList();
        }

        /// <summary>
        /// Fills LayerNames and LayerElementCounts with all layers and the number of elements of the chosen kinds on them.
        /// </summary>
        public void UpdateLayerCounts(bool expandBlocks, bool nodes, bool edges)
        {
            List<Tuple<int, Point[]>> elements = GetElements(expandBlocks, nodes, edges, null);
            LayerNames.Clear();
            LayerElementCounts.Clear();
            for (int i = 0; i < layers.Count; i++)
            {
                LayerNames[i] = layers[i];
                LayerElementCounts[i] = elements.Count(e => e.Item1 == i);
            }
        }

        /// <summary>
        /// Number of points (Item1) and lines (Item2) that LoadDxfElements would load.
        /// </summary>
        public Tuple<int, int> CountDxfElements(bool expandBlocks, bool nodes, bool edges, List<int> layers)
        {
            List<Tuple<int, Point[]>> elements = GetElements(expandBlocks, nodes, edges, layers);
            return Tuple.Create(elements.Count(e => e.Item2.Length == 1), elements.Count(e => e.Item2.Length == 2));
        }

        /// <summary>
        /// Adds the points and lines of the chosen kinds on the given layers as nodes and edges to the
        /// input. Points at the same position become one node. With moveToCenter the centre of the
        /// elements' bounding box is moved to the origin; then all coordinates are multiplied by scale.
        /// </summary>
        public void LoadDxfElements(bool expandBlocks, bool nodes, bool edges, List<int> layers, bool moveToCenter, double scale)
        {
            List<Tuple<int, Point[]>> elements = GetElements(expandBlocks, nodes, edges, layers);
            List<Point> allPoints = elements.SelectMany(e => e.Item2).ToList();
            if (allPoints.Count == 0)
                return;
            Vector offset = new Vector();
            if (moveToCenter)
                offset = new Vector((allPoints.Min(p => p.X) + allPoints.Max(p => p.X)) / 2.0, (allPoints.Min(p => p.Y) + allPoints.Max(p => p.Y)) / 2.0);
            DataInput input = DataManager.Instance.Input;
            var nodesByPosition = new Dictionary<Tuple<double, double>, NodeModel>();

            NodeModel GetNode(Point point)
            {
                Point position = new Point((point.X - offset.X) * scale, (point.Y - offset.Y) * scale);
                var key = Tuple.Create(Math.Round(position.X, 6), Math.Round(position.Y, 6));
                NodeModel node;
                if (!nodesByPosition.TryGetValue(key, out node))
                {
                    node = new NodeModel { X = position.X, Y = position.Y };
                    input.UserNodes.Add(node);
                    nodesByPosition[key] = node;
                }
                return node;
            }

            foreach (Tuple<int, Point[]> element in elements)
            {
                NodeModel start = GetNode(element.Item2[0]);
                if (element.Item2.Length == 1)
                    continue;
                NodeModel end = GetNode(element.Item2[1]);
                if (start == end)
                    continue;
                EdgeModel edge = new EdgeModel();
                edge.StartNode = start;
                edge.EndNode = end;
                input.UserEdges.Add(edge);
            }
        }
    }
}
