/*
 * Holds a spatial filter, and its parameterized constructor writes bed, bath and country counts,
 * scaling limits and plan count into the shared custom settings.
 */
using Geometry;
using Utils;
using Dorvomex.PlanLibrary;
using Meta = Dorvomex.PlanLibrary.Meta;
using Dorvomex.Settings;

namespace Planning.Filters
{
    public class PlanFilter
    {
        public SpatialFilter  SpatialFilter { get; set; } = new();

        public PlanFilter()
        {
        }
        
        /// <summary>
        /// Nothing is kept on the instance; each call overwrites the shared settings, so the most
        /// recently constructed filter decides what every reader sees.
        /// </summary>
        public PlanFilter (int beds, int baths, Meta.Country country, double downScaling, double upScaling, int amountPlans)
        {
            CustomSettingsPresenter.CustomSettings.SetBeds(beds);
            CustomSettingsPresenter.CustomSettings.SetBaths(baths);
            CustomSettingsPresenter.CustomSettings.SetCountry(country);
            CustomSettingsPresenter.CustomSettings.MinimalScalingFit = downScaling;
            CustomSettingsPresenter.CustomSettings.MaximalScalingFit = upScaling;
            CustomSettingsPresenter.CustomSettings.AmountPlansFit = amountPlans;
        }
    }
}
