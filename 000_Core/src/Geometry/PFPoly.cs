using ClipperLib;

namespace Geometry
{
    public partial class PFPoly
    {
        /// <summary>
        /// A copy with its own point array, of the same runtime type.
        /// </summary>
        public PFPoly DeepCopyPFPoly()
        {
            var copy = (PFPoly)MemberwiseClone();
            copy.Points = (IntPoint[])Points.Clone();
            return copy;
        }

        /// <summary>
        /// Mirrors in place about the y axis (x becomes -x). The point order is kept, so the winding flips.
        /// </summary>
        public void MirrorYZ()
        {
            Points = Points.Select(p => new IntPoint(-p.X, p.Y)).ToArray();
        }

        /// <summary>
        /// Rotates in place about the anchor by angle radians (counter-clockwise), rounding to whole units.
        /// </summary>
        public void Rotate(IntPoint anchor, double angle)
        {
            Points = Points.Select(p => LineMath.Rotate(p, anchor, angle)).ToArray();
        }

        public void Translate(IntPoint vector)
        {
            Points = Points.Select(p => new IntPoint(p.X + vector.X, p.Y + vector.Y)).ToArray();
        }

        /// <summary>
        /// Scales in place about the anchor by sx and sy; coordinates snap to multiples of snapping.
        /// </summary>
        public void Scale(IntPoint anchor, double sx, double sy, long snapping)
        {
            Points = Points.Select(p => LineMath.Scale(p, anchor, sx, sy, snapping)).ToArray();
        }

        /// <summary>
        /// Reverses the point order in place.
        /// </summary>
        public void Reverse()
        {
            Points = Points.Reverse().ToArray();
        }

        /// <summary>
        /// Drops repeated consecutive points.
        /// </summary>
        public virtual void RemoveDuplicatePoints()
        {
            Points = PolyMath.RemoveDuplicates(Points, false);
        }

        /// <summary>
        /// Drops repeated points and points lying straight between their neighbours. The ends of an open chain stay.
        /// </summary>
        public virtual void Simplify()
        {
            Points = PolyMath.Simplify(Points, false);
        }
    }
}
