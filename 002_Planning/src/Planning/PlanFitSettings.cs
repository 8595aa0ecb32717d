/*
 * Shared planning limits. The boundary area bounds are multiplied by 1,000,000 in
 * BoundaryValidator, and the entrance rotation bounds run in radians from π/3 to π/2.
 */
namespace Planning;

public static class PlanFitSettings
{
    public static double MaxAspectRatioMultiplication { get; set; } = 2;
    public const double percentageAreaToFilter = 0.2;
    public static double percentageSizingDeviation = 0.3;
    public const int minAreaMetersPlanFit = 10;
    public const int maxAreaMetersPlanFit = 300;

    public static double minEntranceRotation = Math.PI / 3;//pi/3 = 60 degrees
    public static double maxEntranceRotation = Math.PI /2;
}
