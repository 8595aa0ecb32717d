namespace Geometry.Float
{
    /// <summary>
    /// A closed interval [Min, Max] of doubles.
    /// </summary>
    public class Domain1D
    {
        public double Min { get; set; }
        public double Max { get; set; }

        public Domain1D()
        {
        }

        public Domain1D(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// An axis-aligned box: X and Y are the intervals it spans.
    /// </summary>
    public struct Domain2D
    {
        public Domain1D X { get; set; }
        public Domain1D Y { get; set; }

        /// <summary>
        /// The smallest box holding all the points.
        /// </summary>
        public Domain2D(IEnumerable<Point2D> points)
        {
            X = new Domain1D(points.Min(p => p.X), points.Max(p => p.X));
            Y = new Domain1D(points.Min(p => p.Y), points.Max(p => p.Y));
        }

        /// <summary>
        /// The four corners counter-clockwise from (min x, min y).
        /// </summary>
        public Point2D[] Corners()
        {
            return new[]
            {
                new Point2D(X.Min, Y.Min),
                new Point2D(X.Max, Y.Min),
                new Point2D(X.Max, Y.Max),
                new Point2D(X.Min, Y.Max),
            };
        }
    }
}
