namespace Geometry.Float
{
    /// <summary>
    /// A straight segment from Points[0] to Points[1].
    /// </summary>
    public class Line2D
    {
        public Point2D[] Points { get; set; }

        public Line2D()
        {
            Points = new Point2D[0];
        }

        public Line2D(Point2D start, Point2D end)
        {
            Points = new[] { start, end };
        }

        public double Length() => Points[0].Distance(Points[1]);

        /// <summary>
        /// The point of the segment nearest to the given point.
        /// </summary>
        internal Point2D ClosestPoint(Point2D point)
        {
            Point2D a = Points[0];
            Point2D b = Points[1];
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            double lengthSquared = dx * dx + dy * dy;
            if (lengthSquared == 0)
            {
                return a.DeepCopy();
            }

            double t = Math.Clamp(((point.X - a.X) * dx + (point.Y - a.Y) * dy) / lengthSquared, 0, 1);
            return new Point2D(a.X + t * dx, a.Y + t * dy);
        }

        /// <summary>
        /// Shortest distance between the two segments; 0 when they cross or touch.
        /// </summary>
        internal double Distance(Line2D other)
        {
            if (Intersects(other))
            {
                return 0;
            }

            return new[]
            {
                Points[0].Distance(other.ClosestPoint(Points[0])),
                Points[1].Distance(other.ClosestPoint(Points[1])),
                other.Points[0].Distance(ClosestPoint(other.Points[0])),
                other.Points[1].Distance(ClosestPoint(other.Points[1])),
            }.Min();
        }

        /// <summary>
        /// Moves both end points onto the nearest points of the polygon's outline.
        /// </summary>
        public void RoughProjectionPolygon(Polygon2D polygon)
        {
            foreach (Point2D point in Points)
            {
                point.RoughProjectionPolygon(polygon);
            }
        }

        private bool Intersects(Line2D other)
        {
            double d1 = Cross(other.Points[0], other.Points[1], Points[0]);
            double d2 = Cross(other.Points[0], other.Points[1], Points[1]);
            double d3 = Cross(Points[0], Points[1], other.Points[0]);
            double d4 = Cross(Points[0], Points[1], other.Points[1]);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        private static double Cross(Point2D a, Point2D b, Point2D c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
    }
}
