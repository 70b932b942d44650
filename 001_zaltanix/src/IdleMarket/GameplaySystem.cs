using System.Collections.Generic;
using UnityEngine;
using zaltanix.coreserver.controllers;
using Zaltanix.IdleMarket.Boosters.Bus;
using Zaltanix.IdleMarket.Boosters.Checkouts;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.PathFinding;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.Messaging;
using Zaltanix.UnitWalk;
using Zenject;

namespace Zaltanix.IdleMarket
{
    /// <summary>
    /// Runs the market: builds the MarketModel from the save, or on a first game (no save,
    /// timestamp below 0) from the static data, starts the market and its systems, and ticks them
    /// each frame until paused.
    /// </summary>
    public class GameplaySystem : MonoBehaviour
    {
        [Inject] public MarketSystem MarketSystem { get; private set; }
        [Inject] public MoneyVanSystem MoneyVanSystem { get; private set; }
        [InjectOptional] public UISystem UiSystem { get; private set; }

        [Inject] private MarketGameStaticModel _staticModel;
        [Inject] private PremiumResearchRuntimeModel _researchModel;
        [Inject] private SaveSystem _saveSystem;
        [Inject] private ServerTimeController _serverTimeController;
        [Inject] private IMessageBus _messageBus;
        [Inject] private PeopleSystem _peopleSystem;
        [Inject] private CarSystem _carSystem;
        [Inject] private CheckoutSystem _checkoutSystem;
        [Inject] private VIPSystem _vipSystem;
        [Inject] private PathFindingSystem _pathFindingSystem;
        [Inject] private UnitWalkSystem _unitWalkSystem;
        [InjectOptional] private BusBoosterSystem _busBoosterSystem;
        [InjectOptional] private CheckoutsBoosterSystem _checkoutsBoosterSystem;
        [InjectOptional] private PremiumResearchController _researchController;
        [InjectOptional] private MarketAnalytics _marketAnalytics;

        /// <summary>The HUD button that shows while the bus booster's offer is open.</summary>
        [SerializeField] private BoosterButton _busBoosterButton;

        private MarketModel _model;
        private bool _paused;

        public MarketModel GetMarketModel()
        {
            return _model;
        }

        /// <summary>Seconds the video power-up still runs; 0 when it is off.</summary>
        public int GetVideoBonusTimeLeft()
        {
            if (_model == null)
            {
                return 0;
            }
            return Mathf.Max(0, _model.finishVideoPowerUpTimestamp - _serverTimeController.GetServerTimestamp());
        }

        public void Pause()
        {
            _paused = true;
        }

        public void Resume()
        {
            _paused = false;
        }

        private void Start()
        {
            _saveSystem.Gameplay = this;
            // The market's analytics hear the new market, its start and what follows.
            _marketAnalytics?.SubscribeToEvents();
            StartWhenDecorated(_saveSystem.LoadedSave != null ? LoadModel(_saveSystem.LoadedSave) : NewModel(), null);
            _messageBus.Subscribe<MarketEvolvedEvent>(OnMarketEvolved);
            if (_busBoosterButton != null)
            {
                _busBoosterButton.Initialize();
                _busBoosterButton.onClick.AddListener(OnBusBoosterButtonClick);
            }
        }

        /// <summary>
        /// The market's visuals take their evolution's setup (prefab prefix, car, van and bus looks)
        /// from its decorations scene: the market starts once that scene is loaded (the market's
        /// enter task loads it at first, an evolution loads its own).
        /// </summary>
        private void StartWhenDecorated(MarketModel model, System.Action onStarted)
        {
            _model = null;
            MarketSystem.View.Init(model);
            UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> started = null;
            started = (scene, mode) =>
            {
                if (this != null && FindObjectOfType<Evolution.EvolutionVisualsSetup>() == null) return;
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= started;
                if (this == null) return;   // the market scene went first
                _model = model;
                StartMarket();
                onStarted?.Invoke();
            };
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += started;
        }

        private void OnDestroy()
        {
            _messageBus.UnSubscribe<MarketEvolvedEvent>(OnMarketEvolved);
            _marketAnalytics?.UnSubscribeToEvents();
        }

        /// <summary>
        /// An evolution bought: the market starts again from the static data at the new evolution
        /// (its multiplier applies) with no customers or cars, keeping what the player carries
        /// (statistics, quest, customers served, video power-up), and is saved.
        /// </summary>
        private void OnMarketEvolved(IMessageBusEvent eventData)
        {
            // The evolution animation plays over the market and swaps to the new market halfway.
            var animation = FindObjectOfType<Evolution.EvolutionAnimationController>();
            if (animation != null)
            {
                animation.StartAnimation(MarketSystem, _model.evolution, StartEvolvedMarket);
            }
            else
            {
                StartEvolvedMarket();
            }
        }

        private void StartEvolvedMarket()
        {
            MarketModel old = _model;
            _peopleSystem.DeleteAll();
            _carSystem.DeleteAll();
            MarketSystem.DeleteAllGenerators();
            MarketModel model = NewModel();
            model.evolution = old.evolution;
            model.statistics = old.statistics;
            model.currentQuest = old.currentQuest;
            model.customersServed = old.customersServed;
            model.finishVideoPowerUpTimestamp = old.finishVideoPowerUpTimestamp;
            StartWhenDecorated(model, () => _saveSystem.Save());
            MarketSystem.RefreshDecorations(null);
        }

        /// <summary>A first game: every zone of the static data at its start, timestamp -1.</summary>
        public MarketModel NewModel()
        {
            var model = new MarketModel { timestamp = -1 };
            foreach (KeyValuePair<string, GeneratorStaticModel> generator in _staticModel.GetCenerators())
            {
                model.zones[generator.Key] = new GeneratorModel(generator.Value, model, _researchModel);
            }
            _messageBus.Notify(new SaveModelCreatedEvent(model));
            return model;
        }

        /// <summary>The market from the save; zones of the static data the save lacks start new.</summary>
        public MarketModel LoadModel(SaveSystem.MarketSaveModel save)
        {
            var model = new MarketModel
            {
                evolution = save.evolution,
                readyToEvolve = save.readyToEvolve,
                timestamp = save.timestamp,
                money = save.money,
                moneyPending = save.moneyPending,
                finishVideoPowerUpTimestamp = save.finishVideoPowerUpTimestamp,
                videoPrizeToCollect = save.videoPrizeToCollect,
                costMultiplier = save.costMultiplier,
                videosWatchedForAdCampaign = save.videosWatchedForAdCampaign,
                customersServed = save.customersServed,
                shopsBuilded = save.shopsBuilded,
                statistics = save.statistics,
                currentQuest = save.currentQuest,
            };
            foreach (KeyValuePair<string, GeneratorStaticModel> generator in _staticModel.GetCenerators())
            {
                model.zones[generator.Key] = save.zones.TryGetValue(generator.Key, out GeneratorSaveModel zone)
                    ? new GeneratorModel(generator.Value, zone, model, _researchModel)
                    : new GeneratorModel(generator.Value, model, _researchModel);
            }
            return model;
        }

        private void StartMarket()
        {
            MarketSystem.Init(_model);
            MarketSystem.RefreshGeneratorControllers();
            MarketSystem.RefreshMarketVisuals();
            // The player's premium researches write their multipliers before the market runs,
            // once its zones stand in their places (an applicator places its zone again).
            _researchController?.Initialize();
            _researchController?.RefreshAll();
            _peopleSystem.Init();
            _carSystem.Init();
            MoneyVanSystem.Initialize();
            _vipSystem.Init();
            _pathFindingSystem.Init();
            _unitWalkSystem.Initialize(Time.time);
            _busBoosterSystem?.Init();
            _checkoutsBoosterSystem?.Init();
        }

        /// <summary>
        /// The boosters on their timers: the checkouts are boosted once their queues grow, the
        /// bus's offer opens when it can (its button shows while the offer is open).
        /// </summary>
        private void TickBoosters(float deltaTime)
        {
            if (_checkoutsBoosterSystem != null)
            {
                _checkoutsBoosterSystem.Tick(deltaTime);
                if (_checkoutsBoosterSystem.CanBoost)
                {
                    _checkoutsBoosterSystem.Boost();
                }
            }

            if (_busBoosterSystem == null)
            {
                return;
            }
            _busBoosterSystem.Tick(deltaTime);
            if (_busBoosterSystem.CanBecomeAvailable)
            {
                _busBoosterSystem.MakeAvailable();
            }
            if (_busBoosterButton != null)
            {
                if (_busBoosterSystem.IsBoosterAvailable) _busBoosterButton.Show();
                else _busBoosterButton.Hide();
            }
        }

        /// <summary>The bus booster's button: the popup offering a video for the bus.</summary>
        private void OnBusBoosterButtonClick()
        {
            if (_busBoosterSystem.IsBoosterAvailable)
            {
                UiSystem?.Popups.ShowWatchVideoForBusBoosterPopup();
            }
        }

        private void Update()
        {
            if (_paused || _model == null)
            {
                return;
            }

            float deltaTime = Time.deltaTime;
            bool videoActive = GetVideoBonusTimeLeft() > 0;
            foreach (GeneratorModel zone in _model.zones.Values)
            {
                zone.videoActive = videoActive;
            }

            _unitWalkSystem.ProcessEvents();
            MarketSystem.Tick(deltaTime);
            _checkoutSystem.PlacePeopleOnCheckouts();
            _peopleSystem.Tick(deltaTime);
            _peopleSystem.ProcessDeletedPeople();
            _carSystem.Tick(deltaTime);
            _carSystem.ProcessDeletedCars();
            MoneyVanSystem.Tick(deltaTime);
            _vipSystem.Tick(deltaTime);
            TickBoosters(deltaTime);
            _unitWalkSystem.StartJob(deltaTime);
            _unitWalkSystem.EndJob();
        }
    }
}
