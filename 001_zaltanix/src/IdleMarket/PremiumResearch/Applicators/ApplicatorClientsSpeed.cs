/*
 * Sets the people speed multiplier to 1 plus level times bonus per level, so level 4 at 0.05 gives
 * 1.2.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorClientsSpeed : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = 1 + (dynamicModel.level * staticModel.bonus_per_level);
            _model.peopleSpeedMultiplier = finalValue;
        }
    }
}
