/*
 * Computes, once at construction from a plan, three kitchen length estimates from one regressor, a
 * dining furniture type from a classifier, and a hallway width cap set by boundary area.
 */
using Dorvomex.Entities;
using Model = Dorvomex.FurniturePlacing.FurnitureLivingPlacing.KitchenRegressor.KitchenRegressor;

namespace Dorvomex.FurniturePlacing;

/// <summary>
/// Calculates design values before furniture placing.
/// </summary>
public class Estimator
{
    public Estimator(Plan plan)
    {
        // The three kitchen lengths differ only in the two integer arguments passed to the
        // regressor.
        KitchenLength = Model.Compute(plan, 0, 1);
        KitchenLengthCorner = Model.Compute(plan, 1, 1);
        KitchenLengthWithIsland = Model.Compute(plan, 1, 2);
        DiningType = FurnitureLivingPlacing.DiningClassifier.DiningClassifier.Compute(plan);
        // Strict comparison: an area of exactly 110 still gives 2000.
        MaxHallwayWidth = plan.Boundary.Area() > 110 ? 2410 : 2000;
    }

    public Furnishing.FurnitureType DiningType { get; set; }
    public double KitchenLength { get; set; }
    public int MaxHallwayWidth { get; set; }
    public double KitchenLengthCorner { get; set; }
    public double KitchenLengthWithIsland { get; set; }
}
