/*
 * Builds the furniture-placing outline of a living room from a plan room. Both constructors first
 * call ChangePolySizesApartments, which simplifies the room boundary, merges its non-room walls
 * into BoundaryWithNonRoomWalls and creates an Estimator if none exists. The first constructor
 * then trims strips off that outline with up to four rounds of vertex-to-edge cuts, and records
 * the cuts that lie on the final outline as virtual entrances. The second cuts the room with the
 * given dividers, keeps the largest piece and uses every divider segment as a virtual entrance.
 */
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Dorvomex.DrawingPlan;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Settings;
using Geometry;
using Utils;

namespace Dorvomex.FurniturePlacing.FurnitureLivingPlacing {
    public class LivingRepresentation {
        private PFPolygon _boundaryWithNonRoomWalls;

        private PFPolygon _boundaryWithoutHallwayWithNonRoomWalls;
        private List<PFLine> _virtualEntrances = new List<PFLine>();

        public PFPolygon BoundaryWithNonRoomWalls {
            get => _boundaryWithNonRoomWalls;
            set => _boundaryWithNonRoomWalls = value;
        }

        public List<PFLine> VirtualEntrances {
            get => _virtualEntrances;
            set => _virtualEntrances = value;
        }

        public PFPolygon BoundaryWithoutHallwayWithNonRoomWalls {
            get => _boundaryWithoutHallwayWithNonRoomWalls;
            set => _boundaryWithoutHallwayWithNonRoomWalls = value;
        }

        public LivingRepresentation(Plan plan, int livingIndex) {
            // Must run first: it sets BoundaryWithNonRoomWalls and creates the Estimator whose
            // MaxHallwayWidth is read just below.
            ChangePolySizesApartments(plan, livingIndex);
            // These vertices feed the CP test in MakeDefaultRepresentation, which can reject a cut
            // piece.
            IEnumerable<IntPoint> facade = plan.EnumerateAllRoomVertices(livingIndex);

            BoundaryWithoutHallwayWithNonRoomWalls = MakeDefaultRepresentation(
                                                                               plan.Rooms[livingIndex].FurnitureDesigner.Estimator.MaxHallwayWidth,
                                                                               BoundaryWithNonRoomWalls,
                                                                               facade,
                                                                               plan.Rooms[livingIndex]);
            BoundaryWithoutHallwayWithNonRoomWalls.Simplify();
        }

        public LivingRepresentation(Plan plan, int livingIndex, PFPolyline[] roomDividers) {
            ChangePolySizesApartments(plan, livingIndex);

            //Make livingroom representation
            List<PFLine> lines = new List<PFLine>(plan.Rooms[livingIndex].NonRoomWall);
            lines.AddRange(roomDividers.SelectMany(i => i.ExplodeToLines()));
            // Splits the room by its non-room walls plus every divider segment and keeps the piece
            // with the largest area; Last throws if Split yields no pieces.
            PFPolygon largestArea = plan.Rooms[livingIndex].Boundary
                                        .Split(lines)
                                        .OrderBy(i => i.Area())
                                        .Last();

            // Keeps only non-room walls whose midpoint lies strictly inside the kept piece, not on
            // its edge, so walls along the cuts or outside the piece are not merged in.
            var innerNonRoomWalls = plan.Rooms[livingIndex].NonRoomWall.Where(i => largestArea.Contains(i.Centroid()) &&
                                                                        !largestArea.Touches(i.Centroid())).ToList();
            BoundaryWithoutHallwayWithNonRoomWalls = innerNonRoomWalls.IntegrateNonRoomWalls(largestArea);
            BoundaryWithoutHallwayWithNonRoomWalls.Simplify();

            // Every divider segment becomes a virtual entrance, whether or not it touches the kept
            // piece.
            VirtualEntrances = roomDividers.SelectMany(i => i.ExplodeToLines()).ToList();
        }

        private void ChangePolySizesApartments(Plan plan, int livingIndex) {
            plan.Rooms[livingIndex].Boundary.Simplify();
            BoundaryWithNonRoomWalls = plan.Rooms[livingIndex].NonRoomWall
                                           .IntegrateNonRoomWalls(plan.Rooms[livingIndex].Boundary);
            // An Estimator already set on the room is kept; one is created only when missing.
            if (plan.Rooms[livingIndex].FurnitureDesigner.Estimator == null) {
                plan.Rooms[livingIndex].FurnitureDesigner.Estimator = new Estimator(plan);
            }
        }

        private PFPolygon MakeDefaultRepresentation(int maxHallwayWidth, PFPolygon boundaryWithoutHallway,
                                                    IEnumerable<IntPoint> facadeOfBack,
                                                    Room room) {
            // Cleared because MakeVirtualEntrance only appends to this list.
            VirtualEntrances.Clear();
            PFPolygon boundary = boundaryWithoutHallway;
            List<PFPolygon> bestPieces = new List<PFPolygon>();
            int cntr = 0;
            bool found = true;
            List<PFLine> lines = new List<PFLine>();
            // Stops after four rounds, once the outline has four or fewer points, or when a round
            // finds no acceptable cut.
            while (boundary.Points.Length > 4 && found && cntr < 4) {
                found = false;

                PFLine[] boundaryLines = boundary.ExplodeToLines();
                double maxArea = 0;

                for (int i = 0; i < boundaryLines.Length; i++) {
                    IntPoint startLine = boundaryLines[i].Start();
                    // k is how many edges on each side of edge i are skipped;
                    // ClosestPointOnFarLines only looks at edges farther away.
                    for (int k = 2; k < boundaryLines.Length / 2; k++) {
                        IntPoint closest = ClosestPointOnFarLines(startLine, boundaryLines, i, k);

                        int distance = (int)Geo.VectorLength(Geo.VectorTwoPoint(startLine, closest));

                        // A cut must be longer than 800 and shorter than maxHallwayWidth, and its
                        // midpoint must lie inside the outline passed in, not the current shrunk
                        // one. Example: with maxHallwayWidth 1500 a 1200 cut passes, while a 700
                        // or 1600 cut is skipped.
                        if (distance <= 800 || distance >= maxHallwayWidth ||
                            !boundaryWithoutHallway.Contains(new IntPoint((startLine.X + closest.X) / 2, (startLine.Y + closest.Y) / 2))) {
                            continue;
                        }

                        List<PFPolygon> newPolygonGenerated = boundary.Divide(startLine, closest);

                        if (newPolygonGenerated.Count < 2) {
                            continue;
                        }

                        // The smaller piece is the part that would be cut away; the larger one
                        // would remain.
                        PFPolygon smallerPiece = newPolygonGenerated[0].Area() < newPolygonGenerated[1].Area()
                                          ? newPolygonGenerated[0]
                                          : newPolygonGenerated[1];
                        double area = smallerPiece.Area();

                        List<PFPolyline> facadeInPiece = smallerPiece.IntersectLineLevel(room.Facade);
                        bool coversFacade = CoversFacade(facadeInPiece, room.Facade);

                        // A cut wins only if its smaller piece is larger than the best so far in
                        // this round, its CP value against the facade points is under 0.1, and it
                        // holds at most a fifth of the facade length.
                        if (area <= maxArea ||
                            smallerPiece.CP(facadeOfBack) >= 0.1 ||
                            coversFacade)
                        {
                            continue;
                        }

                        found = true;
                        maxArea = area;
                        bestPieces =  newPolygonGenerated;
                        // Every cut that improves the round is recorded, not only the round's
                        // final best; MakeVirtualEntrance later keeps those lying on the final
                        // outline.
                        lines.Add(new PFLine(startLine, closest));
                    }
                }

                if (found) {
                    // The larger piece of the round's best cut becomes the outline for the next
                    // round.
                    boundary = bestPieces[0].Area() > bestPieces[1].Area() ? bestPieces[0] : bestPieces[1];
                    boundary.Simplify();
                }

                cntr++;
            }

            MakeVirtualEntrance(lines, boundary);

            return boundary;
        }

        /// <summary>
        /// Ratio of facade length inside the piece to total facade length. Example: 1500 of 6000
        /// gives 0.25, which counts as covering. With zero total facade length the double division
        /// yields NaN (false) or infinity (true).
        /// </summary>
        private bool CoversFacade(List<PFPolyline> facadeInPiece, List<PFPolyline> roomFacade) {
            double lpsLength = Geo.SumLengthMultiPoints(facadeInPiece.ToArray());
            double facadeLength = Geo.SumLengthMultiPoints(roomFacade);
            return lpsLength / facadeLength > 0.2;
        }

        private void MakeVirtualEntrance(List<PFLine> entrances, PFPolygon boundary) {
            foreach (PFLine entrance in entrances) {
                if (entrance.LaysOn(boundary)) {
                    VirtualEntrances.Add(entrance);
                }
            }
        }

        /// <summary>
        /// Returns Geo.CPLines over all edges except those within lineIndex positions of edge i.
        /// </summary>
        private IntPoint ClosestPointOnFarLines(IntPoint startLine, PFLine[] allLines, int i, int lineIndex) {
            IEnumerable<int> indexes = ListDiff(i, allLines.Length, lineIndex);
            var farLines = Common.SelectByIndexes(allLines, indexes);

            return Geo.CPLines(farLines, startLine);
        }

        /// <summary>
        /// Returns 0..max-1 minus the cyclic window index-toAdd to index+toAdd-1. Example: index 3,
        /// max 10, toAdd 2 removes 1, 2, 3, 4 and leaves 0, 5, 6, 7, 8, 9.
        /// </summary>
        private IEnumerable<int> ListDiff(int index, int max, int toAdd) {
            var set = new HashSet<int>();
            for (int i = -toAdd; i < toAdd; i++) {
                set.Add((index + i + max) % max);
            }

            return Enumerable.Range(0, max).Except(set);
        }
    }
}
