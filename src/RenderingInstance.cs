namespace TileCutter.Processors
{
    using OsmSharp.Osm.Streams;
	using OsmSharp.UI.Map.Styles;
	using OsmSharp.UI;
	using OsmSharp.UI.Map;
	using OsmSharp.UI.Map.Layers;
	using OsmSharp.Math.Geo;
	using OsmSharp.Math.Geo.Projections;
	using OsmSharp.UI.Renderer;
	using OsmSharp.Osm.Data.Memory;
	using OsmSharp.WinForms.UI.Renderer;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System;

    /// <summary>
    /// Wraps one map with its own renderer, so each instance draws tiles from a single data source
    /// and style.
    /// </summary>
    class RenderingInstance
    {
        /// <summary>
        /// Holds a reference to the map.
        /// </summary>
        private Map _map;

        /// <summary>
        /// Holds a reference to the map renderer.
        /// </summary>
        private MapRenderer<Graphics> _renderer;

        /// <summary>
        /// Creates a new rendering instance for a datasoucer and style interpreter.
        /// </summary>
        public RenderingInstance()
        {
            // use super-fast liteweigh 2D renderer.
            _renderer = new MapRenderer<Graphics>(new GraphicsRenderer2D());

            // build the map.
            _map = new Map(new WebMercator());
        }

        /// <summary>
        /// Gets or sets the map.
        /// </summary>
        private Map Map
        {
            get
            {
                return _map;
            }
            set
            {
                _map = value;
            }
        }

        /// <summary>
        /// Gets or sets the renderer.
        /// </summary>
        private MapRenderer<Graphics> Renderer
        {
            get
            {
                return _renderer;
            }
            set
            {
                _renderer = value;
            }
        }

        /// <summary>
        /// Renders this instance.
        /// </summary>
        public Bitmap Render(int x, int y, int zoom, double width, int tileSize)
        {
            // pixel size of the given width.
            var pixelSize = (float)(9105.745335855496d * width);

            // build a rectangle describing the region.
            var tilesAtZoom = (1 << zoom);
            // The count comes from 1 << zoom, so zoom must stay below 31 for a positive count.
            // With width 360 and zoom 2 there are 4 tiles, each 90 degrees wide.
            var degreesPerTile = width / tilesAtZoom;
            // At zoom 0 the formula would give -degreesPerTile / 2 and move the centre off zero,
            // so a single tile is pinned to 0. With 4 tiles of 90 degrees, x = 0 gives 90 * 2 - 45
            // = 135.
            var centerLon = tilesAtZoom == 1 ? 0.0 : (degreesPerTile * ((tilesAtZoom / 2) - x) - degreesPerTile / 2);
            // This uses the same formula as longitude, but the result is not negated below, so a
            // larger y gives a lower latitude.
            var centerLat = tilesAtZoom == 1 ? 0.0 : (degreesPerTile * ((tilesAtZoom / 2) - y) - degreesPerTile / 2);

            // The longitude is negated here, so x = 0 centres at -135 in the example above.
            var centerLocation = new GeoCoordinate(
                centerLat, -centerLon);

            // The scale grows with the tile count, so each zoom step doubles it.
            var tileMeter = 100 * (tileSize / (double)pixelSize);
            var mapScale = System.Convert.ToSingle(tileMeter * tilesAtZoom);

            // create the bitmap
            var bitmap = new Bitmap(tileSize, tileSize);
            // The graphics object must outlive the render call and is released only after drawing
            // ends.
            var graphics = System.Drawing.Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // default background color
            graphics.FillRectangle(Brushes.Red, 0, 0, tileSize, tileSize);

            // create a view.
            var view = this.Renderer.Create(tileSize, tileSize, this.Map, mapScale, centerLocation,
                false, true);

            // create the view.
            this.Map.ViewChanged(mapScale, centerLocation, view, view);

            // render the image in the buffer
            this.Renderer.Render(graphics, this.Map, view, view, mapScale);

            // release graphical resources.
            graphics.Dispose();

            // The caller owns the bitmap and must dispose it.
            return bitmap;
        }

        /// <summary>
        /// Builds a new rendering instance.
        /// </summary>
        /// <returns></returns>
        public static RenderingInstance Build(OsmStreamSource streamSource,
            StyleInterpreter interpreter)
        {
            // create the rendering instance.
            var renderingInstance = new RenderingInstance();

            // The whole stream is read into memory once for each Build call.
            var dataSource = MemoryDataSource.CreateFrom(streamSource);

            // add osm data.
            renderingInstance.Map.AddLayer(new LayerOsm(dataSource, interpreter, renderingInstance.Map.Projection));

            return renderingInstance;
        }
    }
}
