/*
 * Sets the maximum video power-up count to level times bonus per level rounded down, so level 3 at
 * 0.5 gives 1.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorVideoPowerUp : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = Mathf.FloorToInt(dynamicModel.level * staticModel.bonus_per_level);
            _model.maxVideoPowerUp = finalValue;
        }
    }
}
