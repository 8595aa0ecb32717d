/*
 * Prepares one search input: it stores the given boundary, entrances and facades, derives a
 * rotation from the polygon's main rotation, and keeps a rotated copy alongside the unrotated
 * source. The rotated copy feeds the facade layout, the shortened entrance lines and the spatial
 * filter attached to the supplied PlanFilter. For that reason the constructor must compute
 * Rotation before making the copy, and must make the copy before building the lines, layout and
 * filter.
 */
namespace Planning
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Planning;
    using ClipperLib;
    using Geometry;
    using Geometry.Float;
    using Planning.Filters;

    public class Input
    {
        private FacadePlan layout;
        private readonly InputGeometry sourceGeometry;
        private readonly InputGeometry alignedGeometry;
        private IEnumerable<PFLine> extendedLines;
        private double rotation;
        private PlanFilter filter;

        public double Rotation
        {
            get
            {
                return this.rotation;
            }

            set
            {
                this.rotation = value;
            }
        }

        public PlanFilter Filter
        {
            get
            {
                return this.filter;
            }

            set
            {
                this.filter = value;
            }
        }

        /// <summary>
        /// The passed filter object is changed in place, because its SpatialFilter is replaced with
        /// one set from the rotated boundary.
        /// </summary>
        internal Input(PlanFilter filter, PFPolygon boundary, IEnumerable<PFPoint> entrancePoints, IEnumerable<PFLine> entranceLines, IEnumerable<PFPoly> facades, Polygon2D polygon)
        {
            this.sourceGeometry = new InputGeometry(boundary, entrancePoints, entranceLines, facades);
            this.ComputeCandidateRotation(polygon);
            this.alignedGeometry = this.sourceGeometry.DeepCopy();
            this.alignedGeometry.RotateAll(Geo.origin, this.Rotation);
            // The iterator is stored unevaluated, so each enumeration copies the current rotated
            // entrance lines again.
            this.extendedLines = this.ShortenedEntranceLines();
            this.layout = new FacadePlan(this.alignedGeometry.GetBoundary(), this.alignedGeometry.GetFacades());
            this.Filter = filter;
            this.Filter.SpatialFilter = new SpatialFilter();
            this.Filter.SpatialFilter.SetAll(this.alignedGeometry.GetBoundary());
        }

        internal FacadePlan GetLayout()
        {
            return this.layout;
        }

        internal void SetLayout(FacadePlan value)
        {
            this.layout = value;
        }

        internal InputGeometry GetSourceGeometry()
        {
            return this.sourceGeometry;
        }

        internal InputGeometry GetAlignedGeometry()
        {
            return this.alignedGeometry;
        }

        internal IEnumerable<PFLine> GetExtendedLines()
        {
            return this.extendedLines;
        }

        internal void SetExtendedLines(IEnumerable<PFLine> value)
        {
            this.extendedLines = value;
        }

        /// <summary>
        /// Lines longer than 1000 have Extend(-500, -500) applied to their copy; shorter ones are
        /// returned as plain copies, and the rotated geometry itself is never touched.
        /// </summary>
        private IEnumerable<PFLine> ShortenedEntranceLines()
        {
            var lines = this.alignedGeometry.GetEntranceLines().Select(x => x.DeepCopy()).ToList();

            foreach (var line in lines)
            {
                if (line.Length() > 1000)
                {
                    line.Extend(-500, -500);
                }

                yield return line;
            }
        }

        private void ComputeCandidateRotation(Polygon2D polygon)
        {
            var mainRotation = polygon.MainRotation();
            // Example: a main rotation of 1.2 is above π/4 (about 0.785), so it becomes 1.2 − π/2
            // ≈ −0.371 and Rotation is set to 0.371; a main rotation of 0.3 gives Rotation −0.3.
            if (mainRotation > Math.PI / 4)
            {
                mainRotation = -(Math.PI / 2 - mainRotation);
            }

            this.Rotation = -mainRotation;
        }
    }
}
