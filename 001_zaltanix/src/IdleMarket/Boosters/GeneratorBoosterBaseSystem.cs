using System.Collections.Generic;
using zaltanix.corebase;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Analytics.Boosters;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Boosters
{
    /// <summary>
    /// A booster that speeds up the market's zones (generators) for a while: it waits its delay
    /// between boosts (min_delay at first, then a random delay between min_delay and max_delay, as
    /// the bus booster does), and boosts when its subclass says it can.
    /// </summary>
    public abstract class GeneratorBoosterBaseSystem
    {
        protected readonly MarketGameStaticModel StaticModel;
        protected readonly MarketSystem MarketSystem;
        protected readonly IMessageBus MessageBus;
        protected readonly IAnalyticsProvider Analytics;

        private BoosterStaticModel _boosterStaticModel;

        public float ElapsedTimeSinceLastBoost { get; private set; }
        public float DelayBetweenBoosts { get; private set; }
        /// <summary>How long the zones stay boosted: the booster's show_time.</summary>
        public float BoostDuration { get; private set; }

        public abstract bool CanBoost { get; }
        public abstract BoosterType BoosterType { get; }

        /// <summary>The booster's id in the "boosters" section (BUS, SHOPS, CHECKOUTS).</summary>
        public string BoosterId => BoosterType.ToString().ToUpperInvariant();

        protected GeneratorBoosterBaseSystem(IGameStaticModel staticModel, MarketSystem marketSystem, IMessageBus messageBus, IAnalyticsProvider analytics)
        {
            StaticModel = staticModel as MarketGameStaticModel;
            MarketSystem = marketSystem;
            MessageBus = messageBus;
            Analytics = analytics;
        }

        public void Init()
        {
            _boosterStaticModel = StaticModel.GetBooster(BoosterId);
            ElapsedTimeSinceLastBoost = 0f;
            DelayBetweenBoosts = _boosterStaticModel.min_delay;
            BoostDuration = _boosterStaticModel.show_time;
        }

        public void Tick(float deltaTime)
        {
            ElapsedTimeSinceLastBoost += deltaTime;
        }

        /// <summary>Boosts the market's zones and starts the wait for the next boost.</summary>
        public void Boost()
        {
            ElapsedTimeSinceLastBoost = 0f;
            DelayBetweenBoosts = UnityEngine.Random.Range(_boosterStaticModel.min_delay, _boosterStaticModel.max_delay);
            BoostImplementation(MarketSystem.GetModel().zones.Values);
            MessageBus.Notify(new BoosterStartedEvent(BoosterType));
            Analytics.SendEvent(new BoosterEvent("Started", BoosterId));
        }

        protected abstract void BoostImplementation(IEnumerable<GeneratorModel> zones);
    }
}
