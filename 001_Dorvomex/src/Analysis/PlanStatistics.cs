/*
 * Computes three plan metrics once, in the constructor: the share of the plan's boundary area
 * outside rooms whose function is "Circulation", the total interior wall length, and the share of
 * area in rooms that have facade segments.
 */
using System.Linq;
using Geometry;
using Utils;
using Dorvomex.Entities;

namespace Dorvomex.Analysis;

public class PlanStatistics
{
    public double Efficiency { get; set; }
    public double WallLength { get; set; }
    public double DayLightPenetrationIndex { get; set; }
    public PlanStatistics(Plan plan)
    {
        Efficiency = Eff(plan);
        WallLength = WLength(plan);
        DayLightPenetrationIndex = DLPI(plan);
    }

    private double Eff(Plan plan){
        // With no circulation rooms the ratio is 1; otherwise a total of 100 with 20 of
        // circulation gives 0.8.
        if(plan.Rooms.None(i=>i.RoomFunction=="Circulation")) { return 1; }
        double circulationArea = plan.Rooms.Where(i=>i.RoomFunction=="Circulation").Sum(i=>i.Boundary.Area());
        double totalArea = plan.Boundary.Area();
        return (totalArea-circulationArea)/totalArea;
    }
    private double WLength(Plan plan){
        return plan.InteriorWall.Sum(i=>i.Length());
    }
    private double DLPI(Plan plan)
    {
        var facadeRoomArea = plan.Rooms.Where(i=>i.Facade.Any()).Sum(i=>i.Boundary.Area());
        var totalArea = plan.Boundary.Area();
        return facadeRoomArea/totalArea;
    }
}
