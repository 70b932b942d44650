/*
 * Sets the cashier speed multiplier to 1 plus level times bonus per level, in double, so level 3
 * at 0.05 gives 1.15.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorCashierSpeed : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = 1d + (dynamicModel.level * staticModel.bonus_per_level);
            _model.cashierSpeedMutliplier = finalValue;
        }
    }
}
