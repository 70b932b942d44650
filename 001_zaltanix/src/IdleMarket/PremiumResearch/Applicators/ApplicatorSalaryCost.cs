/*
 * Sets the salary reduction factor to 1 minus level times bonus per level, so level 3 at 0.1 gives
 * 0.7.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorSalaryCost : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = 1 - (dynamicModel.level * staticModel.bonus_per_level);
            _model.salaryReduction = finalValue;
        }
    }
}
