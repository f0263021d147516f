// A plain stand-in for the OsmSharp 4 rendering API, which no registry serves: it draws every way
// as a black line and applies no MapCSS rule. OsmSharp 7 reads the OSM-XML.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using static System.Math;
using OsmSharp.Math.Geo;
using OsmSharp.Math.Geo.Projections;
using OsmSharp.Osm.Streams;
using OsmSharp.UI.Renderer;

namespace OsmSharp.Math.Geo
{
    class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }
}

namespace OsmSharp.Math.Geo.Projections
{
    class WebMercator
    {
        public double[] ToPixel(double latitude, double longitude) =>
            new[] { longitude, Log(Tan((90 + latitude) * PI / 360)) * 180 / PI }.Select(degrees => degrees * 91.05745335855496).ToArray();
    }
}

namespace OsmSharp.Osm.Streams
{
    abstract class OsmStreamSource : List<OsmGeo> { }
}

namespace OsmSharp.Osm.Xml.Streams
{
    class XmlOsmStreamSource : OsmStreamSource
    {
        /// <summary>
        /// This stub reads every object from the stream while it is being constructed, whereas
        /// OsmSharp's XML stream source reads objects only when it is enumerated.
        /// </summary>
        public XmlOsmStreamSource(Stream stream) => AddRange(new OsmSharp.Streams.XmlOsmStreamSource(stream));
    }
}

namespace OsmSharp.Osm.Data.Memory
{
    class MemoryDataSource
    {
        public List<OsmGeo> Objects { get; private set; }
        public static MemoryDataSource CreateFrom(OsmStreamSource source) => new MemoryDataSource { Objects = source };
    }
}

namespace OsmSharp.UI.Map.Styles
{
    abstract class StyleInterpreter { }
}

namespace OsmSharp.UI.Map.Styles.MapCSS
{
    class MapCSSInterpreter : StyleInterpreter
    {
        /// <summary>
        /// The stream is never read here, so any style file passes, including an empty one, whereas
        /// OsmSharp's MapCSSInterpreter parses the stream as MapCSS.
        /// </summary>
        public MapCSSInterpreter(Stream stream) { }
    }
}

namespace OsmSharp.UI.Map
{
    class Map
    {
        public Map(WebMercator projection) => Projection = projection;
        public WebMercator Projection { get; }
        public List<Layers.LayerOsm> Layers { get; } = new List<Layers.LayerOsm>();
        public void AddLayer(Layers.LayerOsm layer) => Layers.Add(layer);
        public void ViewChanged(float zoomFactor, GeoCoordinate center, View2D view, View2D extraView) =>
            Layers.ForEach(layer => layer.ViewChanged(view));
    }
}

namespace OsmSharp.UI.Map.Layers
{
    class LayerOsm
    {
        private readonly List<double[][]> _ways;

        public LayerOsm(Osm.Data.Memory.MemoryDataSource data, Styles.StyleInterpreter interpreter, WebMercator projection)
        {
            var nodes = data.Objects.OfType<Node>().ToDictionary(node => node.Id.Value);
            _ways = data.Objects.OfType<Way>().Select(way => way.Nodes.Where(nodes.ContainsKey).Select(id =>
                projection.ToPixel(nodes[id].Latitude.Value, nodes[id].Longitude.Value)).ToArray()).Where(way => way.Length > 1).ToList();
        }

        public List<PointF[]> Lines;
        public void ViewChanged(View2D view) => Lines = _ways.Select(way => way.Select(view.ToPixel).ToArray()).ToList();
    }
}

namespace OsmSharp.UI.Renderer
{
    class View2D
    {
        public System.Func<double[], PointF> ToPixel;
    }

    class MapRenderer<TTarget>
    {
        private readonly Renderer2D<TTarget> _renderer;
        public MapRenderer(Renderer2D<TTarget> renderer) => _renderer = renderer;

        public View2D Create(float width, float height, Map.Map map, float zoomFactor, GeoCoordinate center, bool xInverted, bool yInverted)
        {
            var middle = map.Projection.ToPixel(center.Latitude, center.Longitude);
            return new View2D { ToPixel = point => new PointF(width / 2 + (float)(point[0] - middle[0]) * (xInverted ? -zoomFactor : zoomFactor),
                height / 2 + (float)(point[1] - middle[1]) * (yInverted ? -zoomFactor : zoomFactor)) };
        }

        public void Render(TTarget target, Map.Map map, View2D view, View2D extraView, float zoomFactor) =>
            map.Layers.ForEach(layer => layer.Lines.ForEach(line => _renderer.DrawLine(target, line)));
    }
}

namespace OsmSharp.UI
{
    abstract class Renderer2D<TTarget>
    {
        public abstract void DrawLine(TTarget target, PointF[] points);
    }
}

namespace OsmSharp.WinForms.UI.Renderer
{
    class GraphicsRenderer2D : OsmSharp.UI.Renderer2D<Graphics>
    {
        public override void DrawLine(Graphics target, PointF[] points) => target.DrawLines(Pens.Black, points);
    }
}
