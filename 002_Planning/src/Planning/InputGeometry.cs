/*
 * Holds the boundary, entrance points, entrance lines and facades of one site, and snaps entrances
 * to the boundary when built. DeepCopy rebuilds through the constructor, and RotateAll turns every
 * part in place, so Input copies the geometry before rotating it to keep the source unchanged.
 */
namespace Planning
{
    using System.Collections.Generic;
    using System.Linq;
    using ClipperLib;
    using Geometry;

    public class InputGeometry
    {
        private PFPolygon boundary;

        private List<PFPoint> entrancePoints;

        private List<PFLine> entranceLines;

        private List<PFPoly> facades;

        /// <summary>
        /// The enumerables are materialized once here. Entrance points and lines are then changed
        /// in place by RoughProjectionPolygon against the boundary, while facades are kept as
        /// given.
        /// </summary>
        public InputGeometry(PFPolygon boundary, IEnumerable<PFPoint> entrancePoints, IEnumerable<PFLine> entranceLines, IEnumerable<PFPoly> facades)
        {
            this.boundary = boundary;
            this.entrancePoints = entrancePoints.ToList();
            foreach (var point in this.entrancePoints)
            {
                point.RoughProjectionPolygon(this.boundary);
            }

            this.entranceLines = entranceLines.ToList();
            foreach (var line in this.entranceLines)
            {
                line.RoughProjectionPolygon(this.boundary);
            }

            this.facades = facades.ToList();
        }

        /// <summary>
        /// Getters hand out the live objects and lists, so callers that change them change this
        /// geometry.
        /// </summary>
        internal PFPolygon GetBoundary()
        {
            return this.boundary;
        }

        internal void SetBoundary(PFPolygon value)
        {
            this.boundary = value;
        }

        internal List<PFPoint> GetEntrancePoints()
        {
            return this.entrancePoints;
        }

        internal void SetEntrancePoints(List<PFPoint> value)
        {
            this.entrancePoints = value;
        }

        internal List<PFLine> GetEntranceLines()
        {
            return this.entranceLines;
        }

        internal void SetEntranceLines(List<PFLine> value)
        {
            this.entranceLines = value;
        }

        internal List<PFPoly> GetFacades()
        {
            return this.facades;
        }

        internal void SetFacades(List<PFPoly> value)
        {
            this.facades = value;
        }

        /// <summary>
        /// Going through the constructor runs the entrance projection again on the copies.
        /// </summary>
        internal InputGeometry DeepCopy()
        {
            var boundary = this.boundary.DeepCopy();
            var entrancePoints = this.entrancePoints.Select(x => x.DeepCopy());
            var entranceLines = this.entranceLines.Select(x => x.DeepCopy());
            var facades = this.facades.Select(x => x.DeepCopyPFPoly());
            return new InputGeometry(boundary, entrancePoints, entranceLines, facades);
        }

        /// <summary>
        /// Every part turns about the same center by the same angle, which keeps entrances and
        /// facades aligned with the boundary.
        /// </summary>
        internal void RotateAll(IntPoint center, double rotation)
        {
            this.boundary.Rotate(center, rotation);
            this.entrancePoints.ForEach(x => x.Rotate(center, rotation));
            this.entranceLines.ForEach(x => x.Rotate(center, rotation));
            this.facades.ForEach(x => x.Rotate(center, rotation));
        }
    }
}
