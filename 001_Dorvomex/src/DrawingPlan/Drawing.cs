/*
 * Builds the drawable geometry of a floor plan in one pass from the constructor: walls first, then
 * windows, doors and furniture. Each step fills public collections that later steps and
 * Rotate/Translate read. Wall lines from the plan are cut at door positions, thickened and
 * unioned, with squares at line ends, and the interior wall pieces are clipped against the
 * exterior union. Facade lines are split into the entrance line, window lines and wall stubs
 * beside windows. Furniture becomes points snapped to walls, polygons built from furniture lines,
 * and kitchen and closet lines whose ends and offsets depend on the wall widths in the custom
 * settings.
 */
using ClipperLib;
using Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using Dorvomex.DoorPlacing.PlacePoint;
using Dorvomex.Drawing;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Furnishing.Entities;
using Dorvomex.FurniturePlacing;
using Dorvomex.FurniturePlacing.FurnitureLivingPlacing;
using Dorvomex.Settings;
using Dorvomex.Walls;

namespace Dorvomex.DrawingPlan
{
    public partial class Drawing
    {
        /// <summary>
        /// The plan passed in; every drawing step reads rooms, boundary, entrance and walls from
        /// it.
        /// </summary>
        private readonly Plan _plan;

        private IList<PFPolygon> _walls;
        private IList<PFPolygon> _interiorWalls;
        /// <summary>
        /// Filled as a side effect of _findDifferenceOfOuterWallsAndDoors with inner set, so it is
        /// complete once _drawWalls has run.
        /// </summary>
        private List<PFPolygon> _interiorWallsAboveDoors = new List<PFPolygon>();

        public Drawing(Plan plan)
        {
            _plan = plan;
            // Order matters: _drawWalls sets Walls, which kitchen polygons are later clipped
            // against, and _drawDoors adds door objects to FurniturePoints before the furniture is
            // appended.
            _drawWalls();
            _drawWindows();
            _drawDoors();
            _drawFurniture();
        }

        /// <summary>
        /// Applies the same rotation about anchor to every drawn collection so they stay aligned. A
        /// new collection must be added here and in Translate, or it will be left behind.
        /// </summary>
        public void Rotate(IntPoint anchor, double angle)
        {
            foreach (PFPolygon wall in Walls)
                wall.Rotate(anchor, angle);
            foreach (PFPolygon wall in InteriorWalls)
                wall.Rotate(anchor, angle);
            foreach (PFPolygon wall in InteriorWallsAboveDoors)
                wall.Rotate(anchor, angle);
            foreach (PFPolygon wall in ExteriorWalls)
                wall.Rotate(anchor, angle);
            foreach (PFPolygon wall in ExteriorWallsAboveDoors)
                wall.Rotate(anchor, angle);
            foreach (PFPolygon glass in Glass)
                glass.Rotate(anchor, angle);
            foreach (PFPolygon frame in WindowFrames)
                frame.Rotate(anchor, angle);
            foreach (PFPolyline door in Doors)
                door.Rotate(anchor, angle);
            foreach (FurnitureObject furniture in FurniturePoints)
                furniture.Rotate(anchor, angle);
            foreach (FurniturePolygon furniturePolygon in FurniturePolygons)
                furniturePolygon.Rotate(anchor, angle);
            foreach (PFLine closetContent in ClosetsContents)
                closetContent.Rotate(anchor, angle);
            foreach (PFLine closetLine in ClosetLines)
                closetLine.Rotate(anchor, angle);
            // Only the line of each KitchenLines entry is rotated; its int value is not geometry.
            foreach (Tuple<PFLine, int> kitchenLine in KitchenLines)
                kitchenLine.Item1.Rotate(anchor, angle);
            foreach (LineFurnitureDrawing furnitureLine in FurnitureLines)
                furnitureLine.Rotate(anchor, angle);
        }

        /// <summary>
        /// Mirrors Rotate: every collection moves by the same vector, and KitchenLines again moves
        /// through Item1 only.
        /// </summary>
        public void Translate(IntPoint vector)
        {
            foreach (PFPolygon wall in Walls)
                wall.Translate(vector);
            foreach (PFPolygon wall in InteriorWalls)
                wall.Translate(vector);
            foreach (PFPolygon wall in InteriorWallsAboveDoors)
                wall.Translate(vector);
            foreach (PFPolygon wall in ExteriorWalls)
                wall.Translate(vector);
            foreach (PFPolygon wall in ExteriorWallsAboveDoors)
                wall.Translate(vector);
            foreach (PFPolygon glass in Glass)
                glass.Translate(vector);
            foreach (PFPolygon frame in WindowFrames)
                frame.Translate(vector);
            foreach (PFPolyline door in Doors)
                door.Translate(vector);
            foreach (FurnitureObject furniture in FurniturePoints)
                furniture.Translate(vector);
            foreach (FurniturePolygon furniturePolygon in FurniturePolygons)
                furniturePolygon.Translate(vector);
            foreach (PFLine closetContent in ClosetsContents)
                closetContent.Translate(vector);
            foreach (PFLine closetLine in ClosetLines)
                closetLine.Translate(vector);
            foreach (Tuple<PFLine, int> kitchenLine in KitchenLines)
                kitchenLine.Item1.Translate(vector);
            foreach (LineFurnitureDrawing furnitureLine in FurnitureLines)
                furnitureLine.Translate(vector);
        }

        /// <summary>
        /// All walls
        /// </summary>
        public IList<PFPolygon> Walls { get => _walls; set => _walls = value; }

        public IList<PFPolygon> InteriorWalls { get => _interiorWalls; set => _interiorWalls = value; }

        /// <summary>
        /// Only fills in those walls that are above the doors
        /// </summary>
        public List<PFPolygon> InteriorWallsAboveDoors
        {
            get => _interiorWallsAboveDoors;
            set => _interiorWallsAboveDoors = value;
        }

        private IList<PFPolygon> _exteriorWalls;
        /// <summary>
        /// On the outside of the plan facade
        /// </summary>
        public IList<PFPolygon> ExteriorWalls { get => _exteriorWalls; set => _exteriorWalls = value; }

        /// <summary>
        /// Filled as a side effect of _findDifferenceOfOuterWallsAndDoors with inner unset, that
        /// is, with the entrance door strip.
        /// </summary>
        private List<PFPolygon> _exteriorWallsAboveDoors = new List<PFPolygon>();
        public List<PFPolygon> ExteriorWallsAboveDoors
        {
            get => _exteriorWallsAboveDoors;
            set => _exteriorWallsAboveDoors = value;
        }

        private List<PFPolygon> _glass = new List<PFPolygon>();
        /// <summary>
        /// This is the inner part of the windows
        /// </summary>
        public List<PFPolygon> Glass { get => _glass; set => _glass = value; }

        private List<PFPolygon> _windowFrames = new List<PFPolygon>();
        public List<PFPolygon> WindowFrames { get => _windowFrames; set => _windowFrames = value; }

        private List<PFPolyline> _doors = new List<PFPolyline>();
        public List<PFPolyline> Doors { get => _doors; set => _doors = value; }

        /// <summary>
        /// Takes a fresh facade split and moves the facade line holding the entrance into a list
        /// that is then dropped. It draws a window on each remaining line longer than
        /// minFacadeLengthForWindow. Shorter lines get none, which matches the full-length wall
        /// that _findWallsBesideWindows yields for them.
        /// </summary>
        private void _drawWindows()
        {
            var allFacadeLines = _findApartmentFacade(_plan);
            List<PFLine> entranceWalls = new List<PFLine>();
            _findEntranceWalls(ref allFacadeLines, ref entranceWalls);

            foreach (var facadeLine in allFacadeLines)
            {
                if (facadeLine.Length() > Dorvomex.Settings.Drawing.minFacadeLengthForWindow)
                {
                    _drawWindow(facadeLine);
                }
            }
        }

        /// <summary>
        /// Both ends are pulled in by facadeExtension before thickening, which leaves room at each
        /// end for the stubs from _findWallsBesideWindows. The glass is a 60-wide band and the
        /// frame a band as wide as the exterior wall. The line passed in is itself shortened.
        /// </summary>
        private void _drawWindow(PFLine facadeLine)
        {
            facadeLine.Extend(-Dorvomex.Settings.Drawing.facadeExtension, -Dorvomex.Settings.Drawing.facadeExtension);
            Glass.Add(facadeLine.Thicken(60));
            WindowFrames.Add(facadeLine.Thicken(CustomSettingsPresenter.CustomSettings.SelectedWallWidthExterior));
        }

        /// <summary>
        /// Wall outlines come from three sources. Interior wall lines have their door gaps cut out.
        /// Back wall lines, together with the entrance facade line and the stubs beside windows,
        /// have the entrance gap cut out. Square caps sit at line ends. These are unioned three
        /// ways: all walls, exterior only and interior only, and the interior union is then clipped
        /// by the exterior one.
        /// </summary>
        private void _drawWalls()
        {
            List<PFLine> allInnerWallsLines = _plan.GetAllInteriorWalls();
            // Square caps of half the interior wall width at interior line endpoints that do not
            // touch the plan boundary, filling the joints between interior walls.
            IEnumerable<PFPolygon> interiorWallCorners = Geo.CreateSquares(
                allInnerWallsLines.SelectMany(x => x.Points).Where(i => IsIntPointOutside(i)),
                CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior()
                );
            // Interior lines are cut at every door connection vertex, which also records the walls
            // above those doors. The pieces are filtered with KeepLongLines and thickened to the
            // interior wall width.
            var interiorWalls = Geo.ThickenMultiPoints(Geo.KeepLongLines(_findDifferenceOfOuterWallsAndDoors(allInnerWallsLines, true), 1), CustomSettingsPresenter.CustomSettings.SelectedWallWidthInterior);

            List<PFLine> backWallLines = Geo.PolylinesToLines(_plan.BackWall);
            IEnumerable<PFPolygon> backWallSquares = CreateWallSquares(backWallLines, CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior());


            List<PFLine> apartmentFacadeLines = _findApartmentFacade(_plan);
            // After this call, the facade line holding the entrance is in backWallLines, so its
            // door gap is cut together with the back wall below. apartmentFacadeLines keeps only
            // the other facade lines.
            _findEntranceWalls(ref apartmentFacadeLines, ref backWallLines);
            IEnumerable<PFPolygon> facadeSquares = CreateWallSquares(apartmentFacadeLines, CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior());

            // Stubs beside windows, and whole facade lines too short for a window, join the back
            // wall lines so they are thickened as exterior wall. The window span between the stubs
            // is not thickened here.
            backWallLines.AddRange(_findWallsBesideWindows(apartmentFacadeLines));

            // Only the entrance gap is cut from these lines. The doorway strip is recorded in
            // ExteriorWallsAboveDoors rather than in Walls.
            IEnumerable<PFPolygon> exteriorWallsAbove = Geo.ThickenMultiPoints(Geo.KeepLongLines(_findDifferenceOfOuterWallsAndDoors(backWallLines, false), 1), CustomSettingsPresenter.CustomSettings.SelectedWallWidthExterior);

            List<PFPolygon> allWalls = new List<PFPolygon>();
            allWalls.AddRange(interiorWalls);
            allWalls.AddRange(exteriorWallsAbove);
            allWalls.AddRange(backWallSquares);
            allWalls.AddRange(interiorWallCorners);
            allWalls.AddRange(facadeSquares);

            // The union merges overlapping caps and bands into one set of outlines.
            Walls = Geo.Union(allWalls).ToList();

            List<PFPolygon> exteriorWalls = new List<PFPolygon>();
            exteriorWalls.AddRange(exteriorWallsAbove);
            exteriorWalls.AddRange(backWallSquares);
            exteriorWalls.AddRange(facadeSquares);
            ExteriorWalls = Geo.Union(exteriorWalls).ToList();

            List<PFPolygon> interiorWallPieces = new List<PFPolygon>();
            interiorWallPieces.AddRange(interiorWalls);
            interiorWallPieces.AddRange(interiorWallCorners);

            IEnumerable<PFPolygon> interiorWallUnion = Geo.Union(interiorWallPieces);

            // Must run after ExteriorWalls is assigned, because each interior union piece is
            // clipped by it. An interior wall crossing an exterior wall may therefore split into
            // several polygons.
            InteriorWalls = interiorWallUnion.SelectMany(InteriorWallsPartitionedByExteriorWalls).ToList();
        }

        /// <summary>
        /// Moves the first facade line that touches the entrance point from allFacadeLines to
        /// entranceWalls, then stops. If no line touches it, both lists are left unchanged.
        /// Removing inside the loop causes no skipped element only because the method returns right
        /// after.
        /// </summary>
        private void _findEntranceWalls(ref List<PFLine> allFacadeLines, ref List<PFLine> entranceWalls)
        {
            for (int i = 0; i < allFacadeLines.Count; i++)
            {
                if (allFacadeLines[i].Touches(_plan.Entrance.Point.ToIntPoint()))
                {
                    entranceWalls.Add(allFacadeLines[i]);
                    allFacadeLines.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Cuts a door-wide gap out of each line at every door point that touches it. Interior
        /// lines use all door connection vertices, each with its own width; otherwise only the plan
        /// entrance is used, with entranceDoorWidth. The door strips are also thickened into the
        /// above-door collections as a side effect.
        /// </summary>
        private List<PFLine> _findDifferenceOfOuterWallsAndDoors(List<PFLine> lines, bool inner)
        {
            var doorsWithWidths = new List<Tuple<IntPoint, int>>();
            if (inner)
            {
                doorsWithWidths.AddRange(_plan.EnumerateAllDoorConnectionVertices());
            }
            else
            {
                doorsWithWidths.Add(Tuple.Create(_plan.Entrance.Point.ToIntPoint(), Furniture.entranceDoorWidth));
            }

            var forReturn = new List<PFLine>();
            foreach (var apartmentSegment in lines)
            {
                // Each door line is centred on the door point along the segment's direction. For
                // example, a 900 door at (1000,0) on a horizontal segment gives the line from
                // (1450,0) to (550,0). The width is halved with integer division, so an odd width
                // loses one unit. The query is lazy and is evaluated again by each of the two
                // calls below.
                var doorLines = doorsWithWidths.Where(i => apartmentSegment.Touches(i.Item1))
                                .Select(i =>
                                    new PFLine(
                                        i.Item1.Move(Geo.ScaleVectorToAbsoluteLength(apartmentSegment.ToVector(), i.Item2 / 2)),
                                        i.Item1.Move(Geo.ScaleVectorToAbsoluteLength(apartmentSegment.ToVector(), -i.Item2 / 2))
                                    )
                                );
                CreateInteriorWallsAboveDoors(doorLines, inner);
                forReturn.AddRange(apartmentSegment.AxisAlignedDifference(doorLines));
            }
            return forReturn;
        }

        /// <summary>
        /// Adds the door strips, thickened to the interior or exterior wall width, to
        /// InteriorWallsAboveDoors or ExteriorWallsAboveDoors. Walls itself only holds the walls
        /// with the gaps cut out.
        /// </summary>
        private void CreateInteriorWallsAboveDoors(IEnumerable<PFLine> doorLines, bool inner)
        {
            if (inner)
            {
                InteriorWallsAboveDoors.AddRange(
                    doorLines.Select(i => i.Thicken(CustomSettingsPresenter.CustomSettings.SelectedWallWidthInterior))
                );

            }
            else
            {
                ExteriorWallsAboveDoors.AddRange(
                    doorLines.Select(i => i.Thicken(CustomSettingsPresenter.CustomSettings.SelectedWallWidthExterior))
                );
            }
        }

        /// <summary>
        /// Yields the wall parts of facade lines. A line no longer than minFacadeLengthForWindow is
        /// all wall. A longer one yields an inward stub at each end, facadeExtension minus half the
        /// exterior width long. For example, with settings of 400 and 150 each stub is 250 long,
        /// ending 150 before the window's shortened end.
        /// </summary>
        private IEnumerable<PFLine> _findWallsBesideWindows(List<PFLine> facadeLines)
        {
            foreach (PFLine facadeLine in facadeLines)
            {
                if (facadeLine.Length() <= Dorvomex.Settings.Drawing.minFacadeLengthForWindow)
                {
                    yield return facadeLine;
                    continue;
                }
                IntPoint extension = Geo.ScaleVectorToAbsoluteLength(facadeLine.ToVector(),
                    Dorvomex.Settings.Drawing.facadeExtension - CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior());
                yield return new PFLine(facadeLine.Start(), Geo.TranslatePoint(facadeLine.Start(), extension));
                // The vector is negated so the end stub points back toward the start.
                yield return new PFLine(facadeLine.End(), Geo.TranslatePoint(facadeLine.End(), Geo.NegateVector(extension)));
            }
        }

        /// <summary>
        /// Collects every room's facade as single segments, each further split by that room's
        /// NonRoomWall lines.
        /// </summary>
        private List<PFLine> _findApartmentFacade(Plan plan)
        {
            var allFacadeLines = new List<PFLine>();
            foreach (Room room in plan.Rooms)
            {
                foreach (var facadePolyline in room.Facade)
                {
                    foreach (var facadeLine in facadePolyline.ExplodeToLines())
                    {
                        allFacadeLines.AddRange(facadeLine.SplitWithLines(room.NonRoomWall));
                    }
                }
            }
            return allFacadeLines;
        }

        /// <summary>
        /// For each room with an entrance, the door symbol is turned perpendicular to the room
        /// boundary at the entrance point. It is flipped by half a turn when the door does not open
        /// inwards, then mirrored as the entrance says.
        /// </summary>
        private void _drawDoors()
        {
            for (int i = 0; i < _plan.Rooms.Length; i++)
            {
                var room = _plan.Rooms[i];
                DoorPoint entrance = room.Entrance;
                if (entrance != null)
                {
                    FurnitureObject door = FurnitureLibrary.GetFurniture(entrance.DoorType, null);
                    double rotation = room.Boundary.FindRotationPerpVector(entrance.Point.ToIntPoint());
                    if (!entrance.Inwards)
                    {
                        rotation += Math.PI;
                    }
                    door.Generate_MirrorAndRotate(entrance.Mirrored, rotation, entrance.Point.ToIntPoint());
                    foreach (PFPolyline doorPolyline in door.Polylines)
                    {
                        // Deep copies keep the Doors entries apart from the polylines held by the
                        // door object. That object is itself added to FurniturePoints and
                        // transformed separately by Rotate and Translate.
                        Doors.Add(doorPolyline.DeepCopy());
                    }
                    FurniturePoints.Add(door);
                }
            }
        }

        public List<FurnitureObject> FurniturePoints { get => _furniturePoints; set => _furniturePoints = value; }
        public List<FurniturePolygon> FurniturePolygons { get => _furniturePolygons; set => _furniturePolygons = value; }
        public List<PFLine> ClosetsContents { get => _closetsOverlay; set => _closetsOverlay = value; }
        public List<PFLine> ClosetLines { get => _closetLines; set => _closetLines = value; }
        public List<Tuple<PFLine, int>> KitchenLines { get => _kitchenLines; set => _kitchenLines = value; }
        public List<LineFurnitureDrawing> FurnitureLines { get => _furnitureLines; set => _furnitureLines = value; }

        private List<FurnitureObject> _furniturePoints = new List<FurnitureObject>();
        private List<FurniturePolygon> _furniturePolygons = new List<FurniturePolygon>();
        private List<PFLine> _closetsOverlay = new List<PFLine>();
        private List<PFLine> _closetLines = new List<PFLine>();
        private List<Tuple<PFLine, int>> _kitchenLines = new List<Tuple<PFLine, int>>();
        private List<LineFurnitureDrawing> _furnitureLines = new List<LineFurnitureDrawing>();

        /// <summary>
        /// For each room with any furniture options, a preferred index past the end is reset to 0
        /// (with three options, 3 becomes 0). The current set's line furniture is drawn first, then
        /// its points and corners. Lines come first because fridge points snap to KitchenLines.
        /// Polygons and closet contents are built once all rooms are done.
        /// </summary>
        private void _drawFurniture()
        {
            for (int i = 0; i < _plan.Rooms.Length; i++)
            {
                var room = _plan.Rooms[i];
                List<FurnitureSet> furnitureOptions = room.FurnitureDesigner.FurnitureOptions;
                if (furnitureOptions.Any())
                {
                    if (room.FurnitureDesigner.PreferredFurnitureOption > furnitureOptions.Count - 1)
                        room.FurnitureDesigner.PreferredFurnitureOption = 0;

                    FurnitureSet furnitureOption = room.FurnitureDesigner.Current();
                    DrawFurnitureWithLines(room, furnitureOption.Polys, _plan.Boundary);
                    DrawFurnitureSet(room, furnitureOption, i);
                }
            }
            DrawFurnitureOnLines();
        }

        /// <summary>
        /// Points go before corners: for a living room, the points call creates
        /// LivingRepresentation, which wall-snapped corner furniture reads when drawn.
        /// </summary>
        private void DrawFurnitureSet(Room room, FurnitureSet furnitureOption, int roomIndex)
        {
            DrawFurniturePoints(room, furnitureOption, true, roomIndex);
            DrawFurnitureCorners(room, furnitureOption.Corners);
        }

        private void DrawFurnitureCorners(Room room, List<FurnitureCorner> furnitureCorners)
        {
            foreach (var x in furnitureCorners)
            {
                DrawFurnitureCorner(room, x);
            }
        }

        private void DrawFurnitureCorner(Room room, FurnitureCorner furnitureCorner)
        {
            FurniturePoint furniturePoint = FurnitureCornerToFurniturePoint(room, furnitureCorner);
            // Corners are drawn as wall-snapped points with no furniture set.
            DrawFurniturePoints(room, true, furniturePoint, null);
        }

        /// <summary>
        /// Turns a corner line into a furniture point. The end that is a room boundary vertex is
        /// the wall end, and the furniture centre is placed along the line toward the other end, at
        /// the wall half width plus half the furniture width. For example, with an interior half
        /// width of 50 and a 600-wide item, the centre lies 350 from the corner.
        /// </summary>
        public static FurniturePoint FurnitureCornerToFurniturePoint(Room room, FurnitureCorner furnitureCorner)
        {
            var firstPointInside = Geo.PointInCollection(room.Boundary.Points, furnitureCorner.Line.Start());
            var wallPoint = firstPointInside ? furnitureCorner.Line.Start() : furnitureCorner.Line.End();
            var innerPoint = firstPointInside ? furnitureCorner.Line.End() : furnitureCorner.Line.Start();
            var inner = Geo.VectorTwoPoint(wallPoint, innerPoint);
            var wallPointIndex = room.Boundary.Points.ToList().IndexOf(wallPoint);
            // The End is taken without a check when Start is not a vertex. If the chosen end is
            // not a boundary vertex either, a Chair at (0,0) with no rotation is returned.
            if (wallPointIndex == -1)
                return new FurniturePoint(
                  new PFPoint(0, 0),
                  FurnitureType.Chair,
                  false, 0d, false);


            // Flags for the two walls meeting at the wall vertex. Index 0 is read when the line
            // starts on the vertex and 1 otherwise; the exterior half width is used when that wall
            // is a plan wall.
            bool[] adjacentWallIsPlanWall = room.GetAdjacentWalls().IsAdjacentWallPlanWall()[wallPointIndex];
            int furnitureToWallSpacing =
                (firstPointInside ? adjacentWallIsPlanWall[0] : adjacentWallIsPlanWall[1]) ?
                CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior() : CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();


            var furnitureWidth = FurnitureLibrary.GetFurnitureWidth(furnitureCorner.FurnitureType);
            var translation = Geo.ScaleVectorToAbsoluteLength(inner, furnitureToWallSpacing + furnitureWidth / 2);
            var newPoint = Geo.TranslatePoint(wallPoint, translation);
            var cornerDirection = furnitureCorner.Line.ToVector();

            // The angle is measured from the unit Y axis to the corner line, then passed through
            // Rotate90Wrap.
            var angle = Geo.AngleBetweenPositive(Geo.unitY, cornerDirection);
            angle = Geo.Rotate90Wrap(angle);
            var ret = new FurniturePoint(newPoint.ToPFPoint(), furnitureCorner.FurnitureType, furnitureCorner.Mirrored, angle, true);

            return ret;
        }

        /// <summary>
        /// Kitchen polygons are always built; hanging closet contents only when ClosetStyle is
        /// Lines.
        /// </summary>
        private void DrawFurnitureOnLines()
        {
            DrawKitchenFurnitureOnLines();
            if (CustomSettingsPresenter.CustomSettings.ClosetStyle == ClosetStyle.Lines)
                DrawHangingClosets();

        }

        /// <summary>
        /// Every furniture line, closets included, contributes its base polygon minus the walls.
        /// The pieces are unioned per furniture type, so touching runs of one type become one
        /// polygon.
        /// </summary>
        private void DrawKitchenFurnitureOnLines()
        {
            List<PFPolygon> clipWith = new List<PFPolygon>();
            DefaultDictionary<FurnitureType, List<PFPolygon>> basesByType = new DefaultDictionary<FurnitureType, List<PFPolygon>>();
            foreach (LineFurnitureDrawing furniturePolyline in FurnitureLines)
            {
                var base_ = furniturePolyline.GetBasePolygon().ClipDifference(Walls);
                clipWith.AddRange(base_);
                Common.SafeAdd(basesByType[furniturePolyline.FurnitureType], base_);
            }
            foreach (var item in basesByType)
            {
                var unionized = Geo.Union(item.Value);
                FurniturePolygons.AddRange(unionized.Select(i => new FurniturePolygon(i, item.Key)));
            }
        }

        /// <summary>
        /// Joins closet lines into polylines. Where a polyline has more than one segment, its
        /// shortest segment is cut by 600 at each end shared with a neighbour: only the end for the
        /// first segment, only the start for the last, both ends for a middle one. Each segment is
        /// then offset by 300 into a rail with hanger marks.
        /// </summary>
        private void DrawHangingClosets()
        {
            foreach (PFPolyline i in Geo.RandomlyJoinLines(ClosetLines))
            {
                var segments = i.ExplodeToLines();
                var min = segments.Min(x => x.Length());
                // Picks the first segment whose length equals the minimum, so ties go to the
                // lowest index. For example, segments of 2000 and 1200 pick index 1, the last, so
                // its start is pulled in and it becomes 600 long.
                var index = Common.FindIndex(segments, x => Common.EqualDoubles(x.Length(), min));
                for (int j = 0; j < segments.Length; j++)
                {
                    var current = segments[j];
                    if (j == index && segments.Length > 1)
                    {
                        if (j == 0)
                        {
                            current.Extend(0, -600);
                        }
                        else if (j == segments.Length - 1)
                        {
                            current.Extend(-600, 0);
                        }
                        else
                        {
                            current.Extend(-600, -600);
                        }
                    }
                    var offset = current.Offset(300);
                    ClosetsContents.Add(offset);
                    ClosetsContents.AddRange(HangerMarks(offset));
                }
            }
        }

        /// <summary>
        /// boundary is the plan outline. roomBoundaryWithNonRoomWalls adds the room's non-room
        /// walls to its own outline, so corners of both kinds can be matched.
        /// </summary>
        private void DrawFurnitureWithLines(Room room, List<FurnitureLine> polysFurnitureWithLines, PFPolygon boundary)
        {
            var roomBoundaryWithNonRoomWalls = Geo.IntegrateNonRoomWalls(room.NonRoomWall, room.Boundary);

            foreach (FurnitureLine furnitureLine in polysFurnitureWithLines)
            {
                DrawFurnitureWithLines(room, boundary, furnitureLine, roomBoundaryWithNonRoomWalls);
            }

        }

        /// <summary>
        /// For each segment of a furniture polyline, each end is extended or shortened by half a
        /// wall width, depending on the corner it sits on. Copies are then offset toward the room's
        /// middle by the wall insets. Kitchen lines get the value 600 or 900, other types go to
        /// ClosetLines, and every kept segment also yields a LineFurnitureDrawing.
        /// </summary>
        private void DrawFurnitureWithLines(Room room, PFPolygon boundary, FurnitureLine furnitureLine, PFPolygon roomBoundaryWithNonRoomWalls)
        {

            foreach (PFLine i in furnitureLine.Polyline.ExplodeToLines())
            {
                // Index 0 is the segment start and 1 its end, the order Extend takes them in. A
                // slot stays 0 when its end is on no corner, or when the probe touches no wall.
                int[] adjustments = new int[2];
                int[] inset = new int[2];
                for (int j = 0; j < i.Points.Length; j++)
                {
                    var indexOfClosestBoundaryPoint = Geo.ClosestPointIndex(i.Points[j], boundary.Points.ToList());
                    // True only when the endpoint is itself a plan boundary vertex.
                    bool convexCornerBound = i.Points[j].ToPFPoint().Same(boundary.Points[indexOfClosestBoundaryPoint].ToPFPoint());

                    int indexOfClosestBoundaryWithNonPlanWallPoint = Geo.ClosestPointIndex(i.Points[j], roomBoundaryWithNonRoomWalls.Points.ToList());
                    bool convexCornerNonPlanWall = i.Points[j].ToPFPoint().Same(roomBoundaryWithNonRoomWalls.Points[indexOfClosestBoundaryWithNonPlanWallPoint].ToPFPoint());

                    var equalIndexesBetween = Geo.MatchingPointIndexes(i.Points[j], roomBoundaryWithNonRoomWalls.Points).ToList();
                    // When the endpoint matches two vertices of the room outline, the vertex kept
                    // is the one whose edge runs closest in angle to this segment. The outgoing
                    // edge is compared for the start and the incoming edge for the end.
                    if (equalIndexesBetween.Count == 2)
                    {
                        var bestFit = Double.MaxValue;
                        foreach (var index in equalIndexesBetween)
                        {
                            var v = j == 0 ? roomBoundaryWithNonRoomWalls.ExplodeToLines()[index].ToVector() :
                                Common.Prev(roomBoundaryWithNonRoomWalls.ExplodeToLines(), index).ToVector();
                            var angle = Math.Abs(Geo.AngleBetween(i.ToVector(), v));
                            if (angle < bestFit)
                            {
                                bestFit = angle;
                                indexOfClosestBoundaryWithNonPlanWallPoint = index;
                            }
                        }
                        convexCornerNonPlanWall = i.Points[j].ToPFPoint().Same(roomBoundaryWithNonRoomWalls.Points[indexOfClosestBoundaryWithNonPlanWallPoint].ToPFPoint());
                    }


                    // A probe point 10 units from the endpoint, toward Common.Next(i.Points, j).
                    // It shows whether the segment still runs on the plan boundary just beside the
                    // corner, and it also drives the inset.
                    var translation = Geo.ScaleVectorToAbsoluteLength(Geo.VectorTwoPoint(
                        i.Points[j], Common.Next(i.Points, j)), 10);
                    var movedI = Geo.TranslatePoint(i.Points[j], translation);

                    // The endpoint is a vertex of both outlines. A convex plan corner shortens the
                    // end by half the exterior width. Otherwise a convex room corner shortens it
                    // by half the exterior width when the probe leaves the plan boundary, or by
                    // half the interior width when it stays on it. A corner concave in both
                    // lengthens it by half the exterior width.
                    if (convexCornerBound & convexCornerNonPlanWall)
                    {
                        bool planCornerConvex = boundary.ConvexCorner(indexOfClosestBoundaryPoint);
                        bool roomCornerConvex = roomBoundaryWithNonRoomWalls.ConvexCorner(indexOfClosestBoundaryWithNonPlanWallPoint);

                        if (planCornerConvex)
                        {
                            adjustments[j] = -CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior();
                        }
                        else if (roomCornerConvex)
                        {
                            bool inOutPoint = boundary.Touches(movedI);
                            if (!inOutPoint)
                            {
                                adjustments[j] = -CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior();
                            }
                            else
                            {
                                adjustments[j] = -CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();
                            }

                        }
                        else
                        {
                            adjustments[j] = CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior();
                        }
                    }
                    else if (convexCornerNonPlanWall)
                    {
                        if (roomBoundaryWithNonRoomWalls.ConvexCorner(indexOfClosestBoundaryWithNonPlanWallPoint))
                        {
                            if (boundary.Touches(i.Points[j]) && !boundary.Touches(movedI))
                            {
                                adjustments[j] = -CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior();
                            }
                            else
                            {
                                adjustments[j] = -CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();

                            }
                        }
                        else
                        {
                            adjustments[j] = CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();
                        }

                    }

                    // The probe, not the endpoint, decides the inset. A segment leaving a plan
                    // corner along an interior wall therefore gets the interior value.
                    SetWallInset(room, boundary, movedI, inset, j);
                }

                var adjusted = i.DeepCopy();
                adjusted.Extend(adjustments[0], adjustments[1]);
                // Both offset copies move toward the room's middle: greater by the larger end
                // inset and smaller by the smaller one. For example, insets of 150 and 50 move
                // greater by 150 and smaller by 50, and the LineFurnitureDrawing gets the domain
                // 50 to 150.
                IntPoint midWall = room.GetVectorTowardsMidPoint(i);
                var greater = adjusted.DeepCopy();
                IntPoint offsetter = Geo.ScaleVectorToAbsoluteLength(midWall, inset.Max());
                greater.Translate(offsetter);

                var smaller = adjusted.DeepCopy();
                IntPoint offsetter2 = Geo.ScaleVectorToAbsoluteLength(midWall, inset.Min());
                smaller.Translate(offsetter2);
                // A segment whose adjusted length is zero draws nothing.
                if (adjusted.Length() > 0)
                {
                    if (furnitureLine.FurnitureType == FurnitureType.Kitchen)
                    {
                        // The int stored with the line is 600 for Kitchen and 900 for
                        // KitchenThicc.
                        KitchenLines.Add(new Tuple<PFLine, int>(greater, 600));
                    }
                    else if (furnitureLine.FurnitureType == FurnitureType.KitchenThicc)
                    {
                        KitchenLines.Add(new Tuple<PFLine, int>(greater, 900));
                    }
                    else
                    {
                        ClosetLines.Add(greater);
                    }

                    FurnitureLines.Add(new LineFurnitureDrawing(furnitureLine.FurnitureType, smaller, new Domain(inset.Min(), inset.Max())));
                }
            }
        }

        /// <summary>
        /// Sets inset[i] to half the exterior width when the point is on the plan outline. It sets
        /// half the interior width when the point is on the room outline or any non-room wall. A
        /// point on none leaves the slot unchanged. The plan check comes first, so a point on both
        /// outlines gets the exterior value.
        /// </summary>
        private void SetWallInset(Room room, PFPolygon boundary, IntPoint point, int[] inset, int i)
        {
            if (boundary.Touches(point))
            {
                inset[i] = CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior();
            }
            else if (room.Boundary.Touches(point))
            {
                inset[i] = CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();

            }
            else if (room.NonRoomWall.Any(j => j.Touches(point)))
            {
                inset[i] = CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();
            }
        }

        /// <summary>
        /// For a living room, its LivingRepresentation is created once from the plan and room
        /// index, then each point of the set is drawn. The living room snapping below reads that
        /// representation.
        /// </summary>
        public void DrawFurniturePoints(Room room, FurnitureSet bestOption, bool translateFromWall, int roomIndex)
        {
            if (room.RoomFunction == "Living")
            {
                var livingRoom = (room as LivingRoom);
                if (livingRoom.LivingRepresentation == null)
                    livingRoom.LivingRepresentation = new LivingRepresentation(_plan, roomIndex);
            }

            foreach (FurniturePoint i in bestOption.Points)
            {
                DrawFurniturePoints(room, translateFromWall, i, bestOption);

            }
        }


        /// <summary>
        /// Fetches the furniture by type and identifier and places it at the point, with the base
        /// and extra rotation added together. A fridge is then moved onto the nearest kitchen line.
        /// Furniture flagged SnapToWall is moved against the room outline when translateFromWall is
        /// set. The result goes into FurniturePoints.
        /// </summary>
        private void DrawFurniturePoints(Room room, bool translateFromWall, FurniturePoint i, FurnitureSet set = null)
        {
            var furniture = FurnitureLibrary.GetFurniture(i.FurnitureType, i.Identifier);
            var rotation = i.Rotation + i.RotationAddition;
            furniture.Generate_MirrorAndRotate(i.Mirrored, rotation, i.Point.ToIntPoint());
            if (i.FurnitureType == FurnitureType.KitchenFridge)
            {
                // Picks the kitchen line closest to the fridge's base point, and the end of that
                // line nearest the requested point. The base point is then moved half a fridge
                // width along the line from that end. For example, a line (0,0)-(3000,0), a point
                // near its start and a 600-wide fridge give a base point of (300,0). KitchenLines
                // only holds lines from rooms drawn so far.
                PFLine fridgeLine = Geo.ClosestLine(furniture.BasePoint.ToIntPoint(), KitchenLines.Select(kitchenLine => kitchenLine.Item1).ToList());
                var closestIndex = Geo.ClosestPointIndex(i.Point.ToIntPoint(), fridgeLine.Points.ToList());
                IntPoint halfWidthAlongLine = Geo.ScaleVectorToAbsoluteLength(Geo.VectorTwoPoint(fridgeLine.Points[closestIndex],
                    Common.Next(fridgeLine.Points, closestIndex)), FurnitureLibrary.GetFurnitureWidth(FurnitureType.KitchenFridge) / 2);
                var inWall = Geo.TranslatePoint(fridgeLine.Points[closestIndex], halfWidthAlongLine);

                var vector = Geo.VectorTwoPoint(furniture.BasePoint.ToIntPoint(), inWall);
                furniture.Translate(vector);
            }
            else if (i.SnapToWall && translateFromWall)
            {

                if (room.RoomFunction == "Living")
                {
                    var livingRoom = (room as LivingRoom);
                    // Plans not from the library snap against the living boundary without the
                    // hallway; library plans use the boundary that keeps it. Both include the
                    // non-room walls.
                    if (!_plan.Meta.FromLibrary)
                        furniture.Generate_AdjustBasePoint(livingRoom, livingRoom.LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls, rotation);
                    else
                        furniture.Generate_AdjustBasePoint(livingRoom, livingRoom.LivingRepresentation.BoundaryWithNonRoomWalls, rotation);
                }
                else
                {
                    furniture.Generate_AdjustBasePoint(room, room.Boundary, rotation);
                }

            }
            FurniturePoints.Add(furniture);
        }


        /// <summary>
        /// Builds short tick lines across a rail, every 100 units from 100 up to the rail length
        /// minus 100; a 1000-long rail gets 9 marks. The tick is a copy of the rail turned a
        /// quarter turn and moved back by half its own vector. Each end is then cut by length/2 -
        /// 200, which leaves it 400 long for an even rail length.
        /// </summary>
        private IEnumerable<PFLine> HangerMarks(PFLine rail)
        {
            var mark = rail.DeepCopy();
            mark.Rotate(1, Math.PI * 0.5d);
            var backHalf = mark.ToVector();
            backHalf.X = backHalf.X / -2;
            backHalf.Y = backHalf.Y / -2;
            mark.Translate(backHalf);
            var lineLength = (long)rail.Length();
            mark.Extend(-(lineLength / 2 - 200), -(lineLength / 2 - 200));
            var railDirection = rail.ToVector();

            var startingPoint = 100;
            double offsetY = startingPoint;
            var counter = 0;
            while (offsetY <= lineLength - startingPoint)
            {
                var moveBy = Geo.ScaleVectorToAbsoluteLength(railDirection, offsetY);
                var placedMark = mark.DeepCopy();
                placedMark.Translate(moveBy);
                // Marks 1, 5, 9 and every fourth one after tilt by +6 degrees (PI/30). Those with
                // counter % 7 == 1 that are not already tilted (8, 15, 22, 36, ...) tilt by -6
                // degrees, and the rest stay straight.
                if (counter % 4 == 1)
                {
                    placedMark.Rotate(placedMark.Centroid(), Math.PI / 30);
                }
                else if (counter % 7 == 1)
                {
                    placedMark.Rotate(placedMark.Centroid(), -Math.PI / 30);

                }
                yield return placedMark;
                offsetY += 100;
                counter++;
            }
        }

        /// <summary>
        /// True when the point does not lie on the plan boundary, so interior line ends on the
        /// boundary get no corner square.
        /// </summary>
        private bool IsIntPointOutside(IntPoint i)
        {
            return !_plan.Boundary.Touches(i);
        }

        /// <summary>
        /// Subtracts the exterior wall union from one interior wall piece; the result may hold
        /// several polygons or none.
        /// </summary>
        private IEnumerable<PFPolygon> InteriorWallsPartitionedByExteriorWalls(PFPolygon i)
        {
            return i.ClipDifference(ExteriorWalls);
        }
    }
}
