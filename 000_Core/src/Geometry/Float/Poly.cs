namespace Geometry.Float
{
    /// <summary>
    /// A chain of points; the base of polylines and polygons. Operations change it in place.
    /// </summary>
    public class Poly
    {
        public Point2D[] Points { get; set; }

        public Poly()
        {
            Points = new Point2D[0];
        }

        public Poly(IEnumerable<Point2D> points)
        {
            Points = points.ToArray();
        }

        protected virtual bool Closed => false;

        /// <summary>
        /// The segments between consecutive points, with the closing segment when closed.
        /// </summary>
        public Line2D[] ExplodeToLines()
        {
            int count = Closed ? Points.Length : Points.Length - 1;
            var lines = new Line2D[Math.Max(count, 0)];
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = new Line2D(Points[i].DeepCopy(), Points[(i + 1) % Points.Length].DeepCopy());
            }
            return lines;
        }

        /// <summary>
        /// Removes repeated points and points lying on the segment between their neighbours.
        /// The ends of an open chain stay.
        /// </summary>
        public void Simplify()
        {
            var points = Points.ToList();
            bool changed = true;
            while (changed && points.Count > 2)
            {
                changed = false;
                int first = Closed ? 0 : 1;
                int last = Closed ? points.Count : points.Count - 1;
                for (int i = first; i < last; i++)
                {
                    Point2D previous = points[(i - 1 + points.Count) % points.Count];
                    Point2D next = points[(i + 1) % points.Count];
                    Point2D current = points[i];
                    if (current.Same(previous) || current.Distance(new Line2D(previous, next).ClosestPoint(current)) < GeoFloat.Epsilon)
                    {
                        points.RemoveAt(i);
                        changed = true;
                        break;
                    }
                }
            }
            Points = points.ToArray();
        }

        public void Translate(Point2D vector)
        {
            foreach (Point2D point in Points)
            {
                point.Translate(vector);
            }
        }

        /// <summary>
        /// Rotates counter-clockwise about the origin.
        /// </summary>
        public void Rotate(double angle)
        {
            Rotate(new Point2D(), angle);
        }

        public void Rotate(Point2D anchor, double angle)
        {
            foreach (Point2D point in Points)
            {
                point.Rotate(anchor, angle);
            }
        }

        /// <summary>
        /// Mirrors in the YZ plane: x becomes -x.
        /// </summary>
        public void MirrorYZ()
        {
            foreach (Point2D point in Points)
            {
                point.ReflectYZ();
            }
        }
    }

    /// <summary>
    /// An open chain of points.
    /// </summary>
    public class Polyline2D : Poly
    {
        public Polyline2D()
        {
        }

        public Polyline2D(IEnumerable<Point2D> points) : base(points)
        {
        }

        public Polyline2D DeepCopy() => new Polyline2D(Points.Select(p => p.DeepCopy()));

        /// <summary>
        /// Shortest distance to any of the polylines; double.MaxValue when there are none.
        /// </summary>
        public double Distance(List<Polyline2D> others)
        {
            double best = double.MaxValue;
            Line2D[] lines = ExplodeToLines();
            foreach (Polyline2D other in others)
            {
                foreach (Line2D otherLine in other.ExplodeToLines())
                {
                    foreach (Line2D line in lines)
                    {
                        best = Math.Min(best, line.Distance(otherLine));
                    }
                }
            }
            return best;
        }
    }
}
