// Stand-in for the old Clipper library (namespace ClipperLib), which is not served on NuGet.
// The project uses only its integer point: IntPoint, with long X and Y, its constructors and
// equality. Clipping itself is done by Clipper2 in Core.
namespace ClipperLib
{
    public struct IntPoint : IEquatable<IntPoint>
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(IntPoint a, IntPoint b) => a.X == b.X && a.Y == b.Y;

        public static bool operator !=(IntPoint a, IntPoint b) => !(a == b);

        public bool Equals(IntPoint other) => this == other;

        public override bool Equals(object obj) => obj is IntPoint other && this == other;

        public override int GetHashCode() => HashCode.Combine(X, Y);

        public override string ToString() => $"({X}, {Y})";
    }
}
