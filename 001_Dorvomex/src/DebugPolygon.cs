/*
 * Holds a polygon together with a color string as a plain mutable pair.
 */
using Geometry;


namespace Dorvomex
{
	public class DebugPolygon
	{
		PFPolygon _polygon;
		string _color;
		public DebugPolygon(string color, PFPolygon polygon)
		{
			Color = color;
			Polygon = polygon;
		}

		public PFPolygon Polygon { get => _polygon; set => _polygon = value; }
		public string Color { get => _color; set => _color = value; }
	}
}
