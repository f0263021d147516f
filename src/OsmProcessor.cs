/*
 * Checks an instruction set, then on a worker thread reads the OSM-XML and MapCSS files into one
 * RenderingInstance and renders every tile from the minimum to the maximum zoom as a PNG under
 * OutputDirectory/zoom/x/y.png. A failure during processing comes back as the task's message
 * rather than as a thrown exception. ProgressChanged fires once per saved tile, on the worker
 * thread.
 */
namespace TileCutter.Processors
{
    using OsmSharp.Osm.Xml.Streams;
    using OsmSharp.UI.Map.Styles.MapCSS;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Cuts the tiles of an OSM-XML file styled by a MapCSS file.
    /// </summary>
    class OsmProcessor : IProcessor
    {
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Returns the message of the first check that fails, in the order files, folder, sizes,
        /// zoom, or null when all pass; for example Width 4 with TileSize 0 gives the size message.
        /// </summary>
        public string Validate(InstructionSet instructions)
        {
            if (!File.Exists(instructions.InputPath)) return "No input file.";
            if (!File.Exists(instructions.StylePath)) return "No style file.";
            if (!Directory.Exists(instructions.OutputDirectory)) return "No output directory.";
            if (instructions.Width <= 0 || instructions.TileSize <= 0) return "Width and tile size must be positive.";
            // A maximum of 30 keeps 1 << zoom a positive int in the loops of Process.
            if (instructions.MinimumZoom < 0 || instructions.MinimumZoom > instructions.MaximumZoom || instructions.MaximumZoom > 30)
                return "Zoom must be 0 <= minimum <= maximum <= 30.";
            return null;
        }

        /// <summary>
        /// If Process throws, the returned task ends with the message of the first inner exception;
        /// if it succeeds, the task ends with null.
        /// </summary>
        public Task<string> StartProcessing(InstructionSet instructions) =>
            Task.Run(() => Process(instructions)).ContinueWith(task => task.Exception?.InnerException.Message);

        private void Process(InstructionSet instructions)
        {
            // Both streams are closed as soon as Build returns, so Build has to read everything it
            // needs before then.
            RenderingInstance instance;
            using (var input = File.OpenRead(instructions.InputPath))
            using (var style = File.OpenRead(instructions.StylePath))
                instance = RenderingInstance.Build(new XmlOsmStreamSource(input), new MapCSSInterpreter(style));
            long total = 0, done = 0;
            // Adds 4^zoom tiles per level, in long because 4^30 does not fit an int; zooms 0 to 1
            // give 1 + 4 = 5.
            for (var zoom = instructions.MinimumZoom; zoom <= instructions.MaximumZoom; zoom++) total += 1L << 2 * zoom;
            for (var zoom = instructions.MinimumZoom; zoom <= instructions.MaximumZoom; zoom++)
                for (var x = 0; x < 1 << zoom; x++)
                    for (var y = 0; y < 1 << zoom; y++)
                    {
                        // Creates any missing zoom and x folders and leaves existing ones alone,
                        // so repeating it for each y does no harm.
                        var folder = Directory.CreateDirectory($"{instructions.OutputDirectory}/{zoom}/{x}").FullName;
                        using (var bitmap = instance.Render(x, y, zoom, instructions.Width, instructions.TileSize))
                            bitmap.Save($"{folder}/{y}.png");
                        // The increment counts the tile just saved; with 5 tiles the reported
                        // values are 20, 40, 60, 80 and 100.
                        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs((int)(++done * 100 / total), null));
                    }
        }
    }
}
