/*
 * Works in a new temporary folder for each test. One test cuts tiles for a single two-node way
 * through Program.Main and checks where pixels were drawn. The other breaks one rule at a time and
 * expects OsmProcessor to return a message each time.
 */
namespace TileCutter.Tests
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using TileCutter.Processors;
    using Xunit;

    public class TileCutterTests
    {
        private readonly string _folder = Directory.CreateDirectory(Path.GetTempPath() + Guid.NewGuid()).FullName;

        /// <summary>
        /// Writes the given OSM and an empty style. MinimumZoom stays 0, so zooms 0 and 1 give five
        /// tiles.
        /// </summary>
        private InstructionSet Valid(string osm = "<osm/>")
        {
            File.WriteAllText(_folder + "/a.osm", osm);
            File.WriteAllText(_folder + "/a.css", "");
            return new InstructionSet { InputPath = _folder + "/a.osm", StylePath = _folder + "/a.css",
                OutputDirectory = _folder, Width = 4, TileSize = 64, MaximumZoom = 1 };
        }

        /// <summary>
        /// Returns the indices, y * 64 + x, of every pixel in a 64 by 64 tile whose colour is not
        /// red.
        /// </summary>
        private int[] Drawn(string tile)
        {
            using (var bitmap = new Bitmap($"{_folder}/{tile}.png"))
                return Enumerable.Range(0, 4096).Where(i => bitmap.GetPixel(i % 64, i / 64).ToArgb() != Color.Red.ToArgb()).ToArray();
        }

        [Fact]
        public void MainCutsTheTilesOrRejectsAnotherArgumentCount()
        {
            Valid("<osm><node id='1' lat='0.5' lon='0.5'/><node id='2' lat='1.5' lon='1.5'/><way id='3'><nd ref='1'/><nd ref='2'/></way></osm>");
            Assert.Equal(0, Program.Main(new[] { _folder + "/a.osm", _folder + "/a.css", _folder, "4", "64", "0", "1" }));
            // 16 pixels a degree, north up: the way runs from pixel 40,24 to 56,8.
            var drawn = Drawn("0/0/0");
            Assert.True(drawn.Any() && drawn.All(i => i % 64 > 37 && i % 64 < 59 && i / 64 > 5 && i / 64 < 27));
            // Both nodes lie north and east of latitude and longitude 0, and at zoom 1 only the
            // tile at x 1, y 0 is expected to be drawn on.
            foreach (var tile in new[] { "0/0", "0/1", "1/0", "1/1" })
                Assert.Equal(tile == "1/0", Drawn("1/" + tile).Any());
            Assert.Equal(2, Program.Main(new string[0]));
        }

        [Fact]
        public void ProcessorReturnsAMessageForEachFault()
        {
            var processor = new OsmProcessor();
            Assert.Null(processor.Validate(Valid()));
            // Each action breaks one rule on a fresh valid set; MinimumZoom 2 exceeds MaximumZoom
            // 1.
            foreach (var fault in new Action<InstructionSet>[] { i => i.InputPath = "", i => i.StylePath = "", i => i.OutputDirectory = "",
                i => i.TileSize = 0, i => i.MinimumZoom = 2, i => i.MaximumZoom = 31 })
            {
                var instructions = Valid();
                fault(instructions);
                Assert.NotNull(processor.Validate(instructions));
            }
            // The truncated XML makes processing fail, and the failure comes back as the task's
            // message.
            Assert.NotNull(processor.StartProcessing(Valid("<osm><node")).Result);
        }
    }
}
