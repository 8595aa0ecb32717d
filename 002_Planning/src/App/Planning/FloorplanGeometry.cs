/*
 * Bundles a polygon, a point and an optional array of polylines so they can be mirrored, rotated,
 * translated and scaled together in place. The constructors store DeepCopy results rather than the
 * given objects, so the transforms act on those copies. The two-argument constructor leaves the
 * polylines null, so each transform handles the polygon and point first and returns early when
 * there are no polylines.
 */
using Geometry;

namespace App.Planning;

internal class FloorplanGeometry
{
    private PFPolygon polygon;

    private PFPoint point;

    /// <summary>
    /// Null when built with the two-argument constructor; every transform and Clone check for this.
    /// </summary>
    private PFPolyline[] polylines;

    internal PFPolygon GetPolygon()
    {
        return polygon;
    }

    internal void SetPolygon(PFPolygon value)
    {
        polygon = value;
    }

    internal PFPoint GetPoint()
    {
        return point;
    }

    internal void SetPoint(PFPoint value)
    {
        point = value;
    }

    internal PFPolyline[] GetPolylines()
    {
        return polylines;
    }

    internal void SetPolylines(PFPolyline[] value)
    {
        polylines = value;
    }

    internal FloorplanGeometry(PFPolygon polygon, PFPoint point, PFPolyline[] polylines)
    {
        SetPolygon(polygon.DeepCopy());
        SetPoint(point.DeepCopy());
        SetPolylines(polylines.Select(polyline => polyline.DeepCopy()).ToArray());
    }

    internal FloorplanGeometry(PFPolygon polygon, PFPoint point)
    {
        SetPolygon(polygon.DeepCopy());
        SetPoint(point.DeepCopy());
    }

    internal void MirrorYz()
    {
        GetPolygon().MirrorYZ();
        GetPoint().MirrorYZ();
        if (GetPolylines() == null)
        {
            return;
        }

        foreach (var polyline in GetPolylines())
        {
            polyline.MirrorYZ();
        }
    }

    /// <summary>
    /// rotationStep is turned into a rotation once by Geo.OrthogonalIntRotationToRotation. The same
    /// rotation about the same origin is then applied to every part so they stay aligned.
    /// </summary>
    internal void Rotate(ClipperLib.IntPoint origin, int rotationStep)
    {
        var rotation = Geo.OrthogonalIntRotationToRotation(rotationStep);
        GetPolygon().Rotate(origin, rotation);
        GetPoint().Rotate(origin, rotation);
        if (GetPolylines() == null)
        {
            return;
        }

        foreach (var polyline in GetPolylines())
        {
            polyline.Rotate(origin, rotation);
        }
    }

    internal void Translate(ClipperLib.IntPoint offset)
    {
        GetPolygon().Translate(offset);
        GetPoint().Translate(offset);
        if (GetPolylines() == null)
        {
            return;
        }

        for (var i = 0; i < GetPolylines().Length; i++)
        {
            GetPolylines()[i].Translate(offset);
        }
    }

    /// <summary>
    /// The null-polylines case is kept separate because the three-argument constructor would call
    /// Select on a null array and throw.
    /// </summary>
    internal FloorplanGeometry Clone()
    {
        if (GetPolylines() == null)
        {
            return new FloorplanGeometry(GetPolygon().DeepCopy(), GetPoint().DeepCopy());
        }
        else
        {
            return new FloorplanGeometry(GetPolygon().DeepCopy(), GetPoint().DeepCopy(), GetPolylines().Select(polyline => polyline.DeepCopy()).ToArray());
        }
    }

    /// <summary>
    /// The polygon and the polylines take the two factors separately, while the point takes the
    /// tuple whole. All parts use the same origin.
    /// </summary>
    internal void Scale(ClipperLib.IntPoint origin, Tuple<double, double> factors)
    {
        GetPolygon().Scale(origin, factors.Item1, factors.Item2, 1);
        GetPoint().Scale(origin, factors, 1);
        if (GetPolylines() == null)
        {
            return;
        }

        for (var i = 0; i < GetPolylines().Length; i++)
        {
            GetPolylines()[i].Scale(origin, factors.Item1, factors.Item2, 1);
        }
    }
}
