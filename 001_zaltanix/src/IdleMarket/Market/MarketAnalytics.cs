/*
 * Turns game message-bus events into analytics events sent through the injected provider.
 * SubscribeToEvents registers six handlers, for game start, new save model, shop build, product
 * change, market evolution and video playback. Each handler scores events in whole hours from
 * server time and passes them to Send* helpers. Progress events go through
 * SendNonRepeatableProgressEvent, which records a PlayerPrefs key built from world, level, phase
 * and status, so each combination is sent once per device together with a matching design event.
 * PlayerPrefs also holds per-shop build flags and times and the last evolution time, and these are
 * the baselines for the hour scores.
 */
using System;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Analytics.Events;
using Zaltanix.Core.Game.Analytics.Events;
using Zaltanix.Core.Game.Events;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.Messaging;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Market
{
    public class MarketAnalytics
    {
        [Inject]
        IMessageBus _messageBus = null;
        [Inject]
        IAnalyticsProvider _analyticsProvider = null;
        [Inject]
        MarketSystem _marketSystem = null;
        [Inject(Id = "localplayer")]
        UserModel _userModel = null;
        [Inject]
        ServerTimeController _timeController = null;
        const int RETENTION_MILESTONE_1 = 3;
        const int RETENTION_MILESTONE_2 = 7;
        const int RETENTION_MILESTONE_3 = 14;
        const int WATCHED_VIDEOS_MILESTONE_1 = 50;
        const int WATCHED_VIDEOS_MILESTONE_2 = 100;
        const int WATCHED_VIDEOS_MILESTONE_3 = 500;
        /// <summary>
        /// Read from the market model on every access, so a handler uses the evolution the market
        /// system holds when the event arrives.
        /// </summary>
        protected int Evolution => _marketSystem.GetModel().evolution;
        /// <summary>
        /// Subtracted from _timeController.Time and read as seconds in OnGameStarted, so both
        /// values are on the same seconds scale.
        /// </summary>
        protected int AccountCreationTime => _userModel.first_session;
        /// <summary>
        /// Until a new model or evolution event stores a value, this falls back to account creation
        /// time. SendShopBuiltAnalytic counts its hours from here.
        /// </summary>
        protected int LastEvolutionTime
        {
            get
            {
                if (!PlayerPrefs.HasKey("LAST_EVOLUTION_TIME"))
                {
                    return AccountCreationTime;
                }
                return PlayerPrefs.GetInt("LAST_EVOLUTION_TIME");
            }
            set
            {
                PlayerPrefs.SetInt("LAST_EVOLUTION_TIME", value);
            }
        }
        public bool IsSubscribedToEvents { get; private set; }
        

        public void Initialize()
        {

        }

        /// <summary>
        /// Unsubscribing first on a repeat call keeps each handler from being registered twice on
        /// the bus.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (IsSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }
            _messageBus.Subscribe<GameStartedEvent>(OnGameStarted);
            _messageBus.Subscribe<SaveModelCreatedEvent>(OnNewMarketModelCreated);
            _messageBus.Subscribe<ShopBuildEvent>(OnShopBuilt);
            _messageBus.Subscribe<ShopProductChangedEvent>(OnProductChanged);
            _messageBus.Subscribe<MarketEvolvedEvent>(OnMarketEvolved);
            _messageBus.Subscribe<VideoPlaybackStartedEvent>(OnVideoStarted);
            IsSubscribedToEvents = true;
        }
        /// <summary>
        /// Does nothing when not subscribed, so it can be called freely.
        /// </summary>
        public void UnSubscribeToEvents()
        {
            if (IsSubscribedToEvents)
            {
                _messageBus.UnSubscribe<GameStartedEvent>(OnGameStarted);
                _messageBus.UnSubscribe<SaveModelCreatedEvent>(OnNewMarketModelCreated);
                _messageBus.UnSubscribe<ShopBuildEvent>(OnShopBuilt);
                _messageBus.UnSubscribe<ShopProductChangedEvent>(OnProductChanged);
                _messageBus.UnSubscribe<MarketEvolvedEvent>(OnMarketEvolved);
                _messageBus.UnSubscribe<VideoPlaybackStartedEvent>(OnVideoStarted);
                IsSubscribedToEvents = false;
            }
        }

        /// <summary>
        /// The flag is shared by all evolutions. A missing key reads as 0, so a shop with no record
        /// counts as not built.
        /// </summary>
        protected bool HasBeenBuiltBefore(string shopId)
        {
            return PlayerPrefs.GetInt("ANALYTICS/SHOPS/IS_BUILT/" + shopId) == 1;
        }

        /// <summary>
        /// Sets the global flag only once, but rewrites the global build time and the
        /// MARKET_&lt;evolution&gt; flag and time on every call.
        /// </summary>
        protected void SetAsBuilt(string shopId, int evolution)
        {
            if (!HasBeenBuiltBefore(shopId))
            {
                Debug.Log("#Analytic# Shop " + shopId + " has not been built before. Saving its first built time (" + _timeController.Time + ") and flaggins as built.");
                PlayerPrefs.SetInt("ANALYTICS/SHOPS/IS_BUILT/" + shopId, 1);
            }
            // Overwritten on each build, so GetShopLastBuiltTime returns the latest build and
            // product scores restart from it.
            PlayerPrefs.SetInt("ANALYTICS/SHOPS/TIME_BUILT/" + shopId, _timeController.Time);
            Debug.Log("#Analytic# Flagging shop " + shopId + " as built and saving built time (" + _timeController.Time + ")");
            PlayerPrefs.SetInt("ANALYTICS/SHOPS/IS_BUILT/MARKET_" + evolution + "/" + shopId, 1);
            PlayerPrefs.SetInt("ANALYTICS/SHOPS/TIME_BUILT/MARKET_" + evolution + "/" + shopId, _timeController.Time);
        }

        /// <summary>
        /// A shop with no recorded build falls back to account creation time, so its scores count
        /// from registration.
        /// </summary>
        protected int GetShopLastBuiltTime(string shopId)
        {
            if (!PlayerPrefs.HasKey("ANALYTICS/SHOPS/TIME_BUILT/" + shopId))
            {
                return AccountCreationTime;
            }
            return PlayerPrefs.GetInt("ANALYTICS/SHOPS/TIME_BUILT/" + shopId);
        }

        /// <summary>
        /// Every milestone already passed is sent again on every game start, because milestone
        /// events skip the one-time check. For example, 10 days sends 3 and 7 but not 14.
        /// </summary>
        void OnGameStarted(IMessageBusEvent eventData)
        {
            var timeElapsedSinceRegister = TimeSpan.FromSeconds(_timeController.Time - AccountCreationTime);
            Debug.Log("#Analytic# Days since register: " + timeElapsedSinceRegister.TotalDays);
            if (timeElapsedSinceRegister.TotalDays >= RETENTION_MILESTONE_1)
            {
                SendRetentionAnalytic(RETENTION_MILESTONE_1);
            }
            if (timeElapsedSinceRegister.TotalDays >= RETENTION_MILESTONE_2)
            {
                SendRetentionAnalytic(RETENTION_MILESTONE_2);
            }
            if (timeElapsedSinceRegister.TotalDays >= RETENTION_MILESTONE_3)
            {
                SendRetentionAnalytic(RETENTION_MILESTONE_3);
            }
        }

        /// <summary>
        /// A newly created model is treated as the start of an evolution. The evolution clock is
        /// reset, the evolution is reported, and each zone with level above 0 is reported as built.
        /// </summary>
        void OnNewMarketModelCreated(IMessageBusEvent eventData)
        {
            var saveModelEvent = eventData as SaveModelCreatedEvent;
            LastEvolutionTime = _timeController.Time;
            SendMarketEvolutionReachedAnalytic(saveModelEvent.model.evolution);
            foreach (var generatorModel in saveModelEvent.model.zones.Values)
            {
                if (generatorModel.level > 0)
                {
                    // This check has to come before SetAsBuilt, which sets the flag it reads.
                    // Otherwise the first-time event would never fire.
                    if (!HasBeenBuiltBefore(generatorModel.id))
                    {
                        SendShopBuiltForTheFirstTimeAnalytic(generatorModel.id);
                    }
                    SetAsBuilt(generatorModel.id, saveModelEvent.model.evolution);
                    SendShopBuiltAnalytic(generatorModel.id, saveModelEvent.model.evolution);
                }
            }
        }

        /// <summary>
        /// Events of another type cast to null and are ignored. The first-time check again runs
        /// before SetAsBuilt for the same reason.
        /// </summary>
        void OnShopBuilt(IMessageBusEvent eventData)
        {
            var shopBuildEvent = eventData as ShopBuildEvent;
            if (shopBuildEvent != null)
            {
                if (!HasBeenBuiltBefore(shopBuildEvent.Generator.GetId()))
                {
                    SendShopBuiltForTheFirstTimeAnalytic(shopBuildEvent.Generator.GetId());
                }
                SetAsBuilt(shopBuildEvent.Generator.GetId(), Evolution);
                SendShopBuiltAnalytic(shopBuildEvent.Generator.GetId(), Evolution);
            }
        }

        /// <summary>
        /// Reports the current product as started. At or above MaxLevel it also completes that
        /// product and marks the shop as maxed.
        /// </summary>
        void OnProductChanged(IMessageBusEvent eventData)
        {
            var productChangedEvent = eventData as ShopProductChangedEvent;
            if (productChangedEvent != null)
            {
                SendProductReachedAnalytic(productChangedEvent.generator.id, productChangedEvent.generator.ProductIndex, Evolution);
                if (productChangedEvent.generator.level >= productChangedEvent.generator.MaxLevel)
                {
                    SendProductAbandonedAnalytic(productChangedEvent.generator.id, productChangedEvent.generator.ProductIndex, Evolution);
                    SendShopReachedMaxLevelAnalytic(productChangedEvent.generator.id, Evolution);
                }
            }
        }

        /// <summary>
        /// The clock is reset before sending, so later shop-built scores count hours from this
        /// evolution.
        /// </summary>
        void OnMarketEvolved(IMessageBusEvent eventData)
        {
            var marketEvolvedEvent = eventData as MarketEvolvedEvent;
            LastEvolutionTime = _timeController.Time;
            SendMarketEvolutionReachedAnalytic(marketEvolvedEvent.evolution);
        }

        /// <summary>
        /// Every milestone passed is sent on each playback. For example, a total of 120 sends 50
        /// and 100 each time.
        /// </summary>
        void OnVideoStarted(IMessageBusEvent eventData)
        {
            var videoStartedEvent = (eventData as VideoPlaybackStartedEvent);
            var totalWatched = videoStartedEvent.videoCountTotal;
            Debug.Log("#Analytics# Total videos watched: " + totalWatched);
            if (totalWatched >= WATCHED_VIDEOS_MILESTONE_1)
            {
                SendWatchedVideosAnalytic(WATCHED_VIDEOS_MILESTONE_1);
            }
            if (totalWatched >= WATCHED_VIDEOS_MILESTONE_2)
            {
                SendWatchedVideosAnalytic(WATCHED_VIDEOS_MILESTONE_2);
            }
            if (totalWatched >= WATCHED_VIDEOS_MILESTONE_3)
            {
                SendWatchedVideosAnalytic(WATCHED_VIDEOS_MILESTONE_3);
            }
        }

        /// <summary>
        /// For world MARKET_1, level S, phase PRODUCT_2 and status Started, this gives
        /// ONE_TIME_ANALYTICS/MARKET_1/S/PRODUCT_2/Started. A missing level or phase is left out
        /// along with its separator.
        /// </summary>
        static string GenerateNonRepeatableAnalyticKey(ProgressEvent progressEvent)
        {
            var key = new System.Text.StringBuilder();
            key.Append("ONE_TIME_ANALYTICS");
            key.Append("/");
            key.Append(progressEvent.world);
            if (progressEvent.HasLevel)
            {
                key.Append("/");
                key.Append(progressEvent.level);
            }
            if (progressEvent.HasPhase)
            {
                key.Append("/");
                key.Append(progressEvent.phase);
            }
            key.Append("/");
            key.Append(progressEvent.status);
            return key.ToString();
        }

        /// <summary>
        /// The flag is saved before sending, so any later event with the same key is only logged.
        /// </summary>
        void SendNonRepeatableProgressEvent(ProgressEvent progressEvent)
        {
            var key = GenerateNonRepeatableAnalyticKey(progressEvent);
            var markedAsSent = PlayerPrefs.GetInt(key) == 1;
            if (!markedAsSent)
            {
                PlayerPrefs.SetInt(key, 1);
                _analyticsProvider.SendEvent(progressEvent);
                
                var designEvent = CreateDesignEvent(progressEvent);
                _analyticsProvider.SendEvent(designEvent);
            }
            else
            {
                Debug.LogWarning("#Analytic# Ignoring one time progress event " + key + ". It has already been sent before.");
            }

        }

        /// <summary>
        /// Builds a category path of Progress, then the status, then a type label and the parent
        /// ids, and uses the deepest id as the event name. For example, shop S with product 2 in
        /// MARKET_1 gives the path Progress/Started/Product/MARKET_1/S and the name PRODUCT_2. The
        /// score is passed as the value.
        /// </summary>
        private DesignEvent CreateDesignEvent(ProgressEvent progressEvent)
        {
            var designEventList = new System.Collections.Generic.List<string>();
            designEventList.Add("Progress");
            designEventList.Add(progressEvent.status.ToString());
            
            string events;
            if (progressEvent.HasLevel && progressEvent.HasPhase)
            {
                designEventList.Add("Product");
                designEventList.Add(progressEvent.world);
                designEventList.Add(progressEvent.level);
                events = progressEvent.phase;
            }
            else if (progressEvent.HasLevel)
            {
                designEventList.Add("Shop");
                designEventList.Add(progressEvent.world);
                events = progressEvent.level;
            }
            else 
            {
                designEventList.Add("Market");
                events = progressEvent.world;
            }

            return new DesignEvent(events, null, designEventList, progressEvent.score);
        }

        /// <summary>
        /// Only acts when going from level-1 to level changes the product index from
        /// FindIndexForLevel. Level 0 has no previous level and is skipped.
        /// </summary>
        void SendShopUpgradedAnalytic(Generators.GeneratorModel generatorModel, int evolution)
        {
            var level = generatorModel.level;
            var previousLevel = level - 1;
            if (previousLevel >= 0)
            {
                var newProductIndex = generatorModel.FindIndexForLevel(level);
                var previousProductIndex = generatorModel.FindIndexForLevel(previousLevel);
                if (previousProductIndex != newProductIndex)
                {
                    SendProductReachedAnalytic(generatorModel.id, generatorModel.ProductIndex, evolution);
                }
            }
        }

        /// <summary>
        /// Starting product n first completes product n-1. If the index jumps, only the immediate
        /// predecessor is completed.
        /// </summary>
        void SendProductReachedAnalytic(string shopId, int productIndex, int evolution)
        {
            if (productIndex > 0)
            {
                SendProductAbandonedAnalytic(shopId, productIndex - 1, evolution);
            }
            var world = "MARKET_" + evolution;
            var level = "PRODUCT_" + productIndex;
            // Whole hours since the shop's last build. For example, 5400 seconds gives 1.5, which
            // floors to 1.
            var score = Mathf.FloorToInt((_timeController.Time - GetShopLastBuiltTime(shopId)) / 60f / 60f);
            var progressEvent = new ProgressEvent(ProgressEvent.EStatus.Started, world, shopId, level, score);
            SendNonRepeatableProgressEvent(progressEvent);
        }

        /// <summary>
        /// A negative index sends nothing. Because the one-time key includes the Completed status,
        /// each product is completed once per shop and evolution.
        /// </summary>
        void SendProductAbandonedAnalytic(string shopId, int productIndex, int evolution)
        {
            if (productIndex >= 0)
            {
                var world = "MARKET_" + evolution;
                var level = "PRODUCT_" + productIndex;
                var score = Mathf.FloorToInt((_timeController.Time - GetShopLastBuiltTime(shopId)) / 60f / 60f);
                var progressEvent = new ProgressEvent(ProgressEvent.EStatus.Completed, world, shopId, level, score);
                SendNonRepeatableProgressEvent(progressEvent);
            }
        }

        /// <summary>
        /// Hours are counted from the last evolution. The call also starts product 0, which has no
        /// predecessor to complete.
        /// </summary>
        void SendShopBuiltAnalytic(string shopId, int evolution)
        {
            var world = "MARKET_" + evolution;
            var level = shopId;
            var score = Mathf.FloorToInt((_timeController.Time - LastEvolutionTime) / 60f / 60f);
            var progressEvent = new ProgressEvent(ProgressEvent.EStatus.Started, world, level, score);
            SendNonRepeatableProgressEvent(progressEvent);
            SendProductReachedAnalytic(shopId, 0, evolution);
        }

        /// <summary>
        /// The world is the bare shop id, so this event fires once per device no matter the
        /// evolution. It is scored in hours since account creation.
        /// </summary>
        void SendShopBuiltForTheFirstTimeAnalytic(string shopId)
        {
            var world = shopId;
            var score = Mathf.FloorToInt((_timeController.Time - AccountCreationTime) / 60f / 60f);
            var progressEvent = new ProgressEvent(ProgressEvent.EStatus.Started, world, score);
            SendNonRepeatableProgressEvent(progressEvent);
        }

        void SendShopReachedMaxLevelAnalytic(string shopId, int evolution)
        {

            var world = "MARKET_" + evolution;
            var level = shopId;
            var score = Mathf.FloorToInt((_timeController.Time - GetShopLastBuiltTime(shopId)) / 60f / 60f);
            var progressEvent = new ProgressEvent(ProgressEvent.EStatus.Completed, world, level, score);
            SendNonRepeatableProgressEvent(progressEvent);
        }

        /// <summary>
        /// For evolution 2, MARKET_1 is completed and MARKET_2 started. For evolution 0, only
        /// MARKET_0 is started. Both are scored in hours since account creation.
        /// </summary>
        void SendMarketEvolutionReachedAnalytic(int evolution)
        {
            var reachedFirstEvolution = evolution > 0;
            var score = Mathf.FloorToInt((_timeController.Time - AccountCreationTime) / 60f / 60f);
            if (reachedFirstEvolution)
            {
                var finishedProgressEvent = new ProgressEvent(ProgressEvent.EStatus.Completed, "MARKET_" + (evolution - 1), score);
                SendNonRepeatableProgressEvent(finishedProgressEvent);
            }
            var progressEvent = new ProgressEvent(ProgressEvent.EStatus.Started, "MARKET_" + evolution, score);
            SendNonRepeatableProgressEvent(progressEvent);
        }

        /// <summary>
        /// Milestone events go straight to the provider without the one-time PlayerPrefs check.
        /// </summary>
        void SendRetentionAnalytic(int day)
        {
            var parameters = new string[] {
                "Retention",
            };
            var milestoneEvent = new MilestoneEvent("DAY", parameters, day);
            _analyticsProvider.SendEvent(milestoneEvent);
        }

        void SendWatchedVideosAnalytic(int milestone)
        {
            var parameters = new string[] {
                "Videos",
                "Watched",
                "Milestones"
            };
            var milestoneEvent = new MilestoneEvent("VIDEO", parameters, milestone);
            _analyticsProvider.SendEvent(milestoneEvent);
        }
    }
}
