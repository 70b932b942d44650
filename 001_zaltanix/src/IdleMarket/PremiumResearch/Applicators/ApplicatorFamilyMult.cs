/*
 * Sets the chance of two people entering together to level times bonus per level, starting from
 * zero, so level 2 at 0.15 gives 0.3.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorFamilyMult : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = staticModel.bonus_per_level * dynamicModel.level;
            _model.probailityTwoPeopleInside = finalValue;
        }
    }
}
