namespace TileCutter.Processors
{
    /// <summary>
    /// The files a processor reads and the tiles it cuts into OutputDirectory/zoom/x/y.png.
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
