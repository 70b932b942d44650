/*
 * Turns on the quality seal flag in the runtime model, whatever the level or bonus values are.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorQualitySeal : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
           _model.qualitySeal = true;
        }
    }
}
