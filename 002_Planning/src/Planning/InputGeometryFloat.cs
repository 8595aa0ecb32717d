/*
 * Holds the input boundary, entrance points and lines, and facades for planning. The constructor
 * copies each sequence into a list and passes every entrance to RoughProjectionPolygon with the
 * boundary. Simplify alters only the boundary and the facades, in place.
 */
using Geometry.Float;

namespace Planning;

public class InputGeometryFloat
{
    private List<Point2D> entrancePoints;
    private List<Line2D> entranceLines;

    public Polygon2D Boundary { get; set; }

    internal List<Point2D> GetEntrancePoints()
    {
        return entrancePoints;
    }

    internal void SetEntrancePoints(List<Point2D> value)
    {
        entrancePoints = value;
    }

    internal List<Line2D> GetEntranceLines()
    {
        return entranceLines;
    }

    internal void SetEntranceLines(List<Line2D> value)
    {
        entranceLines = value;
    }

    public List<Poly> Facades { get; set; }

    public InputGeometryFloat(Polygon2D boundary, IEnumerable<Point2D> entrancePoints, IEnumerable<Line2D> entranceLines, IEnumerable<Poly> facades)
    {
        Boundary = boundary;
        SetEntrancePoints(entrancePoints.ToList());
        // Boundary must already be assigned, because each entrance point and line uses it in
        // RoughProjectionPolygon.
        GetEntrancePoints().ForEach(point => point.RoughProjectionPolygon(this.Boundary));
        SetEntranceLines(entranceLines.ToList());
        GetEntranceLines().ForEach(line => line.RoughProjectionPolygon(this.Boundary));
        Facades = facades.ToList();
    }

    public void Simplify()
    {
        Boundary.Simplify();
        Facades.ForEach(facade => facade.Simplify());
    }
}
