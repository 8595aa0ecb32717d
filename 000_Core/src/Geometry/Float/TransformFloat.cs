namespace Geometry.Float
{
    /// <summary>
    /// A placement applied in this order: reflect (x becomes -x) when Reflection is set, rotate
    /// about the origin by Rotation, then move by Translation.
    /// </summary>
    public class TransformFloat
    {
        public bool Reflection { get; set; }
        public double Rotation { get; set; }
        public Point2D Translation { get; set; }

        public TransformFloat()
        {
        }

        public TransformFloat(bool reflection, double rotation, Point2D translation)
        {
            Reflection = reflection;
            Rotation = rotation;
            Translation = translation;
        }
    }
}
