namespace Geometry.Float
{
    /// <summary>
    /// A point or vector with double coordinates. Operations change it in place.
    /// </summary>
    public class Point2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2D()
        {
        }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static Point2D operator -(Point2D a, Point2D b) => new Point2D(a.X - b.X, a.Y - b.Y);

        public Point2D DeepCopy() => new Point2D(X, Y);

        public double Distance(Point2D other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));

        /// <summary>
        /// True when both coordinates differ by less than GeoFloat.Epsilon.
        /// </summary>
        public bool Same(Point2D other) => Math.Abs(X - other.X) < GeoFloat.Epsilon && Math.Abs(Y - other.Y) < GeoFloat.Epsilon;

        public void Translate(Point2D vector)
        {
            X += vector.X;
            Y += vector.Y;
        }

        /// <summary>
        /// Rotates counter-clockwise about the origin.
        /// </summary>
        public void Rotate(double angle)
        {
            Rotate(new Point2D(), angle);
        }

        /// <summary>
        /// Rotates counter-clockwise about the anchor.
        /// </summary>
        public void Rotate(Point2D anchor, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            double dx = X - anchor.X;
            double dy = Y - anchor.Y;
            X = anchor.X + dx * cos - dy * sin;
            Y = anchor.Y + dx * sin + dy * cos;
        }

        /// <summary>
        /// Reflects in the XZ plane: y becomes -y.
        /// </summary>
        public void ReflectXZ()
        {
            Y = -Y;
        }

        /// <summary>
        /// Reflects in the YZ plane: x becomes -x.
        /// </summary>
        public void ReflectYZ()
        {
            X = -X;
        }

        /// <summary>
        /// Moves the point onto the nearest point of the polygon's outline.
        /// </summary>
        public void RoughProjectionPolygon(Polygon2D polygon)
        {
            Point2D closest = null;
            double best = double.MaxValue;
            foreach (Line2D edge in polygon.ExplodeToLines())
            {
                Point2D candidate = edge.ClosestPoint(this);
                double distance = Distance(candidate);
                if (distance < best)
                {
                    best = distance;
                    closest = candidate;
                }
            }

            X = closest.X;
            Y = closest.Y;
        }

        public override string ToString() => $"({X}, {Y})";
    }
}
