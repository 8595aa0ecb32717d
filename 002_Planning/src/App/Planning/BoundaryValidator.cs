/*
 * Checks a plan boundary before fitting and returns a pass flag with a message. It rejects fewer
 * than three corners first, then areas outside the configured range.
 */
using Dorvomex.Library;
using Geometry;
namespace App.Planning;

internal static class BoundaryValidator
{
    internal static Tuple<bool, string> ValidateBoundary(PFPolygon input)
    {
        if (input.Points.Length < 3)
        {
            return Tuple.Create(false, "Boundary of plan has less than 3 corners");
        }
        // The limits are multiplied by 1,000,000 before being compared with Area(), so 10 becomes
        // 10,000,000. An area exactly on either limit passes.
        if (input.Area() < global::Planning.PlanFitSettings.minAreaMetersPlanFit * 1000000)
        {
            return Tuple.Create(false, "Area of Boundary less than 10 square meters, try a larger boundary");
        }
        if (input.Area() > global::Planning.PlanFitSettings.maxAreaMetersPlanFit * 1000000)
        {
            return Tuple.Create(false, "Area of Boundary more than 300 square meters, try a smaller boundary");
        }
        return Tuple.Create(true, "Successful");
    }
}
