using Clipper2Lib;

namespace Geometry.Float
{
    /// <summary>
    /// A closed outline; the last point is not repeated.
    /// </summary>
    public class Polygon2D : Poly
    {
        /// <summary>
        /// Edges whose directions, taken modulo π/2, differ by less than this share one main
        /// direction.
        /// </summary>
        private const double DirectionTolerance = 0.01;

        private const double HalfPi = Math.PI / 2;

        public Polygon2D()
        {
        }

        public Polygon2D(IEnumerable<Point2D> points) : base(points)
        {
        }

        protected override bool Closed => true;

        public Polygon2D DeepCopy() => new Polygon2D(Points.Select(p => p.DeepCopy()));

        /// <summary>
        /// Signed area: positive when the points run counter-clockwise.
        /// </summary>
        private double SignedArea()
        {
            double sum = 0;
            for (int i = 0; i < Points.Length; i++)
            {
                Point2D a = Points[i];
                Point2D b = Points[(i + 1) % Points.Length];
                sum += a.X * b.Y - b.X * a.Y;
            }
            return sum / 2;
        }

        public double Area() => Math.Abs(SignedArea());

        /// <summary>
        /// The centre of mass of the enclosed area.
        /// </summary>
        public Point2D Centroid()
        {
            double area = SignedArea();
            double x = 0;
            double y = 0;
            for (int i = 0; i < Points.Length; i++)
            {
                Point2D a = Points[i];
                Point2D b = Points[(i + 1) % Points.Length];
                double cross = a.X * b.Y - b.X * a.Y;
                x += (a.X + b.X) * cross;
                y += (a.Y + b.Y) * cross;
            }
            return new Point2D(x / (6 * area), y / (6 * area));
        }

        public Domain2D MakeBoundingBox() => new Domain2D(Points);

        /// <summary>
        /// The main direction of the outline in [0, π/2): edge directions are taken modulo π/2
        /// and the direction with the largest total edge length wins.
        /// </summary>
        public double MainRotation()
        {
            Line2D[] lines = ExplodeToLines();
            double[] directions = lines.Select(l => Direction(l)).ToArray();
            double[] lengths = lines.Select(l => l.Length()).ToArray();
            double bestDirection = 0;
            double bestLength = -1;
            for (int i = 0; i < directions.Length; i++)
            {
                double total = 0;
                for (int j = 0; j < directions.Length; j++)
                {
                    double difference = Math.Abs(directions[i] - directions[j]);
                    if (Math.Min(difference, HalfPi - difference) < DirectionTolerance)
                    {
                        total += lengths[j];
                    }
                }

                if (total > bestLength)
                {
                    bestLength = total;
                    bestDirection = directions[i];
                }
            }
            return bestDirection;
        }

        internal PathD ToPath() => new PathD(Points.Select(p => new PointD(p.X, p.Y)));

        private static double Direction(Line2D line)
        {
            double angle = Math.Atan2(line.Points[1].Y - line.Points[0].Y, line.Points[1].X - line.Points[0].X);
            angle %= HalfPi;
            if (angle < 0)
            {
                angle += HalfPi;
            }
            return angle >= HalfPi ? 0 : angle;
        }
    }
}
