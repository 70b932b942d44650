/*
 * Base for research effects: each subclass writes one research's effect into the injected shared
 * runtime model.
 */
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public abstract class ApplicatorBase
    {
        [Inject] protected PremiumResearchRuntimeModel _model;

        public abstract void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel);
    }
}
