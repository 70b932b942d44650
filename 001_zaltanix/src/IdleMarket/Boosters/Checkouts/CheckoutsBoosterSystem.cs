/*
 * Checkout booster built on GeneratorBoosterBaseSystem. It defines when the boost may be offered
 * and what it does, which is to start a timed boost on every built checkout. Its condition is the
 * reverse of the bus booster's: here at least one built checkout must have more than three people
 * queued, while the bus needs one with fewer than four. The delay between boosts comes from the
 * base class.
 */
using zaltanix.corebase;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Analytics.Boosters;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.Messaging;
using System.Collections.Generic;

namespace Zaltanix.IdleMarket.Boosters.Checkouts
{
    public class CheckoutsBoosterSystem : GeneratorBoosterBaseSystem
    {
        /// <summary>
        /// The queue check alone is not enough; the base class delay between boosts must also have
        /// passed.
        /// </summary>
        public override bool CanBoost
        {
            get
            {
                bool hasCheckoutsUsed = false;
                foreach (GeneratorModel item in this.MarketSystem.GetModel().zones.Values)
                    if (item.isCheckout && item.IsBuilt && item.queueCheckout.Count > 3)
                        hasCheckoutsUsed = true;

                if (!hasCheckoutsUsed)
                    return false;

                if (this.ElapsedTimeSinceLastBoost < this.DelayBetweenBoosts)
                    return false;

                return true;
            }
        }

        public override BoosterType BoosterType => BoosterType.Checkouts;

        public CheckoutsBoosterSystem
        (
            IGameStaticModel staticModel,
            MarketSystem marketSystem,
            IMessageBus messageBus,
            IAnalyticsProvider analytics
        )
            : base(staticModel, marketSystem, messageBus, analytics)
        { }

        /// <summary>
        /// Walks the market model's zones itself and boosts each built checkout for BoostDuration
        /// through that zone's controller.
        /// </summary>
        protected override void BoostImplementation(IEnumerable<GeneratorModel> zones)
        {
            foreach (GeneratorModel item in this.MarketSystem.GetModel().zones.Values)
            {
                if (item.IsBuilt && item.isCheckout)
                    this.MarketSystem.FindController(item.id).StartBoost(this.BoostDuration);
            }
        }
    }
}
