namespace TileCutter.Processors
{
    /// <summary>
    /// Tells a processor which OSM-XML and MapCSS files to read, which tiles to cut and where to
    /// write them: OutputDirectory/zoom/x/y.png.
    /// </summary>
    class InstructionSet
    {
        public string InputPath { get; set; }

        public string StylePath { get; set; }

        public string OutputDirectory { get; set; }

        public double Width { get; set; }

        public int TileSize { get; set; }

        public int MinimumZoom { get; set; }

        public int MaximumZoom { get; set; }
    }
}
