/*
 * Turns on the general manager flag in the runtime model whenever applied, ignoring level and
 * bonus.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorGeneralManager : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.generalManagerAvaiable = true;
        }
    }
}
