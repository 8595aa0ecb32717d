/*
 * Holds one piece of furniture as its type, outline polylines and base point, and moves it in
 * place. The two Generate steps run as a pair: Generate_MirrorAndRotate mirrors it, turns it and
 * shifts it into position. Generate_AdjustBasePoint then pushes it off the wall it touches by half
 * that wall's thickness. Rotation adds up every angle applied, and the Mirror flag is set once the
 * outlines are flipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geometry;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Furnishing.Entities.Block;

namespace Dorvomex.DrawingPlan
{
    public class FurnitureObject
    {
        private FurnitureType _name;
        private List<PFPolyline> _polylines;
        private PFPoint _basePoint;
        private bool _mirror = false;
        private double _rotation = 0;
        private BlockIdentifier _identifier;
        public FurnitureType Name { get => _name; set => _name = value; }
        public List<PFPolyline> Polylines { get => _polylines; set => _polylines = value; }
        public PFPoint BasePoint { get => _basePoint; set => _basePoint = value; }
        public bool Mirror { get => _mirror; set => _mirror = value; }
        public double Rotation { get => _rotation; set => _rotation = value; }
        public BlockIdentifier Identifier { get => _identifier; set => _identifier = value; }

        public FurnitureObject(FurnitureType name, List<PFPolyline> geometry,PFPoint basePoint)
        {
            Name = name;
            Polylines = geometry;
            BasePoint = basePoint;
        }
        /// <summary>
        /// Applies the same vector to the base point and to each polyline, so the outline and its
        /// anchor stay in step.
        /// </summary>
        public void Translate (IntPoint vector) 
        {
            BasePoint.Translate(vector);
            foreach (var polyLine in Polylines)
            {
                polyLine.Translate(vector);
            }
        }
        /// <summary>
        /// Rotation adds up each angle passed in, so it holds the total turn applied through this
        /// method.
        /// </summary>
        public void Rotate (IntPoint anchor, double angle) 
        {
            foreach (var polyLine in Polylines)
            {
                polyLine.Rotate(anchor, angle);
            }
            BasePoint.Rotate(anchor, angle);
            Rotation += angle;
        }
        /// <summary>
        /// Once set, Mirror is never cleared; only the polylines are flipped, and Rotation is left
        /// unchanged.
        /// </summary>
        public void MirrorYZ() 
        {
            Mirror = true;
            foreach (var polyLine in Polylines)
            {
                polyLine.MirrorYZ();
            }
        }

        /// <summary>
        /// For a stove or sink, the two ends are tested: they lie half the furniture width either
        /// side of the base point, along the closest segment of the attached polygon. Other types
        /// test the base point alone.
        /// </summary>
        internal void Generate_AdjustBasePoint(Room room, PFPolygon nearestAttached,double rotation)
        {
            List<PFPoint> basePoints = new();
            if (Name == FurnitureType.KitchenStove || Name == FurnitureType.KitchenSink)
            {
                var p = Geo.ScaleVectorToAbsoluteLength(nearestAttached.ClosestSegment(BasePoint.ToIntPoint()).ToVector(), FurnitureLibrary.GetFurnitureWidth(Name)/2).ToPFPoint();
                basePoints.Add(BasePoint+p);
                basePoints.Add(BasePoint-p);
            } 
            else 
            {
                basePoints.Add(BasePoint);
            }
            long offset = 0;
            foreach (var item in basePoints)
            {
                // Exterior walls are checked first, so a point touching both kinds gets the
                // exterior half-width. Taking the maximum means a sink with one end on a facade
                // and one on an interior wall uses the larger of the two half-widths.
                if (room.BackWall.Any(i => i.Touches(item.ToIntPoint())) || room.Facade.Any(i => i.Touches(item.ToIntPoint())))
                {
                    offset = Math.Max(offset, Settings.CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior());
                } 
                else if (room.InternalWall.Any(i => i.Touches(item.ToIntPoint())) || room.NonRoomWall.Any(i => i.Touches(item.ToIntPoint()))) 
                {
                    offset = Math.Max(offset, Settings.CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior());
                }
            }
            // The direction is (0,10) rotated by rotation, scaled to offset; with no wall touched
            // offset stays 0.
            var translateVec = Geo.ScaleVectorToAbsoluteLength(Geo.RotatePoint(Geo.origin,new IntPoint(0,10),rotation), offset);
            Translate(translateVec);
        }

        /// <summary>
        /// Mirroring comes first and the rotation is about the current base point, before the final
        /// translation.
        /// </summary>
        internal void Generate_MirrorAndRotate(bool isMirrored, double rotation, IntPoint translateVector)
        {
            if(isMirrored) { MirrorYZ(); }
            Rotate(BasePoint.ToIntPoint(), rotation);
            Translate(translateVector);
        }
    }
}
