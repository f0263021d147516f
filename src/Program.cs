/*
 * Parses seven arguments into an instruction set, checks it, runs an OsmProcessor while progress
 * overwrites one console line, and returns 0, 1 or 2.
 */
namespace TileCutter
{
    using System;
    using TileCutter.Processors;

    /// <summary>
    /// Cuts tiles from the command line.
    /// </summary>
    static class Program
    {
        internal static int Main(string[] args)
        {
            // A wrong count gives 2 before any file is read.
            if (args.Length != 7)
            {
                Console.WriteLine("Usage: TileCutter input.osm style.mapcss output-directory width tile-size minimum-zoom maximum-zoom");
                return 2;
            }
            var instructions = new InstructionSet
            {
                InputPath = args[0], StylePath = args[1], OutputDirectory = args[2],
                Width = double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture), TileSize = int.Parse(args[4]),
                MinimumZoom = int.Parse(args[5]), MaximumZoom = int.Parse(args[6])
            };
            IProcessor processor = new OsmProcessor();
            processor.ProgressChanged += (sender, e) => Console.Write($"\r{e.ProgressPercentage}%");
            // A validation message skips processing; otherwise Result blocks until every tile is
            // written.
            var message = processor.Validate(instructions) ?? processor.StartProcessing(instructions).Result;
            Console.WriteLine(Environment.NewLine + (message ?? "Done."));
            return message == null ? 0 : 1;
        }
    }
}
