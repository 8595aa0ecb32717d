/*
 * Builds `Plan` objects from a boundary, internal walls, facades and an entrance point that are
 * copied when the instance is created. There are two routes. The library route runs
 * `MakePlanFromLibraryPlan` → `MakeUnfurnishedPlan` → `MakePlanGeometry(libraryPlan)`, then takes
 * room functions, doors and furniture from the matching library rooms. The general route runs
 * `MakePlan` → `MakePlanGeometry(bool, ...)`, which uses the rooms found by `SemanticInput` and
 * gets their types from a classifier or from ground truth, then hands off to `CompletePlan` for
 * door and furniture placement. Failure is never thrown: it is reported by setting
 * `plan.Meta.ParsedInputToRoomsCorrectly` to false and returning early, and later steps check that
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;
using Dorvomex.DoorPlacing;
using Dorvomex.DoorPlacing.PlacePoint;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.FurniturePlacing;
using Dorvomex.Library;
using Dorvomex.Settings;

namespace Dorvomex
{
    public class ParseInput
    {
        private readonly List<PFPolyline> _internalWalls;
        private readonly PFPolyline[] _facades;
        private readonly PFPolygon _boundary;
        private readonly IntPoint _entrance;

        public ParseInput(PFPolygon boundary, IEnumerable<PFPolyline> internalWalls, IEnumerable<PFPolyline> facades,
            IntPoint entrance)
        {
            this._boundary = boundary.DeepCopy();
            _internalWalls = internalWalls.Select(iw => iw.DeepCopy()).ToList();
            _facades = facades.Select(f => f.DeepCopy()).ToArray();
            this._entrance = entrance;
        }

        public Plan MakeUnfurnishedPlan(LibraryFloorplan libraryPlan)
        {
            Plan plan = MakePlanGeometry(libraryPlan);
            // Each parsed room must correspond to a library room, so a count mismatch marks the
            // plan as failed and returns it without room functions. Callers must check the flag
            // rather than rely on a null result.
            if (plan.Rooms.Length != libraryPlan.Rooms.Length)
            {
                plan.Meta.ParsedInputToRoomsCorrectly = false;
                return plan;
            }

            AssignRoomFunctionsFromLibraryPlan(libraryPlan, plan);
            if (plan.Rooms.Length != libraryPlan.Rooms.Length)
            {
                plan.Meta.ParsedInputToRoomsCorrectly = false;
                return plan;
            }
            return plan;
        }

        public Plan MakePlanFromLibraryPlan(LibraryFloorplan libraryPlan,
            bool alwaysAddLibraryFurnitureOption, bool computeAdditionalFurnitureOptions)
        {
            Plan plan = MakeUnfurnishedPlan(libraryPlan);
            if (!plan.Meta.ParsedInputToRoomsCorrectly)
                return plan;

            // Door options are computed first because `DoorsFromLibraryPlan` picks
            // `PreferredDoorOptionIndex` from `room.DoorDesigner.DoorOptions`. Furniture is added
            // only after doors and door types are set.
            DoorPlacer.ComputeDoorOptions(plan);
            DoorsFromLibraryPlan(libraryPlan, plan);
            plan.ChangeDoorTypes(libraryPlan);
            FurnitureFromLibraryPlan(libraryPlan, plan, alwaysAddLibraryFurnitureOption);
            if (computeAdditionalFurnitureOptions)
            {
                // A raster is built and stored on the plan only when extra furniture options are
                // requested, right before `FurniturePlacer.ComputeAdditionalOptions` runs.
                PlanRaster raster = new PlanRaster();
                raster.CreatePlanRasters(plan);
                plan.Raster = raster;
                FurniturePlacer.ComputeAdditionalOptions(plan);
            }

            // `LibIndex` is left untouched when the library plan has no `Meta`.
            if (libraryPlan.Meta != null)
                plan.Meta.LibIndex = libraryPlan.Meta.Id;
            return plan;
        }

        private void AssignRoomFunctionsFromLibraryPlan(LibraryFloorplan libraryPlan, Plan plan)
        {
            // Room functions are reordered to follow `plan.Rooms` by matching bounding boxes
            // against the library room boundaries.
            string[] roomFunctions = GetOrderedRoomFunctions(plan,
                libraryPlan.Rooms.Select(r => r.RoomFunction).ToList(),
                libraryPlan.Rooms.Select(r => r.Boundary).ToList());
            // Unlike the general route, this passes the library's virtual entrances and true as
            // the last argument.
            plan.UpdateRoomFunctions(roomFunctions, libraryPlan.VirtualEntrances, true);
        }

        private Plan MakePlanGeometry(LibraryFloorplan libraryPlan)
        {
            // `SemanticInput` receives a `DeepCopy` of the boundary, but it gets the shared
            // `_internalWalls` list itself.
            SemanticInput semanticInput = new SemanticInput(_boundary.DeepCopy(), _internalWalls);

            // Here the library room boundaries are passed to `Plan` as the rooms, with true as the
            // last argument. The entrance's `Mirrored` value is taken from the library entrance,
            // and virtual entrances are exploded into single lines.
            List<PFPolygon> groundTruthRooms = libraryPlan.Rooms.Select(r => r.Boundary).ToList();
            Plan plan = new Plan(semanticInput.Boundary,
                new FurniturePoint(_entrance.ToPFPoint(), FurnitureType.DoorEntrance, libraryPlan.Entrance.Mirrored, 0), _facades,
                semanticInput.NonRoomWalls.ToList(), semanticInput.RoomWalls,
                libraryPlan.VirtualEntrances.SelectMany(l => l.ExplodeToLines()).ToList(),
                groundTruthRooms, true);

            return plan;
        }

        public Plan MakePlan(bool predictRooms, List<string> groundTruthRoomTypes,
            List<PFPolygon> groundTruthBoundaryRooms, bool makeDrawing = true)
        {
            Plan plan = MakePlanGeometry(predictRooms, groundTruthRoomTypes, groundTruthBoundaryRooms);
            CompletePlan(plan, makeDrawing);
            return plan;
        }

        public Plan MakePlanGeometry(bool predictRooms, List<string> groundTruthRoomTypes,
            List<PFPolygon> groundTruthBoundaryRooms)
        {
            SemanticInput semanticInput = new SemanticInput(_boundary.DeepCopy(), _internalWalls);
            Plan plan = new Plan(semanticInput.Boundary,
                new FurniturePoint(_entrance.ToPFPoint(), FurnitureType.DoorEntrance, false, 0), _facades,
                semanticInput.NonRoomWalls.ToList(), semanticInput.RoomWalls, new List<PFLine>(), semanticInput.Rooms,
                false);
            // Fails when `SemanticInput` reports unclean polygons or no rooms were found.
            if (!semanticInput.CleanPolygons || plan.Rooms.Length == 0)
            {
                plan.Meta.ParsedInputToRoomsCorrectly = false;
                return plan;
            }

            string[] sortedRoomTypes;
            // `groundTruthRoomTypes` is not read when `predictRooms` is true. The classifier needs
            // a raster built from the plan first.
            if (predictRooms)
            {
                PlanRaster raster = new PlanRaster();
                raster.CreatePlanRasters(plan);
                Furnishing.ClassificationRooms.RoomClassifier classifier = new(plan, raster);
                sortedRoomTypes = classifier.Classify();
            }
            else
            {
                // Ground truth is usable only when it has one type per parsed room.
                if (plan.Rooms.Length != groundTruthRoomTypes.Count)
                {
                    plan.Meta.ParsedInputToRoomsCorrectly = false;
                    return plan;
                }

                sortedRoomTypes = GetOrderedRoomFunctions(plan, groundTruthRoomTypes, groundTruthBoundaryRooms);
            }

            // The general route has no virtual entrances, so an empty array is passed with false.
            plan.UpdateRoomFunctions(sortedRoomTypes, new PFPolyline[] { }, false);
            return plan;
        }

        public static void CompletePlan(Plan plan, bool makeDrawing = true)
        {
            // A null plan or one that failed parsing is skipped silently.
            if (plan is null || !plan.Meta.ParsedInputToRoomsCorrectly)
                return;

            // The `IsComplete` guard means the door and furniture placers run at most once per
            // plan. A drawing is still made on later calls when `makeDrawing` is true.
            if (!plan.IsComplete())
            {
                DoorPlacer.Compute(plan);
                FurniturePlacer.Compute(plan);
                plan.SetComplete(true);
            }

            if (makeDrawing)
                plan.MakeDrawing();
        }

        private void FurnitureFromLibraryPlan(LibraryFloorplan libraryPlan, Plan plan, bool alwaysAddLibraryFurnitureOption)
        {
            for (int i = 0; i < plan.Rooms.Length; i++)
            {
                Dorvomex.Entities.Room room = plan.Rooms[i];
                // `First` throws `InvalidOperationException` if no library room boundary is `Same`
                // as this room's boundary, or if that library room has no furniture sets. Only the
                // first furniture set is copied.
                Dorvomex.Library.Room libraryRoom = libraryPlan.Rooms.First(r => r.Boundary.Same(room.Boundary));
                FurnitureSet libraryFurniture = libraryRoom.Furniture.First();

                // `IsAgainstWall` is evaluated against the plan room's geometry, not the library
                // room's.
                List<FurniturePoint> points = libraryFurniture.Points
                    .Select(p => new FurniturePoint(p.Point.DeepCopy(), p.FurnitureType, p.Mirrored, p.Rotation,
                        IsAgainstWall(room, p)))
                    .ToList();
                // `points` was built from `libraryFurniture.Points` in the same order, so index
                // `j` refers to the same furniture point in both lists. A non-null identifier is
                // carried over.
                for (int j = 0; j < libraryFurniture.Points.Count; j++)
                {
                    FurniturePoint libraryPoint = libraryFurniture.Points[j];
                    if (libraryPoint.Identifier != null)
                        points[j].Identifier = libraryPoint.Identifier;
                }

                List<Furnishing.Entities.FurnitureCorner> corners = libraryFurniture.Corners.Select(c => c.DeepCopy()).ToList();
                List<FurnitureLine> lines = libraryFurniture.Polys
                    .Select(l => new FurnitureLine(l.Polyline.DeepCopy(), l.FurnitureType)).ToList();
                // Every copied polyline is reversed before it is stored in the new furniture set.
                lines.ForEach(l => l.Polyline.Reverse());

                FurnitureSet furnitureSet = new FurnitureSet(points, lines, corners);
                room.FurnitureDesigner.FurnitureOptions.Add(furnitureSet);
            }
        }

        private static bool IsAgainstWall(Dorvomex.Entities.Room room, FurniturePoint point)
        {
            // A point counts as against a wall when its distance to the room boundary or to the
            // nearest non-room wall is below 1e-05. With no non-room walls the fallback of 1000
            // leaves only the boundary distance. For example, a boundary distance of 0.5 with no
            // walls gives min(0.5, 1000) = 0.5, which returns false.
            double boundaryDistance = room.Boundary.Distance(point.Point.ToIntPoint());
            double wallDistance = room.NonRoomWall.Any()
                ? room.NonRoomWall.Min(w => w.Distance(point.Point.ToIntPoint()))
                : 1000;
            return Math.Min(boundaryDistance, wallDistance) < 1e-05;
        }

        public void DoorsFromLibraryPlan(LibraryFloorplan libraryPlan, Plan plan)
        {
            // The entrance room always gets the plan's entrance point as its door, with the inward
            // flag set to true.
            plan.Rooms[plan.EntranceRoomIndex].Entrance = new DoorPoint(plan.Entrance.Point.ToIntPoint(),
                plan.Rooms[plan.EntranceRoomIndex].Boundary, true, FurnitureType.DoorEntrance);
            if (!CustomSettingsPresenter.CustomSettings.OverrideDoorDirectionsFit)
            {
                plan.Rooms[plan.EntranceRoomIndex].Entrance.Mirrored = libraryPlan.Entrance.Mirrored;
            }

            // Doors are assigned over repeated passes. On each pass, every non-entrance room
            // collects the unassigned library doors within distance 1 of its boundary and takes a
            // door only if there is exactly one. Example: room A touches doors 0 and 1, and room B
            // touches only door 1. On pass 1, A skips because it has two candidates, and B takes
            // door 1. On pass 2, A has only door 0 left and takes it. The loop ends when every
            // door is assigned or after 20 passes.
            HashSet<int> doorsAdded = new HashSet<int>();
            int limitLoops = 0;
            while (doorsAdded.Count != libraryPlan.Doors.Length && limitLoops < 20)
            {
                limitLoops++;
                for (int i = 0; i < plan.Rooms.Length; i++)
                {
                    if (i != plan.EntranceRoomIndex)
                    {
                        Dorvomex.Entities.Room room = plan.Rooms[i];
                        List<int> doorToRoomIndex = new List<int>();
                        for (int j = 0; j < libraryPlan.Doors.Length; j++)
                        {
                            if (doorsAdded.Contains(j))
                                continue;

                            ClipperLib.IntPoint doorPoint = libraryPlan.Doors[j].Point.ToIntPoint();

                            if (room.Boundary.Distance(doorPoint) <= 1)
                                doorToRoomIndex.Add(j);
                        }    

                        if (doorToRoomIndex.Count == 1)
                        {
                            int doorIndex = doorToRoomIndex[0];

                            if (!CustomSettingsPresenter.CustomSettings.OverrideDoorDirectionsFit)
                            {
                                // The inward flag is found by moving the door point along its
                                // rotation vector and testing whether the moved point lies inside
                                // the room boundary.
                                var vec = Geo.RotationToVector(libraryPlan.Doors[doorIndex].Rotation);
                                room.Entrance = new DoorPoint(libraryPlan.Doors[doorIndex].Point, room.Boundary,
                                    room.Boundary.Contains(Geo.TranslatePoint(libraryPlan.Doors[doorIndex].Point.ToIntPoint(), vec)),
                                    libraryPlan.Doors[doorIndex].FurnitureType);
                                room.Entrance.Mirrored = libraryPlan.Doors[doorIndex].Mirrored;
                            }
                            else
                            {
                                // With the override on, the inward direction comes from the room
                                // function, and `Mirrored` is not copied from the library door.
                                room.Entrance = new DoorPoint(libraryPlan.Doors[doorIndex].Point, room.Boundary,
                                    CustomSettingsPresenter.CustomSettings.InwardFacingDoor(room.RoomFunction), libraryPlan.Doors[doorIndex].FurnitureType);
                            }

                            room.Entrance.DoorType = libraryPlan.Doors[doorIndex].FurnitureType;
                            // The preferred option is the door option whose line is closest to the
                            // entrance point.
                            room.DoorDesigner.PreferredDoorOptionIndex = Geo.ClosestLineIndex(room.Entrance.Point.ToIntPoint(), room.DoorDesigner.DoorOptions.Select(d => d.Line).ToList());
                            doorsAdded.Add(doorIndex);
                        }
                    }
                }

            }
        }

        private string[] GetOrderedRoomFunctions(Plan plan,
            IReadOnlyList<string> roomTypesUnsorted,
            IReadOnlyList<PFPolygon> correctRoomPlainGeometry)
        {
            // The result is sized by the ground-truth count but indexed by plan room. A room whose
            // bounding box matches no ground-truth room gets null. If several match, the last
            // matching index wins.
            string[] sorted = new string[correctRoomPlainGeometry.Count];
            for (int i = 0; i < plan.Rooms.Length; i++)
            {
                PFPolygon planRoom = plan.Rooms[i].Boundary;
                for (int j = 0; j < roomTypesUnsorted.Count; j++)
                {
                    var bb1 = new PFBoundingBox(planRoom);
                    var bb2 = new PFBoundingBox(correctRoomPlainGeometry[j]);
                    if (bb1.Same(bb2))
                    {
                        sorted[i] = roomTypesUnsorted[j];
                    }
                }
            }

            return sorted;
        }
    }
}
