namespace Geometry.Float
{
    /// <summary>
    /// An outline with holes cut out of it.
    /// </summary>
    public class Polygon2DWithHoles
    {
        public Polygon2D Boundary { get; set; }
        public List<Polygon2D> Holes { get; set; } = new();

        public Polygon2DWithHoles()
        {
        }

        public Polygon2DWithHoles(Polygon2D boundary, List<Polygon2D> holes)
        {
            Boundary = boundary;
            Holes = holes;
        }

        /// <summary>
        /// Area of the outline minus the areas of the holes.
        /// </summary>
        public double Area() => Boundary.Area() - Holes.Sum(h => h.Area());

        /// <summary>
        /// True when the point lies inside the outline and outside every hole.
        /// </summary>
        internal bool Contains(Point2D point) => Inside(Boundary, point) && !Holes.Any(h => Inside(h, point));

        private static bool Inside(Polygon2D polygon, Point2D point)
        {
            bool inside = false;
            Point2D[] points = polygon.Points;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                if ((points[i].Y > point.Y) != (points[j].Y > point.Y) &&
                    point.X < (points[j].X - points[i].X) * (point.Y - points[i].Y) / (points[j].Y - points[i].Y) + points[i].X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
