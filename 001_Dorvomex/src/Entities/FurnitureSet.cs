/*
 * Groups one layout's furniture into point items, polyline items and corner items. Each transform
 * (mirror, rotate, translate, scale) is applied to all three lists with the same arguments.
 * Distance scores how far this set lies from another. DeepCopy rebuilds every item so the copy can
 * be transformed separately. Scale ends by pulling kitchen fridges to half their width from nearby
 * kitchen wall vertices.
 */
using ClipperLib;
using Geometry;
using Dorvomex.Furnishing;
using Dorvomex.Furnishing.Entities;
using Dorvomex.DrawingPlan;

namespace Dorvomex.Entities;

public class FurnitureSet
{
    private List<FurniturePoint> _points;
    private List<FurnitureLine> _polys;
    private List<FurnitureCorner> _corners;

    public List<FurniturePoint> Points
    {
        get => _points;
        set => _points = value;
    }
    public List<FurnitureLine> Polys
    {
        get => _polys;
        set => _polys = value;
    }
    public List<FurnitureCorner> Corners
    {
        get => _corners;
        set => _corners = value;
    }

    public FurnitureSet(List<FurniturePoint> furniturePoints, List<FurnitureLine> furniturePolys, List<FurnitureCorner> furnitureCorners)
    {
        Points = furniturePoints;
        Polys = furniturePolys;
        Corners = furnitureCorners;
    }

    /// <summary>
    /// Lower means closer. Each point adds its distance to the nearest point of the other set,
    /// capped at 100, e.g. nearest distances 30 and 250 add 30 + 100 = 130. If this set has points
    /// and the other has none, Enumerable.Min throws.
    /// </summary>
    public double Distance(FurnitureSet other)
    {
        var currentDistance = Points.Sum(i => Math.Min(100, other.Points.Min(p => p.Point.Distance(i.Point))));

        foreach(var wall in Polys)
        {         
            // Each polyline adds the smallest summed vertex-to-polyline distance over the other
            // set's polylines, at most 100; with no other polylines it adds 100.
            var polyDistance = 100.0;
            foreach(var line in other.Polys)
            {
                polyDistance = Math.Min(polyDistance, wall.Polyline.Points.Sum(i => line.Polyline.Distance(i)));      
            }
            currentDistance += polyDistance;
        }        

        return currentDistance;
    }

    public void MirrorYZ()
    {
        Points.ForEach(i => i.MirrorYZ());
        Polys.ForEach(i => i.MirrorYZ());
        Corners.ForEach(i => i.MirrorYZ());
    }
    /// <summary>
    /// Every item turns about the same anchor; point items also advance their Rotation angle.
    /// </summary>
    public void Rotate(IntPoint anchor, double rotation)
    {
        for(int i = 0; i < Points.Count; i++)
        {
            Points[i].Rotate(anchor, rotation);
        }

        for(int i = 0; i < Polys.Count; i++)
        {
            Polys[i].Rotate(anchor, rotation);
        }

        for(int i = 0; i < Corners.Count; i++)
        {
            Corners[i].Rotate(anchor, rotation);
        }
    }
    /// <summary>
    /// Moves only geometry, so angles and flags stay unchanged.
    /// </summary>
    public void Translate(IntPoint vector)
    {
        Points.ForEach(i => {i.Point.Translate(vector);});
        Polys.ForEach(i => {i.Polyline.Translate(vector);});
        Corners.ForEach(i => {i.Line.Translate(vector);});
    }

    public FurnitureSet DeepCopy()
        => new(Points.Select(i => i.DeepCopy()).ToList(), Polys.Select(i => i.DeepCopy()).ToList(), Corners.Select(i => i.DeepCopy()).ToList());

    /// <summary>
    /// scaler's Item1 and Item2 go to polylines and corners as the two axis factors, and all three
    /// lists share one snapping distance.
    /// </summary>
    public void Scale(IntPoint anchor, Tuple<double, double> scaler, long snappingDistance)
    {
        Points.ForEach(i => {i.Point.Scale(anchor, scaler, snappingDistance);});
        Polys.ForEach(i => {i.Polyline.Scale(anchor, scaler.Item1, scaler.Item2, snappingDistance);});
        Corners.ForEach(i => {i.Line.Scale(anchor, scaler.Item1, scaler.Item2, snappingDistance);});

        // A fridge within half its library width ±50 of a kitchen wall vertex moves toward that
        // vertex by the excess, e.g. width 600 and a vertex 320 away gives a move of 20, leaving
        // it 300 away.
        foreach(var fridge in Points)
        {
            if(fridge.FurnitureType == FurnitureType.KitchenFridge)
            {
                foreach(var wall in Polys.Where(i => i.FurnitureType == FurnitureType.Kitchen).Select(i => i.Polyline))
                {
                    foreach(var point in wall.Points)
                    {
                        var distance = fridge.Point.Distance(point);
                        // The 0.00001 margins let distances exactly at the ±50 edges still count.
                        if(distance < ((FurnitureLibrary.GetFurnitureWidth(FurnitureType.KitchenFridge)/2) + 50) + 0.00001 && distance > ((FurnitureLibrary.GetFurnitureWidth(FurnitureType.KitchenFridge)/2) - 50) - 0.00001)
                        {
                            var vectorFridge = Geo.VectorTwoPoint(fridge.Point.ToIntPoint(), point);

                            var nextFridge = Geo.TranslatePoint(
                                fridge.Point.ToIntPoint(),
                                vectorFridge,
                                Geo.VectorLength(vectorFridge) - FurnitureLibrary.GetFurnitureWidth(FurnitureType.KitchenFridge)/2
                            );

                            // Later vertices are tested against this new position, so one fridge
                            // can move more than once.
                            fridge.Point = new PFPoint(nextFridge);
                        }
                    }
                }
            }
        }
    }
}
