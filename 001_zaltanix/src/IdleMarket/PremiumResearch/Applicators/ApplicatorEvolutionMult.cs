/*
 * Sets the evolution multiplier to 1 plus level times bonus per level, so level 0 keeps 1 and
 * level 2 at 0.5 gives 2.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorEvolutionMult : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = 1 + (dynamicModel.level * staticModel.bonus_per_level);
            _model.evolutionMultiplier = finalValue;
        }
    }
}
