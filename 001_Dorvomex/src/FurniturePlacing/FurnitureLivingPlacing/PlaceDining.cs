/*
 * Chooses and positions at most one dining table in a living room. Compute gathers areas to keep
 * clear: kitchen working strips, the seating group with clearance, zones at facade vertices,
 * virtual entrances, and the thickened facade and back walls. It subtracts their union from the
 * room's LivingRepresentation outline and picks the best empty rectangle among the remaining
 * pieces. ReadyDiningPoint then uses FitDiningType to step down from the estimator's preferred
 * dining size to one that fits, and places it either at a shifted centre of the rectangle or
 * against a wall-touching edge.
 */
using System;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Settings;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;
using Utils;
using Dorvomex.DrawingPlan;

namespace Dorvomex.FurniturePlacing.FurnitureLivingPlacing {
    public static class PlaceDining {
        public static List<FurniturePoint> Compute(Plan plan, int livingIndex,
                                                   FurniturePoint seatingPoint, FurnitureSet kitchen) {
            // The room must be a LivingRoom with its LivingRepresentation already built; otherwise
            // the as-cast leaves null and the property read below throws.
            var livingRoom = plan.Rooms[livingIndex] as LivingRoom;
            var toExclude = plan.AssembleExclusions(livingIndex,
                                                                seatingPoint, kitchen);
            var boundaryWithoutHallwayWithNWSubtractedExclusions =
                    livingRoom.LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls
                              .ClipDifference(toExclude.Union()).ToList();
            var largestEmpty = boundaryWithoutHallwayWithNWSubtractedExclusions
                              .FindLargestEmpty(plan.Rooms[livingIndex].NonRoomWall);

            (bool, FurniturePoint) diningPlacing = ReadyDiningPoint(plan.Rooms[livingIndex], 
                                                         largestEmpty);
            // Returns an empty list, not null, when no dining type fits.
            return diningPlacing.Item1 ? new List<FurniturePoint>(){diningPlacing.Item2} : new List<FurniturePoint>();
        }


        private static (bool, FurniturePoint) ReadyDiningPoint(Room room, PFBoundingBox largestEmpty) {
            (bool, FurnitureType) fittingDining = FitDiningType(largestEmpty, room.FurnitureDesigner.Estimator.DiningType);
            if (fittingDining.Item1) {
                var diningRoom = new PFBoundingBox(FurnitureLibrary.GetFurniture(fittingDining.Item2).Polylines);
                // Used to turn a centred table a quarter turn when the rectangle is wider in X
                // than in Y.
                bool longerThanWidth = largestEmpty.DiffX() > largestEmpty.DiffY();
                // Six-seat, four-seat and round tables are centred when the rectangle's shorter
                // side exceeds 2000, and a round table is centred at any size; other cases fall
                // through to edge placement.
                if (fittingDining.Item2 == FurnitureType.DiningSix ||
                    fittingDining.Item2 == FurnitureType.DiningFour ||
                    fittingDining.Item2 == FurnitureType.DiningRound) {
                    if (largestEmpty.MinSize() > 2000 || fittingDining.Item2 == FurnitureType.DiningRound) {
                        var point = ShiftedCenter(largestEmpty, diningRoom);
                        return (true,
                            new FurniturePoint(new PFPoint(point), fittingDining.Item2, false,
                                               longerThanWidth ? Math.PI / 2 : 0));
                    }
                }
                
                PFLine[] split = largestEmpty.ToPolygon().ExplodeToLines();
                double bestScore = double.MinValue;
                int bestEdge = 0;
                bool touch = false;
                // Scores each rectangle edge as minus its length, plus 10000 if its midpoint
                // touches the room boundary, so the shortest wall-touching edge wins. Example:
                // edges 3000, 2500, 3000, 2500 where only a 3000 edge touches score 7000 against
                // -2500, so that edge is chosen.
                for (int i = 0; i < split.Length; i++) {
                    double current = -split[i].Length();
                    bool touchBuilding = room.Boundary.Touches(split[i].Centroid());
                    if (touchBuilding) {
                        touch = true;
                    }
                    current += touchBuilding ? 10000 : 0;
                    if (current > bestScore) {
                        bestScore = current;
                        bestEdge = i;
                    }
                }
                // With no edge on the room boundary there is no wall to back onto, so the table is
                // centred as above.
                if (!touch) {
                    var point = ShiftedCenter(largestEmpty, diningRoom);
                    return (true, new FurniturePoint(new PFPoint(point), fittingDining.Item2, false,
                        longerThanWidth ? Math.PI / 2 : 0));
                    
                }
                // The next edge is a neighbour of the chosen one, giving the rectangle's depth
                // away from that wall; % 4 relies on the rectangle polygon having four edges.
                double length = split[(bestEdge + 1) % 4].Length();

                // A six-seat table drops to four seats when that depth is under 2000.
                if (fittingDining.Item2 == FurnitureType.DiningSix && length < 2000) {
                    fittingDining = (true, FurnitureType.DiningFour);
                }

                // Placed at the midpoint of the chosen edge, with no rotation.
                return (true, new FurniturePoint(new PFPoint(split[bestEdge].Centroid()), fittingDining.Item2, false, 0
                    ));
            }
            // The point is null here; callers must check Item1 first.
            return (false, new FurniturePoint(null, fittingDining.Item2, false, 0));
        }

        /// <summary>
        /// Moves the rectangle centre by half the table's Y extent: towards +X for a wide
        /// rectangle, towards -Y otherwise.
        /// </summary>
        private static IntPoint ShiftedCenter(PFBoundingBox largestEmpty, PFBoundingBox diningRoom) {
            var center = largestEmpty.Centroid();
            if (largestEmpty.DiffX() > largestEmpty.DiffY()) {
                center.X += diningRoom.DiffY() / 2;
            }
            else {
                center.Y -= diningRoom.DiffY() / 2;
            }

            return center;
        }

        /// <summary>
        /// Finds current in diningSizesSorted, then tries that entry and each earlier one in turn.
        /// It returns the first whose bounding box is strictly smaller than the rectangle on both
        /// the short and the long side. If current is missing, only index 0 is tried. Example:
        /// current at index 2 tries 2, then 1, then 0.
        /// </summary>
        private static (bool, FurnitureType) FitDiningType(PFBoundingBox largest, FurnitureType current) {
            long minEmpty = largest.MinSize();
            long maxEmpty = largest.MaxSize();
            int index = 0;
            for (int sizeIndex = 0; sizeIndex < FurnitureLibrary.diningSizesSorted.Length; sizeIndex++) {
                var type = FurnitureLibrary.diningSizesSorted[sizeIndex];
                if (current == type) {
                    index = sizeIndex;
                }
            }

            do {
                FurnitureType furniture =
                        FurnitureLibrary.diningSizesSorted[index];
                var diningRoom = new PFBoundingBox(FurnitureLibrary.GetFurniture(furniture).Polylines);

                long minDining = diningRoom.MinSize();
                long maxDining = diningRoom.MaxSize();
                if (minDining < minEmpty && maxDining < maxEmpty) {
                    return (true, FurnitureLibrary.diningSizesSorted[index]);
                }

                index--;
            } while (index >= 0);

            return (false, FurnitureType.DiningRound); // Dummy, fallback value
        }

        /// <summary>
        /// Only pieces whose bounding box exceeds 800000 in area and 800 on its short side are
        /// considered. A four-point piece counts as its own bounding box and replaces the best when
        /// its area is larger. Other pieces use LargestEmptyRectangle, which replaces the best when
        /// its short side is longer. If nothing qualifies, the default-constructed box is returned.
        /// </summary>
        private static PFBoundingBox FindLargestEmpty
                (this List<PFPolygon> boundaryWithoutHallwayWithNWSubtractedExclusions, List<PFLine> nonRoomWall) {
            double desirableArea = 800000;
            double desirableMinSize = 800;
            var largestEmpty = new PFBoundingBox();
            foreach (PFPolygon pfPolygon in boundaryWithoutHallwayWithNWSubtractedExclusions) {
                PFBoundingBox emptybb = pfPolygon.MakeBoundingBox();
                // The area filter compares the piece's bounding box with the current best, not the
                // rectangle finally kept for that piece.
                bool areaIsBigEnough = emptybb.Area() >= largestEmpty.Area() && emptybb.Area() > desirableArea;
                bool hasDesirableMinSize = emptybb.MinSize() > desirableMinSize;
                if (!areaIsBigEnough || !hasDesirableMinSize) {
                    continue;
                }

                if (pfPolygon.Points.Length == 4) {
                    if (emptybb.Area() > largestEmpty.Area()) {
                        largestEmpty = emptybb;
                    }

                    continue;
                }

                PFBoundingBox largestEmptyPolygon = pfPolygon.LargestEmptyRectangle
                                                           (false, nonRoomWall);

                if (largestEmptyPolygon.MinSize() > largestEmpty.MinSize()) {
                    largestEmpty = largestEmptyPolygon;
                }
            }

            return largestEmpty;
        }

        /// <summary>
        /// Returns separate polygons; Compute unions them before subtracting.
        /// </summary>
        private static List<PFPolygon> AssembleExclusions(this Plan plan, int currentLivingIndex, 
            FurniturePoint seatingPoint, FurnitureSet kitchen) {
            LivingRoom livingRoom = plan.Rooms[currentLivingIndex] as LivingRoom;
            PFPolygon livingBoundary = livingRoom.Boundary;
            PFPolygon representation = livingRoom.LivingRepresentation.BoundaryWithoutHallwayWithNonRoomWalls;
            // Polygons to exclude
            var toExclude = new List<PFPolygon>();

            // Each kitchen polyline, lengthened by 500 at both ends, yields one strip per segment
            // spanning offsets -100 to 1300 from it, so 1400 wide, as working space along the
            // units.
            foreach (FurnitureLine furnitureLine in kitchen.Polys) {
                var extendedLine = furnitureLine.Polyline.DeepCopy();
                extendedLine.Extend(500, 500);
                foreach (PFLine ln in extendedLine.ExplodeToLines()) {
                    PFLine lineIn = ln.Offset(1300);
                    PFLine lineOut = ln.Offset(-100);

                    var workingSpace = new PFPolygon(new List<IntPoint>() { lineOut.Start(), lineOut.End(), lineIn.End(), lineIn.Start() });

                    toExclude.Add(workingSpace);
                }
            }

            // Starts from the seating furniture's bounding box in its local frame. It is shifted
            // by half a wall width (exterior if the seating point is on the plan boundary,
            // interior otherwise), mirrored if needed, moved to the seating point and turned
            // perpendicular to the wall. Shift and mirror come before the move so they act in the
            // local frame.
            PFPolygon seatingFootprint = new PFPolygon(new PFBoundingBox(
                                   FurnitureLibrary.GetFurniture(seatingPoint.FurnitureType).Polylines)
                               .Corners());

            if (plan.Boundary.Touches(seatingPoint.Point.ToIntPoint())) {
                seatingFootprint.Translate(new IntPoint(0,
                                           CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior()));
            }
            else {
                seatingFootprint.Translate(new IntPoint(0,
                                           CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior()));
            }

            if (seatingPoint.Mirrored) {
                seatingFootprint.MirrorYZ();
            }

            seatingFootprint.Translate(seatingPoint.Point.ToIntPoint());
            seatingFootprint.Rotate(seatingPoint.Point.ToIntPoint(), livingBoundary.FindRotationPerpVector(seatingPoint.Point.ToIntPoint()));

            // Grows the footprint by 501 for clearance and keeps only the first resulting polygon.
            PFPolygon seating = seatingFootprint.Offset(501)[0];
            toExclude.Add(seating);
            // Each room vertex on the representation outline gets an excluded rectangle from
            // PerpRectangleFromCenterline.
            foreach (IntPoint facadePoint in plan.EnumerateAllRoomVertices(currentLivingIndex)) {
                if (representation.Touches(facadePoint)) {
                    PFPolygon addEntrance = representation.PerpRectangleFromCenterline(facadePoint, 1000, 1000, 610);
                    toExclude.Add(addEntrance);
                }
            }

            //Exclude livingRoom entrance
            foreach (PFLine entrance in livingRoom.LivingRepresentation.VirtualEntrances) {
                // Axis-aligned entrances are thickened by 2000; others are replaced by their
                // bounding box.
                if (entrance.AxisAligned()) {
                    toExclude.Add(entrance.Thicken(2000));
                } else {
                    toExclude.Add(new PFBoundingBox(entrance).ToPolygon());
                }
            }

            // Facade and back walls are thickened by the exterior wall width so nothing is placed
            // against them.
            toExclude.AddRange(plan.Rooms[currentLivingIndex].Facade
                                   .ThickenMultiPoints(CustomSettingsPresenter.CustomSettings
                                                             .SelectedWallWidthExterior));
            toExclude.AddRange(plan.Rooms[currentLivingIndex].BackWall
                                   .ThickenMultiPoints(CustomSettingsPresenter.CustomSettings
                                                             .SelectedWallWidthExterior));
            return toExclude;
        }
    }
}
