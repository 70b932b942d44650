/*
 * Writes 1 minus level times bonus per level into the speed multiplier for the research's shop,
 * then asks the market to refresh that zone's visuals. A result of zero or less is logged and
 * leaves the old value in place.
 */
using Zaltanix.IdleMarket.Market;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorShopSpeed : ApplicatorBase
    {
        [Inject] private MarketSystem _marketSystem;

        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = 1 - (dynamicModel.level * staticModel.bonus_per_level);
            if (finalValue <= 0)
            {
                Debug.LogError("Setting shop speed below 0, this is an error");
                return;
            }

            _model.shopSpeedMultiplier[staticModel.shop] = finalValue;
            if (_marketSystem != null) _marketSystem.RefreshZoneVisuals(staticModel.shop);
        }
    }
}
