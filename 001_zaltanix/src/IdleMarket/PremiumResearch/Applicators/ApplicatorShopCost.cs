/*
 * Writes 1 minus level times bonus per level into the cost multiplier entry for the research's
 * shop, adding the entry if it is absent.
 */
using Zaltanix.IdleMarket.Market;
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorShopCost : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = 1 - (dynamicModel.level * staticModel.bonus_per_level);
            _model.shopCostMultiplier[staticModel.shop] = finalValue;
        }
    }
}
