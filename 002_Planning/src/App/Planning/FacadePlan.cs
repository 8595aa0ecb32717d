/*
 * Derives a facade's planning data from a building footprint: its bounding box, a 2D outline taken
 * from that box, and an orientation built from the footprint and balconies. The setters replace
 * each value independently, so a new bounding box leaves the outline unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Geometry;
using Dorvomex;
using Dorvomex.PlanLibrary;
using ClipperLib;
using Newtonsoft.Json;

namespace App.Planning
{
    internal class FacadePlan
    {
        private List<IntPoint> Outline2d;
        private PFBoundingBox BBox;
        private FacadeOrientation Orientation;

        internal List<IntPoint> GetOutline()
        {
            // Returns the stored list itself, so a caller's edits change this plan's outline.
            return Outline2d;
        }

        internal void SetOutline(List<IntPoint> outline)
        {
            Outline2d = outline;
        }

        internal PFBoundingBox GetBoundingBox()
        {
            return BBox;
        }

        internal void SetBoundingBox(PFBoundingBox boundingBox)
        {
            BBox = boundingBox;
        }

        internal FacadeOrientation GetOrientation()
        {
            return Orientation;
        }

        internal void SetOrientation(FacadeOrientation orientation)
        {
            Orientation = orientation;
        }

        internal FacadePlan(PFPolygon footprint, IEnumerable<PFPoly> balconies)
        {
            BBox = footprint.MakeBoundingBox();

            // Must come after the BBox assignment, because the outline is read from BBox.
            MakeOutline2dFromFootprint();
            Orientation = new FacadeOrientation(footprint, balconies);

        }
        private void MakeOutline2dFromFootprint()
        {
            // Uses the bounding box rather than the footprint's own vertices.
            Outline2d = BBox.Corners().ToList();
        }
    }
}
