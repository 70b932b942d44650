/*
 * Sets the money van multiplier to 1 plus level times bonus per level, so level 2 at 0.25 gives
 * 1.5. It then sends a MoneyVanPremiumPurchasedEvent on the global message bus so that listeners
 * can react.
 */
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Market;
using Zaltanix.Kernel;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorMoneyVanMult : ApplicatorBase
    {
        [Inject] private MarketSystem _marketSystem;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var finalValue = 1 + (dynamicModel.level * staticModel.bonus_per_level);
            _model.moneyVanMultiplier = finalValue;
            _messageBus.Notify(new MoneyVanPremiumPurchasedEvent());
        }
    }
}
