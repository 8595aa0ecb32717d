// Stand-in for the Rhino CAD host's API (RhinoCommon): crossings of two curves.
namespace Rhino.Geometry.Intersect
{
    public class IntersectionEvent
    {
        public double ParameterA { get; internal set; }
        internal Point3d PointA { get; set; }
    }

    public class CurveIntersections
    {
        private readonly List<IntersectionEvent> events;

        internal CurveIntersections(List<IntersectionEvent> events)
        {
            this.events = events;
        }

        public int Count => events.Count;
        public IntersectionEvent this[int index] => events[index];
    }

    public static class Intersection
    {
        /// <summary>
        /// The points where the two curves cross, one event per point (parallel segments are skipped).
        /// </summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            var events = new List<IntersectionEvent>();
            for (var i = 0; i + 1 < curveA.PointCount; i++)
            {
                for (var j = 0; j + 1 < curveB.PointCount; j++)
                {
                    Point3d a = curveA.Point(i), b = curveA.Point(i + 1), c = curveB.Point(j), d = curveB.Point(j + 1);
                    var denominator = (b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X);
                    // Parallel or overlapping segments give no event here, while Rhino reports
                    // overlaps as events; overlapTolerance is ignored.
                    if (denominator == 0) continue;
                    var u = ((c.X - a.X) * (d.Y - c.Y) - (c.Y - a.Y) * (d.X - c.X)) / denominator;
                    var v = ((c.X - a.X) * (b.Y - a.Y) - (c.Y - a.Y) * (b.X - a.X)) / denominator;
                    if (u < 0 || u > 1 || v < 0 || v > 1) continue;
                    var point = curveA.PointAt(i + u);
                    if (events.Any(e => e.PointA.DistanceTo(point) <= tolerance)) continue;
                    events.Add(new IntersectionEvent { ParameterA = i + u, PointA = point });
                }
            }
            return new CurveIntersections(events);
        }
    }
}
