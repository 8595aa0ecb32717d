/*
 * Models one room of an apartment: its boundary, its walls split into facade, back, internal and
 * non-room pieces, its entrance, and the designers that place its furniture and doors. Rotate and
 * Translate move all of that geometry together. Wall thickness at a point depends on which wall
 * piece the point touches. Two methods derive the usable floor polygon by removing wall thickness
 * from the room boundary: one subtracts thickened walls, the other insets and intersects
 * boundaries.
 */
using ClipperLib;
using Geometry;
using Research.Utils.CornerSnapping;
using System.Collections.Generic;
using System.Linq;
using Dorvomex.DoorPlacing.PlacePoint;
using Dorvomex.Furnishing.Entities;
using Dorvomex.PlanLibrary;
using Dorvomex.Settings;
using Dorvomex.Utils;

namespace Dorvomex.Entities
{
    // A Room is a RoomFunction inside an Apartment with furniture

    public partial class Room : RoomBase
    {
        public List<PFPolyline> Facade { get; set; }
        public List<PFPolyline> BackWall { get; set; }
        public List<PFPolyline> InternalWall { get; set; }
        public List<PFLine> NonRoomWall { get; set; }

        public DoorPoint Entrance { get; set; }

        /// <summary>
        /// A fresh designer for every instance, including rooms made by the copy constructor.
        /// </summary>
        FurnitureDesigner furnitureDesigner = new FurnitureDesigner();
        public FurnitureDesigner FurnitureDesigner
        {
            get { return furnitureDesigner; }
            set { furnitureDesigner = value; }
        }

        CornerSnapper cornerSnapper;
        internal CornerSnapper CornerSnapper
        {
            get { return cornerSnapper; }
            set { cornerSnapper = value; }
        }

        public DoorDesigner DoorDesigner { get; set; }

        /// <summary>
        /// Does not touch the corner snapper; RefreshCornerSnapper rebuilds it from the moved
        /// geometry.
        /// </summary>
        public void Rotate(IntPoint anchor, double angle)
        {
            Boundary.Rotate(anchor, angle);
            foreach (PFPolyline facade in Facade)
            {
                facade.Rotate(anchor, angle);
            }
            foreach (PFPolyline backWall in BackWall)
            {
                backWall.Rotate(anchor, angle);
            }
            foreach (PFPolyline internalWall in InternalWall)
            {
                internalWall.Rotate(anchor, angle);
            }
            foreach (PFLine nonRoomWall in NonRoomWall)
            {
                nonRoomWall.Rotate(anchor, angle);
            }
            // Entrance may be null, since neither constructor sets it.
            Entrance?.Rotate(anchor, angle);
            FurnitureDesigner.Rotate(anchor, angle);
            DoorDesigner.Rotate(anchor, angle);
        }

        public void Translate(IntPoint vector)
        {
            Boundary.Translate(vector);
            foreach (PFPolyline facade in Facade)
            {
                facade.Translate(vector);
            }
            foreach (PFPolyline backWall in BackWall)
            {
                backWall.Translate(vector);
            }
            foreach (PFPolyline internalWall in InternalWall)
            {
                internalWall.Translate(vector);
            }
            foreach (PFLine nonRoomWall in NonRoomWall)
            {
                nonRoomWall.Translate(vector);
            }
            // Only the entrance point is moved.
            Entrance?.Point.Translate(vector);
            FurnitureDesigner.Translate(vector);
            DoorDesigner.Translate(vector);
        }

        /// <summary>
        /// Copies references, so the new room shares the boundary and the wall list objects with
        /// original. Entrance and RoomFunction are not set here, while the corner snapper and door
        /// designer are built anew.
        /// </summary>
        public Room(Room original)
        {
            this.Boundary = original.Boundary;

            this.Facade = original.Facade;
            this.BackWall = original.BackWall;
            this.InternalWall = original.InternalWall;
            this.NonRoomWall = original.NonRoomWall;

            this.cornerSnapper = new CornerSnapper(Boundary, Facade, BackWall);

            DoorDesigner = new DoorDesigner();
        }

        /// <summary>
        /// Facade and back wall are the parts of the apartment lines that this boundary runs along,
        /// and the internal wall is what remains of the boundary. Non-room walls are kept when
        /// their centroid lies inside the boundary and are deep-copied, so moving this room leaves
        /// the apartment's lines unchanged.
        /// </summary>
        public Room(PFPolygon boundaryRoom, IReadOnlyCollection<PFPolyline> facadeApartment, IReadOnlyCollection<PFPolyline> backWallApartment, IReadOnlyCollection<PFLine> nonRoomBoundingWallsApartment)
        {
            Boundary = boundaryRoom;

            // Info: I want explicitly lines of level polylines/lines from the Main polyline via intersect Lines with polyLevelX
            Facade = Boundary.IntersectLineLevel(facadeApartment);
            BackWall = Boundary.IntersectLineLevel(backWallApartment);
            List<PFPolyline> apartmentLevelLines = new List<PFPolyline>();
            apartmentLevelLines.AddRange(Facade);
            apartmentLevelLines.AddRange(BackWall);
            InternalWall = Boundary.AxisAlignedDifferenceLineLevel(apartmentLevelLines).ToList();
            NonRoomWall = nonRoomBoundingWallsApartment.Where(i => Boundary.Contains(i.Centroid())).Select(i => i.DeepCopy()).ToList();
            this.cornerSnapper = new CornerSnapper(Boundary, Facade, BackWall);
            DoorDesigner = new DoorDesigner();
        }

        /// <summary>
        /// Returns a vector perpendicular to line, scaled to the thickness GetAbsoluteWallThickness
        /// gives at its centroid, or a zero vector when that point touches no wall piece;
        /// LivingRoom overrides which polygon sets the direction.
        /// </summary>
        internal virtual IntPoint GetOutwardFacingVector(PFLine line)
        {
            long absoluteLength = GetAbsoluteWallThickness(line.Centroid());

            if (absoluteLength == 0)
            return new IntPoint();

            return Geo.ScaleVectorToAbsoluteLength(Boundary.FindPerpVector(line), absoluteLength);
        }

        /// <summary>
        /// Exterior pieces are tested first, so a point on both an exterior and an interior piece
        /// gets the exterior value; a point on no piece gives 0.
        /// </summary>
        internal long GetAbsoluteWallThickness(IntPoint anchor)
        {
            if (BackWall.Any(i => i.Touches(anchor)) || Facade.Any(i => i.Touches(anchor)))
            {
                return CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior();
            }
            else if (InternalWall.Any(i => i.Touches(anchor)) || NonRoomWall.Any(i => i.Touches(anchor)))
            {
                return CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior();
            }

            return 0;
        }

        /// <summary>
        /// Sets PreferredDoorOptionIndex to the door option whose line touches the entrance point.
        /// The loop does not break, so the last match wins; with no entrance or no match, the index
        /// stays as it was.
        /// </summary>
        public void UpdateBestDoorOptionIndex()
        {
            if (Entrance != null)
            {
                for (int i = 0; i < DoorDesigner.DoorOptions.Count; i++)
                {
                    if (DoorDesigner.DoorOptions[i].Line.Touches(Entrance.Point.ToIntPoint()))
                    {
                        DoorDesigner.PreferredDoorOptionIndex = i;
                    }
                }
            }
        }

        /// <param name="connectingRoomDoor">point of another room's door or virtual entrance of living</param>
        /// <returns>can a connecting room door location alter the walkable space of the living room?</returns>
        public virtual bool DoesConnectingDoorInfluenceFurniture(IntPoint connectingRoomDoor) =>
            RoomFunction != "Living" ;


        /// <summary>
        /// Rebuilds the snapper from the current Boundary, Facade and BackWall, as the constructors
        /// do.
        /// </summary>
        public void RefreshCornerSnapper()
        {
            this.cornerSnapper = new CornerSnapper(Boundary, Facade, BackWall);
        }

        //we need it here for validation
        public PFPolygon GetInternalSpacePolygon(PFPolygon boundaryPlan)
        {
            // Subtracts several bands from the room boundary: one around every plan boundary line
            // at the exterior width, one around every room boundary line at the interior width,
            // and the internal wall pieces. The largest remaining piece is kept, simplified and
            // made counter-clockwise.
            List<PFPolygon> wallPolygons = new List<PFPolygon>();

            // extrior walls
            foreach (PFLine exteriorWall in boundaryPlan.ExplodeToLines())
            {
                wallPolygons.Add(exteriorWall.Thicken(CustomSettingsPresenter.CustomSettings.SelectedWallWidthExterior));
            }

            // interior walls
            foreach (PFLine interiorWall in Boundary.ExplodeToLines())
            {
                wallPolygons.Add(interiorWall.Thicken(CustomSettingsPresenter.CustomSettings.SelectedWallWidthInterior));
            }

            wallPolygons.AddRange(Geo.ThickenMultiPoints(InternalWall, CustomSettingsPresenter.CustomSettings.SelectedWallWidthInterior));

            PFPolygon internalSpacePolygon = Boundary.ClipDifference(wallPolygons).OrderBy(i => i.Area()).ToList().Last();
            internalSpacePolygon.Simplify();
            internalSpacePolygon.MakeCCW();
            return internalSpacePolygon;
        }

        // Respect wall thickness from Settings. Expand partitions to inner walls of exterior walls. 
        public PFPolygon GetInternalSpacePolygonSimple(PFPolygon boundaryPlan)
        {
            // Insets the room boundary by the half interior width and the plan boundary by the
            // half exterior width, then intersects them, so facade sides are pulled in by the
            // exterior amount; the largest piece of the intersection is kept.
            PFPolygon innerWall = Boundary.Offset(-CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior()).First();
            if (innerWall is null) return null;
            
            PFPolygon outerWall = boundaryPlan.Offset(-CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior()).First();
            if (outerWall is null) return null;

            IEnumerable<PFPolygon> intersections = innerWall.ClipIntersection(outerWall);

            if (intersections is null) return null;
            PFPolygon poly = intersections.OrderBy(i => i.Area()).Last();
            poly.Simplify();
            poly.MakeCCW();
            return poly;
        }

        public double GetInternalSpaceArea(PFPolygon boundaryPlan)
        {
            // Uses the subtraction-based polygon, not the simple one.
            return GetInternalSpacePolygon(boundaryPlan).Area();
        }
    }
}
