/*
 * Writes tiny ASCII DXF files from group code and value pairs and checks the importer: layer names
 * and element counts per layer, loading chosen layers into DataManager input with shared nodes,
 * scaling and centering, and block inserts that only appear when blocks are enabled. Each test
 * resets the shared DataManager first.
 */
using CentralDataManager;
using DxfImport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Pollux.Tests
{
    [Collection("Model")]
    public class DxfImportTests
    {
        /// <summary>
        /// Writes "code,value;code,value;..." as an ASCII DXF file to a temp path and reads it.
        /// </summary>
        private static DxfImporter Read(string pairs)
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dxf");
            File.WriteAllLines(fileName, pairs.Split(';').SelectMany(p => p.Split(',')));
            return new DxfImporter(fileName);
        }

        private static IEnumerable<Tuple<double, double>> NodePositions()
        {
            // Rounds to six places so tiny floating errors from scaling and rotation do not break
            // the exact tuple comparison.
            return DataManager.Instance.Input.UserNodes.Select(n => Tuple.Create(Math.Round(n.X, 6), Math.Round(n.Y, 6)));
        }

        [Fact]
        public void LayersLinesAndClosedPolyline_CountedAndLoadedWithSharedNodes()
        {
            DataManager.Instance.ResetAll();
            // Layer Linien holds two lines; layer Platte holds a closed polyline of four vertices
            // and a point; layer Leer holds nothing.
            var dxf = Read("0,SECTION;2,TABLES;0,TABLE;2,LAYER;0,LAYER;2,Linien;0,LAYER;2,Platte;0,LAYER;2,Leer;0,ENDTAB;0,ENDSEC;" +
                "0,SECTION;2,ENTITIES;0,LINE;8,Linien;10,0;20,0;11,4;21,0;0,LINE;8,Linien;10,4;20,0;11,4;21,2;" +
                "0,POLYLINE;8,Platte;66,1;70,1;10,0;20,0;0,VERTEX;8,Platte;10,4;20,2;0,VERTEX;8,Platte;10,0;20,2;" +
                "0,VERTEX;8,Platte;10,0;20,0;0,VERTEX;8,Platte;10,4;20,0;0,SEQEND;0,POINT;8,Platte;10,2;20,1;0,ENDSEC;0,EOF");

            dxf.UpdateLayerCounts(false, true, true);
            Assert.Equal(new[] { "Linien", "Platte", "Leer" }, dxf.LayerNames.Values);
            Assert.Equal(new[] { 2, 5, 0 }, dxf.LayerNames.Keys.Select(k => dxf.LayerElementCounts[k]));
            // Layer 1 alone gives one point and four segments of the closed polyline.
            Assert.Equal(Tuple.Create(1, 4), dxf.CountDxfElements(false, true, true, new List<int> { 1 }));

            // Scale 0.5 then centering: (4,2) becomes (2,1), and minus the centre (1,0.5) gives
            // (1,0.5).
            dxf.LoadDxfElements(false, true, true, new List<int> { 0, 1 }, true, 0.5);
            var input = DataManager.Instance.Input;
            Assert.Equal(new[] { Tuple.Create(-1.0, -0.5), Tuple.Create(1.0, -0.5), Tuple.Create(1.0, 0.5), Tuple.Create(-1.0, 0.5), Tuple.Create(0.0, 0.0) }, NodePositions());
            // Both lines lie on polyline segments, yet 2 + 4 = 6 edges remain: nodes at equal
            // positions are shared but matching edges are not merged.
            Assert.Equal(6, input.UserEdges.Count);
            // Node (4,0), now (1,-0.5), joins both lines and two polyline segments.
            Assert.Equal(4, input.UserNodes[1].ConnectedEdges.Count);

            // The empty layer Leer adds no nodes or edges.
            dxf.LoadDxfElements(false, true, true, new List<int> { 2 }, true, 1.0);
            Assert.Equal(5, input.UserNodes.Count);
            Assert.Equal(6, input.UserEdges.Count);
        }

        [Fact]
        public void BlockInsert_LoadedTransformedOnlyWithBlocks()
        {
            DataManager.Instance.ResetAll();
            // Block Winkel has base point (1,0) and an open polyline (1,0),(2,0),(2,1); the insert
            // places it at (10,5) with scale 2 and 90° rotation.
            var dxf = Read("0,SECTION;2,BLOCKS;0,BLOCK;8,0;2,Winkel;70,0;10,1;20,0;" +
                "0,LWPOLYLINE;8,0;90,3;70,0;10,1;20,0;10,2;20,0;10,2;20,1;0,ENDBLK;0,ENDSEC;" +
                "0,SECTION;2,ENTITIES;0,INSERT;8,Bloecke;2,Winkel;10,10;20,5;41,2;42,2;50,90;0,ENDSEC;0,EOF");

            // With the first argument false the block insert is not counted at all.
            Assert.Equal(Tuple.Create(0, 0), dxf.CountDxfElements(false, true, true, new List<int> { 0, 1 }));
            dxf.UpdateLayerCounts(true, true, true);
            Assert.Equal(new[] { "0", "Bloecke" }, dxf.LayerNames.Values);
            // Layer 0 holds only the block definition, which counts 0; the insert on Bloecke
            // counts as two segments.
            Assert.Equal(new[] { 0, 2 }, dxf.LayerElementCounts.Values);

            dxf.LoadDxfElements(true, true, true, new List<int> { 1 }, false, 1.0);
            // Minus the base point, times 2 and rotated 90°, (2,1) becomes (2,2) then (-2,2), plus
            // (10,5) gives (8,7).
            Assert.Equal(new[] { Tuple.Create(10.0, 5.0), Tuple.Create(10.0, 7.0), Tuple.Create(8.0, 7.0) }, NodePositions());
            Assert.Equal(2, DataManager.Instance.Input.UserEdges.Count);
        }
    }
}
