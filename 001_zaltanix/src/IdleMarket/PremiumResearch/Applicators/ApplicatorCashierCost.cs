/*
 * Sets the cashier cost multiplier to 1 minus level times bonus per level, so level 2 at 0.1 gives
 * 0.8.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorCashierCost : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = 1 - (dynamicModel.level * staticModel.bonus_per_level);
            _model.cashierCostMultiplier = finalValue;
        }
    }
}
