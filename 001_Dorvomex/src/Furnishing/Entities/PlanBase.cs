/*
 * The boundary polygon, facade polylines and entrance that every derived plan type shares.
 */
using Geometry;
using Dorvomex.Entities;

namespace Dorvomex.Furnishing.Entities;

public abstract class PlanBase
{
    public PFPolygon Boundary { get; set; }
    public PFPolyline[] Facades { get; set; }
    public FurniturePoint Entrance { get; set; }
}
