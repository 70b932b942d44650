/*
 * Sets the VIP reward multiplier to 1 plus level times bonus per level; with a bonus of 0.2, level
 * 0 keeps 1 and level 5 gives 2.
 */
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorRewardVIP : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = 1 + (dynamicModel.level * staticModel.bonus_per_level);
            _model.rewardVipMultiplier = finalValue;
        }
    }
}
