namespace Geometry
{
    /// <summary>
    /// A point type; only its name is used (as an alias in the settings).
    /// </summary>
    public class Point
    {
    }

    /// <summary>
    /// A vector type; only its name is used (as an alias in the settings).
    /// </summary>
    public class Vector
    {
    }
}
