/*
 * Adds the kitchen count and corner count to the plan's features, passes them to NN.PassForward
 * and returns that value multiplied by 1000.
 */
using Dorvomex.Entities;

namespace Dorvomex.FurniturePlacing.FurnitureLivingPlacing.KitchenRegressor;

public static class KitchenRegressor
{
    public static double Compute(Plan plan, int cornerCount, int amount)
    {
        var features = PlanFeatures.Compute(plan);
        features.Add("kitchen_count", amount);
        features.Add("kitchen_corners", cornerCount);

        var result = NN.PassForward(features) * 1000;
        return result;
    }
}
