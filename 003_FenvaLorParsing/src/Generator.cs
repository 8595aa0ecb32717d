/*
 * Turns the parsed centerlines into outline curves in the active Rhino document. Wall centerlines
 * are cut open at doors, and window spans are cut out of exterior walls. Walls are thickened, and
 * interior walls are clipped by exterior walls and windows and then united. Kitchen and closet
 * lines become strips clipped by the growing allExteriorWalls list, so interior pieces must be
 * added to it before the furniture step. Results go to the "Generated Wall", "Generated Window",
 * "Generated Kitchen" and "Generated Closet" layers.
 */
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino;
using RhinoUtils;
using Rhino.DocObjects;
using Utils;
using Dorvomex.Settings;

namespace FenvaLor.Parsing;

internal class Generator
{
    private readonly DocumentGeometry documentGeometry;
    private readonly Conversion conversion;
    /// <summary>
    /// Wall widths are used by ThickenCurves without conversion, unlike the Dorvomex depths and
    /// door widths that pass through conversion.
    /// </summary>
    private readonly double interiorWallWidth;
    private readonly double exteriorWallWidth;

    public Generator(DocumentGeometry documentGeometry, Conversion conversion, double interiorWallWidth, double exteriorWallWidth)
    {
        this.documentGeometry = documentGeometry;
        this.conversion = conversion;
        this.interiorWallWidth = interiorWallWidth;
        this.exteriorWallWidth = exteriorWallWidth;
    }

    internal void GenerateAdditionalGeometry()
    {
        var doc = RhinoDoc.ActiveDoc;

        // Split Doors from Entrance door for easier comparison
        var entranceDoorPoints = documentGeometry.DoorPoints.Where(dp => ((InstanceObject)dp).InstanceDefinition.Name.Contains("Entrance"));
        var doorPoints = documentGeometry.DoorPoints.Where(dp => !((InstanceObject)dp).InstanceDefinition.Name.Contains("Entrance"));

        // Split Curves and Generate Walls from BIM centerline
        var splitCenterLinesInteriorWalls = SplitCenterLinesWithDoors(documentGeometry.CenterLinesInteriorWalls, doorPoints, conversion);
        var splitCenterLinesExteriorWalls = SplitCenterLinesWithDoors(documentGeometry.CenterLinesExteriorWalls, entranceDoorPoints, conversion);

        // Get Windows which lie on exterior walls
        var windowsOnExteriorWalls = documentGeometry.CenterLinesWindow.Where(w => documentGeometry.CenterLinesExteriorWalls.Any(cw => cw.Touches(w.PointAtNormalizedLength(0.5))));

        // Splice Windows from ExteriorWalls
        var (exteriorWalls, exteriorWindows) = RhinoGeometry.SegmentBasedDifference(splitCenterLinesExteriorWalls, windowsOnExteriorWalls);

        // Join fragmented Lines
        var joinedExteriorWindows = Curve.JoinCurves(exteriorWindows);

        // Thicken Walls
        var generatedInteriorWalls = splitCenterLinesInteriorWalls.ThickenCurves(interiorWallWidth).ToList();

        // Exterior walls and windows share one thickness, and both go into allExteriorWalls, so
        // interior walls are trimmed wherever they meet either.
        var generatedExteriorWalls = exteriorWalls.ThickenCurves(exteriorWallWidth);
        var generatedExteriorWindows = windowsOnExteriorWalls.ThickenCurves(exteriorWallWidth);

        List<Curve> allExteriorWalls = new();
        allExteriorWalls.AddRange(generatedExteriorWalls);
        allExteriorWalls.AddRange(generatedExteriorWindows);

        // A square of interiorWallWidth per endpoint of the unsplit centerlines joins the interior
        // pieces. Endpoints come from the original lines, so the ends created at door openings get
        // no patch and the openings stay open.
        generatedInteriorWalls.AddRange(documentGeometry.CenterLinesInteriorWalls
            .SelectMany(w => w.EndPoints())
            .Select(p => p.ToRectangle(interiorWallWidth, interiorWallWidth)));
        // Cuts away the parts of interior walls that overlap exterior walls or windows; the union
        // then merges the remaining pieces into outlines.
        var interiorWallPieces = RhinoGeometry.CreateBooleanDifference(generatedInteriorWalls, allExteriorWalls);
        var generatedInteriorWallCurves = RhinoGeometry.SafeCurveCreateBooleanUnion(interiorWallPieces);
        AddCurvesToDoc(doc, generatedInteriorWallCurves, "Generated Wall");
        // The interior wall pieces join the cutting set so furniture outlines are clipped by every
        // wall. Their united outlines would not do: a ring of walls has an inner outline too, and
        // the room inside it would be cut away as wall.
        allExteriorWalls.AddRange(interiorWallPieces);

        // Generate Kitchen and Closet
        AddLineBasedFurniture(doc, conversion, documentGeometry.CenterLinesInteriorWalls, documentGeometry.CenterLinesExteriorWalls, documentGeometry.KitchenLines, interiorWallWidth, exteriorWallWidth, allExteriorWalls, "Generated Kitchen", Furniture.widthKitchen);

        // Deep kitchen lines go to the same layer as ordinary kitchens and differ only in depth.
        AddLineBasedFurniture(doc, conversion, documentGeometry.CenterLinesInteriorWalls, documentGeometry.CenterLinesExteriorWalls, documentGeometry.KitchenDeepLines, interiorWallWidth, exteriorWallWidth, allExteriorWalls, "Generated Kitchen", Furniture.widthKitchenThicc);

        AddLineBasedFurniture(doc, conversion, documentGeometry.CenterLinesInteriorWalls, documentGeometry.CenterLinesExteriorWalls, documentGeometry.ClosetLines, interiorWallWidth, exteriorWallWidth, allExteriorWalls, "Generated Closet", Furniture.widthCloset);

        // Union exterior walls
        var unitedExteriorWalls = RhinoGeometry.SafeCurveCreateBooleanUnion(generatedExteriorWalls);
        AddCurvesToDoc(doc, unitedExteriorWalls, "Generated Wall");

        // Generate Windows
        // 1. Exterior
        var generatedExteriorWindowsExterior = joinedExteriorWindows.ThickenCurves(conversion.DorvomexScalarToRhinoScalar(Drawing.glassWidth));
        var generatedInteriorWindowsExterior = joinedExteriorWindows.ThickenCurves(exteriorWallWidth);

        AddCurvesToDoc(doc, generatedExteriorWindowsExterior, "Generated Window");
        AddCurvesToDoc(doc, generatedInteriorWindowsExterior, "Generated Window");
    }

    /// <summary>
    /// Runs as an iterator, so the work repeats on each enumeration. For each centerline it finds
    /// doors whose insertion point lies on the line and lists where a circle of half the door width
    /// around the point crosses the line. It splits there and drops the pieces touching a door
    /// point. Example: a line from 0 to 5000 along X, door at 2000 and width converting to 900
    /// gives radius 450, splits at 1550 and 2450, and drops the middle piece.
    /// </summary>
    private IEnumerable<Curve> SplitCenterLinesWithDoors(IEnumerable<Curve> centerLines, IEnumerable<RhinoObject> doorPoints, Conversion conversion)
    {
        foreach (var w in centerLines)
        {
            List<double> doorIntersections = new();
            List<Point3d> locs = new();
            foreach (var dp in doorPoints)
            {
                var door = (InstanceObject)dp;
                var doorLoc = door.InsertionPoint;
                w.ClosestPoint(doorLoc, out var t);
                // The door point must lie on this line within AlmostEqualsZero tolerance; doors on
                // other lines are skipped.
                if (w.PointAt(t).DistanceTo(doorLoc).AlmostEqualsZero())
                {
                    var furnitureType = door.GetFurnitureType();
                    // Door types missing from the width table are ignored and leave the wall
                    // uncut.
                    if (Furniture.doorWidths.ContainsKey(furnitureType))
                    {
                        var doorRadius =
                            conversion.DorvomexScalarToRhinoScalar(Furniture.doorWidths[furnitureType]) / 2;
                        var doorCircle = new Circle(doorLoc, doorRadius);
                        var doorIntersection = Intersection.CurveCurve(w, doorCircle.ToNurbsCurve(), 0.1, 0.1);
                        if (doorIntersection != null)
                        {
                            for (var i = 0; i < doorIntersection.Count; i++)
                            {
                                doorIntersections.Add(doorIntersection[i].ParameterA);
                            }
                            locs.Add(doorLoc);
                        }
                    }
                }
            }
            // A piece touching any door point on this line lies inside an opening and is
            // discarded. With no intersections the line should pass through as it was, unless
            // SplitIfPossible returns otherwise.
            foreach (var splitCurve in w.SplitIfPossible(doorIntersections).Where(s => locs.All(loc => !s.Touches(loc))))
            {
                yield return splitCurve;
            }
        }
    }

    private static void AddCurvesToDoc(RhinoDoc doc, IEnumerable<Curve> curves, string layerName)
    {
        // Attributes come from the named layer, so every curve added by the other overload lands
        // on that layer.
        var attributes = doc.AttributesFromLayer(layerName);
        AddCurvesToDoc(doc, curves, attributes);
    }

    private static void AddCurvesToDoc(RhinoDoc doc, IEnumerable<Curve> curves, ObjectAttributes attributes)
    {
        foreach (var curve in curves)
        {
            doc.Objects.AddCurve(curve, attributes);
        }
    }

    /// <summary>
    /// The depth is given in Dorvomex units and converted; furniture is clipped against allWalls, which
    /// the caller has filled with walls and windows.
    /// </summary>
    private void AddLineBasedFurniture(RhinoDoc doc, Conversion conversion, IEnumerable<Curve> centerLinesInteriorWalls, IEnumerable<Curve> centerLinesExteriorWalls, IEnumerable<Curve> furnitureLines, double interiorWallWidth, double exteriorWallWidth, List<Curve> allWalls, string layerName, long depth)
    {
        var furnitureSegments = new List<Curve>();
        foreach (var furnitureLine in furnitureLines)
        {
            var segments = furnitureLine.SafeDuplicateSegments();
            foreach (var furnitureSegment in segments)
            {
                // A positive value means the segment runs on a wall centerline and must first move
                // off it by half that wall's width.
                var furnitureThickness = GetAdditionalDepth(furnitureSegment, centerLinesInteriorWalls, centerLinesExteriorWalls, interiorWallWidth, exteriorWallWidth);
                if (furnitureThickness > 0)
                {
                    var offsetCurves =
                        furnitureSegment.Offset(RhinoGeometry.XYPlane, furnitureThickness, 0.01, CurveOffsetCornerStyle.Sharp); // Move curves by exterior/interior half wall width
                    // Only the first offset result is used; a segment the offset can't move adds no
                    // furniture.
                    var offsetCurve = offsetCurves?.FirstOrDefault();
                    if (offsetCurve == null) continue;
                    var thickenedOffsetCurve =
                        offsetCurve.ThickenNonClosedCurveByOffset(conversion.DorvomexScalarToRhinoScalar(depth));
                    furnitureSegments.Add(thickenedOffsetCurve);
                }
                else
                {
                    // Segments away from walls are thickened where they are drawn, and a null
                    // result is skipped.
                    var thickenedCurve = furnitureSegment.ThickenNonClosedCurveByOffset(conversion.DorvomexScalarToRhinoScalar(depth));
                    if (thickenedCurve != null) furnitureSegments.Add(thickenedCurve);
                }
            }
        }
        // Segments are united first so that touching strips make one outline before the walls and
        // windows are cut away.
        var generatedFurniture = RhinoGeometry.CreateBooleanDifference(Curve.CreateBooleanUnion(furnitureSegments, 0.01), allWalls);
        AddCurvesToDoc(doc, generatedFurniture, layerName);
    }

    private double GetAdditionalDepth(Curve furnitureSegment, IEnumerable<Curve> centerLinesInteriorWalls, IEnumerable<Curve> centerLinesExteriorWalls, double interiorWallWidth, double exteriorWallWidth)
    {
        // Exterior walls are checked first, so a segment touching both kinds gets half the
        // exterior width; with an exterior width of 300 it moves 150.
        if (furnitureSegment.SegmentBasedIntersectionBool(centerLinesExteriorWalls)) return exteriorWallWidth / 2;
        if (furnitureSegment.SegmentBasedIntersectionBool(centerLinesInteriorWalls)) return interiorWallWidth / 2;
        // A zero result sends the caller down the no-offset branch.
        return 0;
    }
}
