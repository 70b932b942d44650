/*
 * Keeps the live MarketModel and runs the market's main operations: spending money on shop levels,
 * employees, research and evolution; crediting customer payments; holding the waiting-zone and
 * checkout queues; recording quest statistics; and estimating money earned while the game was
 * closed. Init must run first, because most members read the model it stores. A customer goes from
 * parking into the waiting zone, is handed to shops through GetCustomer, joins the checkout queue,
 * and pays through Checkout, which adds money and a statistic. Purchases change the model, post
 * events on the message bus, and refresh visuals, which can rerun pathfinding.
 * SimulateMarketProduction adds up shop output with CalculateProduction and then fills the parking
 * with customers through PopulateMarket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Economy;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PathFinding;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;
using DG.Tweening;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// Unity component that owns the market's MarketModel after Init. Injected systems do the
    /// people, cars, checkouts, pathfinding, saving, quests and achievements work, while this class
    /// decides when to call them.
    /// </summary>
    public class MarketSystem : MonoBehaviour
    {
        /// <summary>
        /// Length of the offline simulation window, in seconds, when the GENERAL_MANAGER premium
        /// research is owned. SimulateMarketProduction compares it with differences between
        /// timestamps.
        /// </summary>
        public const int PRO_MANAGER_TIME = 36000;
        /// <summary>
        /// Length of the window without a general manager. Init also uses it as the number of
        /// seconds of production given back when money is found below zero.
        /// </summary>
        public const int FREE_MANAGER_TIME = 7200;

        /// <summary>
        /// Init hides this timer object and nothing else here uses it.
        /// </summary>
        [SerializeField] private Utils.Timer _timer;
        [SerializeField] private MarketView _view;

        /// <summary>
        /// Used by AddMoney to show the amount a customer paid at that customer's world position.
        /// </summary>
        [SerializeField] public MarketVisualFeedbackSystem VisualFeedback;

        [Inject] private MarketGameStaticModel _marketStaticModel;
        [Inject] private AudioSystem _audioSystem;

        /// <summary>
        /// Per-player dynamic data. HasGeneralManager reads premium research from it, and it is
        /// passed to the quest controller in Init.
        /// </summary>
        [Inject(Id = "localplayer")] protected MarketGameDynamicModel GameDynamicModel { get; private set; }
        /// <summary>
        /// Holds the player's resources. AddGems and SpendGems change its "gems" entry.
        /// </summary>
        [Inject(Id = "localplayer")] protected zaltanix.corebase.user.UserModel UserModel { get; private set; }
        [Inject] private IAchievementSystem _achievementSystem;
        [Inject] public PeopleSystem PeopleSystem;

        /// <summary>
        /// Pool that RefreshGeneratorControllers takes generator controllers from and
        /// DeleteAllGenerators returns them to.
        /// </summary>
        [Inject(Id = "gameplay")] private GameObjectPool _gameplayPool;

        /// <summary>
        /// Checkout controllers are registered with it when they are created. The offline
        /// simulation asks it for the checkouts' clients-per-minute rate.
        /// </summary>
        [Inject] private CheckoutSystem _checkoutSystem;

        [Inject] protected IMessageBus MessageBus { get; private set; }

        [Inject] private PathFindingSystem _pathFindingSystem;

        [Inject] private CarSystem _carSystem;

        [Inject] private SaveSystem _saveSystem;

        [Inject] private QuestController _questController;

        [Inject] protected UISystem _uiSystem;

        /// <summary>
        /// Set to true in Init. When it is false, PopulateMarket creates no cars.
        /// </summary>
        public bool IsCarSpawnEnabled { get; private set; }

        public MarketView View => _view;

        /// <summary>
        /// Assigned only by Init. Members that read it before then will fail.
        /// </summary>
        private MarketModel _model;

        /// <summary>
        /// Parking controller stored on the model. The offline simulation reads its production
        /// rate, its slot count and whether a slot is free.
        /// </summary>
        public Zaltanix.IdleMarket.Parking.ParkingController parkingController => _model.parkingController;
        /// <summary>
        /// Only SubscribeToEvents and UnSubscribeToEvents change this flag.
        /// </summary>
        public bool IsSubscribedToEvents { get; private set; }

        /// <summary>
        /// Seconds of offline production to simulate: 36000 with a general manager, 7200 without
        /// one.
        /// </summary>
        public int GeneralManagerTime
        {
            get
            {
                if (!HasGeneralManager)
                {
                    return FREE_MANAGER_TIME;
                }
                else
                {
                    return PRO_MANAGER_TIME;
                }
            }
        }

        /// <summary>
        /// True when the dynamic model returns any premium research entry for the GENERAL_MANAGER
        /// key, whatever its content.
        /// </summary>
        public bool HasGeneralManager => GameDynamicModel.GetPremiumResearch("GENERAL_MANAGER") != null;

        public int PeoplePurchasingInMarketCount => PeopleSystem.PeoplePurchasingCount;

        /// <summary>
        /// True when at least one unbuilt and unlocked shop can be paid for with current money.
        /// Tick checks it on every call to show or hide the manager notification.
        /// </summary>
        public bool CanBuildNewShop
        {
            get
            {
                // A shop counts only when it is not built yet and the selling point before it is
                // built, as IsShopUnlocked decides.
                List<GeneratorModel> shops = _model.zones.Values.Where(b => b.isShop && !b.IsBuilt && IsShopUnlocked(b.id)).ToList();
                foreach (GeneratorModel shop in shops)
                {
                    if (_model.money >= shop.BuildCost)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool CanBuildBakery
        {
            get
            {
                // Uses the dictionary indexer, so the zones must contain a "BAKERY" key or a
                // KeyNotFoundException is thrown.
                GeneratorModel bakeryZone = _model.zones["BAKERY"];
                return _model.money >= bakeryZone.BuildCost;
            }
        }

        /// <summary>
        /// Evolution levels are zero-based. With five configured evolutions the highest level is 4.
        /// </summary>
        public int MaxEvolutionLevel => _marketStaticModel.EvolutionCounts - 1;

        /// <summary>
        /// Checks the level right after the current one. Example with EvolutionCounts 5: at
        /// evolution 3 the next level is 4, which is allowed, so the result depends on money
        /// against level 4's price; at evolution 4 the next level is 5, which is above the maximum,
        /// so the result is false.
        /// </summary>
        public bool CanEvolveMarket
        {
            get
            {
                MarketModel model = GetModel();

                int evolutionLevel = model.evolution + 1;

                // Has evolved to the maximum level.
                if (evolutionLevel > MaxEvolutionLevel)
                {
                    return false;
                }

                if (evolutionLevel >= _marketStaticModel.EvolutionCounts)
                {
                    return false;
                }

                // Price of the next level, not of the current one.
                double price = _marketStaticModel.GetMarketEvolutionFor(evolutionLevel).price;

                // Cant buy because of price.
                if (model.money < price)
                {
                    return false;
                }

                // All good. Can buy next evolution level.
                return true;
            }
        }

        /// <summary>
        /// Call once the model is loaded and before ticking or buying. The steps below read the
        /// model, so the model must be stored first.
        /// </summary>
        public void Init(MarketModel model)
        {
            IsCarSpawnEnabled = true;
            _model = model;
            _view.Init(model);

            // Reset to 1 before the loop so calling Init again does not multiply on top of an old
            // value. Example: with level 1 multiplier 2, level 2 multiplier 3 and evolution 2, the
            // loop gives 1 × 2 × 3 = 6.
            _model.evolutionMultiplier = 1;
            // Multiplies by each reached level's multiplier, so the result is the product of
            // levels 1 to evolution. Level 0 gives 1.
            for (int i = 0; i < _model.evolution; i++)
            {
                _model.evolutionMultiplier *= _marketStaticModel.GetMarketEvolutionFor(i + 1).multiplier;
            }

            _questController.Init(this, GameDynamicModel);

            _timer.gameObject.SetActive(false);


            // Negative money is replaced, not corrected: the new balance is the current production
            // per second times 7200 seconds.
            if (_model.money < 0)
            {
                Debug.LogError("#Market# Found money lower than 0. This should not happen. Resetting money. Simulating 2 hours of production.");
                _model.money = CalculateEarnedMoneyByDuration(FREE_MANAGER_TIME);
            }

            // Sent last, so listeners see a model that is fully set up.
            MessageBus.Notify(new GameStartedEvent());
        }

        /// <summary>
        /// Only changes the flag. A repeated call unsubscribes first, so the flag ends true in
        /// every case.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (IsSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }

            IsSubscribedToEvents = true;
        }

        public void UnSubscribeToEvents()
        {
            if (IsSubscribedToEvents)
            {
                IsSubscribedToEvents = false;
            }
        }

        /// <summary>
        /// Returns a live view of the model's people dictionary, so adding or removing people while
        /// a caller loops over it will break that loop.
        /// </summary>
        public Dictionary<int, PeopleModel>.ValueCollection GetPeopleList()
        {
            return _model.people.Values;
        }

        public void EnableCarSpawn()
        {
            IsCarSpawnEnabled = true;
        }

        public void DisableCarSpawn()
        {
            IsCarSpawnEnabled = false;
        }

        public double GetMoney()
        {
            return _model.money;
        }

        /// <summary>
        /// Returns the count of built shops. LevelUpGenerator raises it when a shop goes from level
        /// 0 to 1.
        /// </summary>
        public int GetAvaiableZones()
        {
            return _model.shopsBuilded;
        }

        /// <summary>
        /// The input is clamped to 0..MaxEvolutionLevel, so -1 reads level 0 and any level above
        /// the maximum reads the last level.
        /// </summary>
        public double GetEvolutionMultiplier(int evolutionLevel)
        {
            int level = Mathf.Clamp(evolutionLevel, 0, MaxEvolutionLevel);
            return _marketStaticModel.GetMarketEvolutionFor(level).multiplier;
        }

        /// <summary>
        /// Clamped the same way as GetEvolutionMultiplier, so out-of-range levels return the price
        /// of level 0 or of the last level.
        /// </summary>
        public double GetEvolutionCost(int evolutionLevel)
        {
            int level = Mathf.Clamp(evolutionLevel, 0, MaxEvolutionLevel);
            return _marketStaticModel.GetMarketEvolutionFor(level).price;
        }

        public MarketModel GetModel()
        {
            return _model;
        }

        /// <summary>
        /// Returns null for an unknown zone, where the indexer would throw. FindModel below does
        /// the same lookup.
        /// </summary>
        public GeneratorModel GetGeneratorModel(string zone)
        {
            GeneratorModel generator = null;
            _model.zones.TryGetValue(zone, out generator);

            return generator;
        }

        public GeneratorModel FindModel(string id)
        {
            _model.zones.TryGetValue(id, out GeneratorModel model);
            return model;
        }

        /// <summary>
        /// Returns null when no controller has been created yet for the id.
        /// RefreshGeneratorControllers is what creates them.
        /// </summary>
        public GeneratorControllerBase FindController(string id)
        {
            _model.generatorControllers.TryGetValue(id, out GeneratorControllerBase controller);
            return controller;
        }

        public GeneratorViewBase FindView(string id)
        {
            GeneratorControllerBase controller = FindController(id);

            if (controller == null)
            {
                return null;
            }

            return controller.View;
        }

        public bool IsShopBuilt(string shopId)
        {
            GeneratorModel shopModel = GetGeneratorModel(shopId);

            // An unknown shop id counts as not built.
            return shopModel?.IsBuilt ?? false;
        }

        public bool IsShopUnlocked(string shopId)
        {
            GeneratorModel shopModel = GetGeneratorModel(shopId);

            // A shop is unlocked when the selling point before it is built. When the model finds
            // no earlier selling point, the first shop for example, the null result falls back to
            // true.
            return _model.FindPreviousBuiltSellingPoint(shopModel)?.IsBuilt ?? true;
        }

        public GeneratorModel GetParkingModel()
        {
            return _model.parkingModel;
        }

        /// <summary>
        /// Charges the price for the current level and raises the level by one. It returns false
        /// and changes nothing when money is short. Both the zones and the controller dictionaries
        /// must contain the zone key, or the indexers throw.
        /// </summary>
        public bool LevelUpGenerator(string zone, bool updateVisuals = true)
        {
            GeneratorModel currentModel = _model.zones[zone];
            GeneratorControllerBase currentController = _model.generatorControllers[zone];

            int currentLevel = currentModel.level;
            // The price is read for the level before the change. Example: at level 3 the charge is
            // GetLevelUpPriceForLevel(3), and the level becomes 4.
            double buyPrice = currentModel.GetLevelUpPriceForLevel(currentLevel);

            if (_model.money >= buyPrice)
            {
                _model.money -= buyPrice;
                currentModel.level = currentLevel + 1;

                // For a shop, going from level 0 to 1 means building it. That counts the shop,
                // posts the build event, adds to the build statistic and saves at once. Later
                // levels only overwrite the reach-level statistic.
                if (_model.zones[zone].isShop && currentModel.level == 1)
                {
                    _model.shopsBuilded++;
                    MessageBus.Notify(new ShopBuildEvent(currentController as GeneratorController));
                    AddToStatistic(QuestConstants.GetBuildStatistic(zone), 1);
                    _saveSystem.Save();
                }
                else if ((_model.zones[zone].isShop))
                {
                    SetStatistic(QuestConstants.GetReachLevelStatistic(zone), currentModel.level);
                }

                SendAchievementIfNotUnlocked(zone);

                // Runs after the model, statistics and achievement are updated, so the controller
                // sees the new level. Its return value tells whether its layout changed.
                var controllerWasUpdated = currentController.BuildOrLevelUp(updateVisuals);

                if (updateVisuals)
                {
                    // Pathfinding is rebuilt only when the controller or the market view reports a
                    // visual change, and only when visuals were asked for.
                    var visualWasRefreshed = RefreshMarketVisuals();
                    if (controllerWasUpdated || visualWasRefreshed)
                    {
                        OnAnyMarketVisualChanged();
                    }
                }

                // Exactly one of three events is posted: parking, checkout hire, or product
                // upgrade. Parking and product events carry the new level.
                if (zone == "PARKING")
                {
                    MessageBus.Notify(new ParkingMarketingUpgradedEvent(currentLevel + 1));
                }
                else if (currentModel.isCheckout)
                {
                    MessageBus.Notify(new HireEmployeeEvent(currentController as GeneratorController));
                }
                else
                {
                    MessageBus.Notify(new ProductUpgradedEvent(currentController, currentLevel + 1));
                }

                // Checar se o produto passado tem um novo level, diferente
                int nextLevel = currentLevel + 1;
                int oldLevel = currentLevel;
                if (oldLevel >= 0)
                {
                    // Levels are mapped to product indexes. When the old and new levels fall on
                    // different products, a product-change event is posted. Example: if a new
                    // product starts at level 10, going from 9 to 10 posts it, while going from 10
                    // to 11 does not.
                    int newProductIndex = currentModel.FindIndexForLevel(nextLevel);
                    int oldProductIndex = currentModel.FindIndexForLevel(oldLevel);
                    bool isProductUpdated = newProductIndex != oldProductIndex;

                    if (isProductUpdated)
                    {
                        MessageBus.Notify(new ShopProductChangedEvent(currentModel, newProductIndex));
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Buying is skipped, and no event is posted, when money does not cover the next employee
        /// cost.
        /// </summary>
        public void BuyEmployeeToGenerator(string zone)
        {
            GeneratorModel generatorModel = _model.zones[zone];
            double employeeCost = generatorModel.GetCostNextEmployee();
            // Money must be strictly greater than the cost, unlike level-ups where equal is
            // enough.
            if (_model.money > employeeCost)
            {
                _model.money -= employeeCost;
                generatorModel.employeesBought++;
                // The employee count is raised first, so the refresh and re-initialisation see the
                // new number.
                _model.generatorControllers[zone].RefreshVisuals(true);
                _model.generatorControllers[zone].Init(generatorModel);
            }
            else return;
            // For parking, the REACHPARKING_LEVEL statistic is set to the parking's total employee
            // count, not raised by one.
            if (zone == "PARKING")
            {
                MessageBus.Notify(new ParkingUpgradedEvent());
                SetStatistic("REACHPARKING_LEVEL", generatorModel.TotalEmployees);
            }
            else
            {
                GeneratorControllerBase controller = FindController(zone);
                MessageBus.Notify(new HireEmployeeEvent(controller as GeneratorController));
            }
        }

        /// <summary>
        /// Money is checked before the maximum level. Neither check changes state, so a false
        /// result leaves the model untouched.
        /// </summary>
        public bool LevelUpResearch(string zone)
        {
            GeneratorModel model = _model.zones[zone];

            // Find price
            double buyPrice = model.NextLevelResearchCost;

            // Cannot afford to buy
            if (_model.money < buyPrice)
            {
                return false;
            }

            // Max reached
            if (model.researchLevel >= model.MaxResearchLevel)
            {
                return false;
            }

            // The cost is read before the level is raised, so the player pays the price of the
            // level being bought.
            model.researchLevel++;

            _model.money -= buyPrice;

            return true;
        }

        /// <summary>
        /// Returns -1 when the queue is empty. Otherwise it returns the first person id without
        /// removing it.
        /// </summary>
        public int GetNextCheckoutInQueue()
        {
            if (_model.queueCheckout.Count == 0)
            {
                return -1;
            }

            return _model.queueCheckout[0];
        }

        /// <summary>
        /// List.RemoveAt(0) throws on an empty list, so call this only after GetNextCheckoutInQueue
        /// returned an id.
        /// </summary>
        public void RemoveFirstCheckoutQueue()
        {
            _model.queueCheckout.RemoveAt(0);
        }

        /// <summary>
        /// Search for a client that hasn't visited the zone at index index
        /// </summary>
        public PeopleController GetCustomer(int zoneId)
        {
            // Scans the queue from the front and takes the first person who has not visited this
            // zone, removing that person from the queue. Ids without a controller are skipped and
            // left in the queue. Returns null when nobody qualifies.
            for (int i = 0; i < _model.queueNextZone.Count; i++)
            {
                PeopleController controller = PeopleSystem.GetControllerFor(_model.queueNextZone[i]);
                if (controller != null && !controller.HasVisited(zoneId))
                {
                    _model.queueNextZone.RemoveAt(i);
                    return controller;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a controller from the pool for each zone that has none, and re-initialises
        /// existing ones with their model. Safe to call again after the zones change.
        /// </summary>
        public void RefreshGeneratorControllers()
        {
            foreach (KeyValuePair<string, GeneratorModel> model in _model.zones)
            {
                // Copies the dictionary key into the model's id, so later lookups by model.id hit
                // the same entries.
                model.Value.id = model.Key;

                if (!_model.generatorControllers.ContainsKey(model.Key))
                {
                    // The model's controller field picks which pooled object to take, and that
                    // object must carry a GeneratorControllerBase.
                    GeneratorControllerBase controller = _gameplayPool
                        .getObject(model.Value.controller).GetComponent<GeneratorControllerBase>();
                    controller.Init(model.Value);

                    _model.generatorControllers.Add(model.Key, controller);

                    // Checkouts are registered with the checkout system only when their controller
                    // is first created, so one controller is never added twice.
                    if (model.Value.isCheckout)
                    {
                        _checkoutSystem.AddCheckout(controller);
                    }
                }
                else
                {
                    _model.generatorControllers[model.Key].Init(model.Value);
                }
            }
        }

        /// <summary>
        /// Advances every generator controller by the frame time, adds the time to the model's
        /// elapsed counter, and updates the manager notification.
        /// </summary>
        public void Tick(float deltaTime)
        {
            foreach (GeneratorControllerBase generatorController in _model.generatorControllers.Values)
            {
                generatorController.Tick(deltaTime);
            }
            _model.elapsedTime += deltaTime;

            // Runs every tick, so the notification follows money and unlocks without any extra
            // events.
            if (CanBuildNewShop)
            {
                ShowManagerNotification();
            }
            else
            {
                HideManagerNotification();
            }
        }

        public void RemoveFromWaitingZone(int peopleId)
        {
            _model.queueNextZone.Remove(peopleId);
        }

        public void AddMoney(int peopleId)
        {
            // REACH_MONEY is added inside AddMoneyAmount.
            double earnedValue = PeopleSystem.GetValueFor(peopleId);
            AddMoneyAmount(earnedValue);

            // The position is read from the people system after the money is added. The popup
            // shows the same amount that was credited.
            Vector3 pos = PeopleSystem.GetWorldPosition(peopleId);
            VisualFeedback.ShowMoneyFeedback(earnedValue, pos);
        }

        /// <summary>
        /// Each credit also adds to the REACH_MONEY statistic, which updates quest progress, and
        /// the event carries both the amount and the new balance.
        /// </summary>
        public void AddMoneyAmount(double money)
        {
            _model.money += money;
            AddToStatistic("REACH_MONEY", money);
            MessageBus.Notify(new MoneyAddedEvent(money, _model.money));
        }

        /// <summary>
        /// Changes the user's "gems" resource directly. No bound is applied here.
        /// </summary>
        public void AddGems(int amount)
        {
            UserModel.resources["gems"].Value += amount;
        }

        public void SpendGems(int amount)
        {
            UserModel.resources["gems"].Value -= amount;
        }

        public void RemovePeople(int peopleId)
        {
            _model.people.Remove(peopleId);
        }

        public void AddToWaitingZoneQueue(int id)
        {
            _model.queueNextZone.Add(id);
        }

        public void AddToCheckoutQueue(int id)
        {
            _model.queueCheckout.Add(id);
        }

        /// <summary>
        /// Lowers the parking counter by one, then puts the person in the waiting zone. Call it
        /// once for each person who leaves the parking.
        /// </summary>
        public void EnterMarket(int id)
        {
            _model.InParkingCounter--;
            EnterWaitZone(id);
        }

        public void EnterWaitZone(int id)
        {
            PeopleSystem.SetInWaitingZone(id);
        }

        /// <summary>
        /// Dictionary.Add throws if the id is already present, so each new person needs a new id.
        /// </summary>
        public void EnterToParking(int newId, PeopleController peopleController, PeopleModel peopleModel)
        {
            _model.people.Add(newId, peopleModel);
            peopleController.EnterParking();
        }

        public void EnterVIPZone(PeopleVIPController controller)
        {
            _model.people.Add(controller.GetModel().id, controller.GetModel());
            controller.EnterParking();
        }

        public void RefreshDecorations(Action onCompleted)
        {
            StartCoroutine(_view.RefreshDecorations(onCompleted));
        }

        /// <summary>
        /// Only the one zone's controller is refreshed. Pathfinding is rebuilt when that refresh
        /// reports a change.
        /// </summary>
        public void RefresGeneratorVisual(string zone)
        {
            GeneratorModel model = _model.zones[zone];

            if (_model.generatorControllers[zone].RefreshVisuals(true))
            {
                OnAnyMarketVisualChanged();
            }
        }

        /// <summary>
        /// Refreshes the market view, unlocks the checkout container, places every built zone at
        /// its view transform, and shows or hides the manager in the office. Only the view's result
        /// is returned, not the results of the zone placements.
        /// </summary>
        public bool RefreshMarketVisuals()
        {
            Debug.Log("#Market# Refreshing visuals.");

            bool updatedVisuals = _view.RefreshVisuals();

            MakeCheckoutsMovables();

            foreach (KeyValuePair<string, GeneratorModel> generatorPair in _model.zones)
            {
                RefreshZoneVisuals(generatorPair.Key);
            }

            if (HasGeneralManager)
            {
                _view.ShowManagerInOffice();
            }
            else
            {
                _view.HideManagerInOffice();
            }

            return updatedVisuals;
        }

        /// <summary>
        /// Moves each checkout's view under the checkout container, then marks the container
        /// static. Zones without a model or without a view are skipped.
        /// </summary>
        private void MakeCheckoutsStatic()
        {
            foreach (GeneratorModel generatorModel in _model.zones.Values)
            {
                if (generatorModel == null)
                {
                    continue;
                }

                if (generatorModel.isCheckout)
                {
                    GeneratorViewBase checkoutView = FindView(generatorModel.id);

                    if (checkoutView == null)
                    {
                        continue;
                    }

                    checkoutView.transform.SetParent(_view.CheckoutsContainer.transform);
                }
            }

            _view.CheckoutsContainer.MakeStatic();
        }

        private void MakeCheckoutsMovables()
        {
            _view.CheckoutsContainer.MakeMovable();
        }

        /// <summary>
        /// Only built zones (level above 0) are placed. A built zone with no transform in the view
        /// is logged as an error and left where it is.
        /// </summary>
        public void RefreshZoneVisuals(string zoneId)
        {
            GeneratorModel model = _model.zones[zoneId];

            if (model.level > 0)
            {
                Transform transformT = _view.GetTransformFor(model.id);
                if (transformT != null)
                {
                    _model.generatorControllers[model.id].SetPosition(transformT);
                }
                else
                {
                    Debug.LogError("No pos for " + model.id);
                }
            }
        }

        /// <summary>
        /// Pathfinding is rebuilt after layout changes, so people route around moved or new
        /// objects.
        /// </summary>
        private void OnAnyMarketVisualChanged()
        {
            Debug.Log("Some visual of the market has changed. Updating pathfinding.");
            _pathFindingSystem.Manage();
        }

        public bool RefreshGeneratorVisuals(GeneratorController generator)
        {
            return generator.RefreshVisuals(true);
        }

        public Transform GetExitTransform()
        {
            return _view.GetExitTransform();
        }

        public Vector3 GetRandomWaitingPosition()
        {
            return _view.GetRandomWaitingPosition();
        }

        public Vector3 GetRandomCheckoutWaitingPosition()
        {
            return _view.GetRandomCheckoutWaitingPosition();
        }

        public Transform[] GetVIPGemsPathPoints()
        {
            return _view.GetVIPGemsPathPoints();
        }

        public Transform[] GetVIPMoneyPathPoints()
        {
            return _view.GetVIPMoneyPathPoints();
        }

        /// <summary>
        /// Production per second times seconds. Example: 5 per second over 7200 seconds gives
        /// 36000.
        /// </summary>
        public double CalculateEarnedMoneyByDuration(int seconds)
        {
            return _model.TotalProductionPerSecond * seconds;
        }

        /// <summary>
        /// Estimates the money earned between two timestamps, in seconds, and places customers into
        /// the parking. Returns 0 when the end is not after the start. The result starts from the
        /// model's pending money, and it is reduced by whatever value PopulateMarket hands to the
        /// customers it places.
        /// </summary>
        public double SimulateMarketProduction(int startTimestamp, int endTimestamp)
        {
            if (!(startTimestamp < endTimestamp))
            {
                return 0;
            }
            else
            {
                int managerTime = GeneralManagerTime;
                int fullDuration = endTimestamp - startTimestamp;
                // Seconds of video power-up left at the start time. It is 0 if the power-up had
                // already ended.
                int videoTimer = Math.Max(0, _model.finishVideoPowerUpTimestamp - startTimestamp);
                // True when the time away is longer than the manager window. In that case the time
                // past the window is simulated separately, and no extra parking customers are
                // spawned at the end.
                bool hasVIP = fullDuration > managerTime;

                // Splits the time away into a part inside the manager window and a remainder.
                // Example without a manager: 10000 seconds gives 7200 inside and 2800 outside.
                int remainingTimeWithBoost = Math.Min(fullDuration, managerTime);
                int remainingTimeWithoutBoost = fullDuration - remainingTimeWithBoost;
                int boostTimer = 0;
                int noVideoTimer = 0;

                double boostMoney = _model.moneyPending;

                // The min ammount of customer that can buy from the small market.
                double maxReachPerSecSmallMarket = _checkoutSystem.GetCheckoutsClientPerMin();
                // The customer rate is capped by the smaller of checkout capacity per minute and
                // parking production, divided by 60. Example: min 30 over 7200 seconds gives 30 /
                // 60 × 7200 = 3600 customers, added to customersServed. The full window is used
                // here, before the video part is split off below.
                double bigMarketAbleToReachPerSec = parkingController.GetProduction();

                // Ratio of parking production to checkout capacity, capped at 1. With 12 slots and
                // a ratio of 0.5, six customers are placed.
                double chanceToMeetCustomer = Math.Min(bigMarketAbleToReachPerSec / maxReachPerSecSmallMarket, 1);
                float maxClientsToSpawn = parkingController.TotalSlotsCount;
                // Market could handle 2 times the small market but the parking wasn't ready for it.
                int clientsToPlace = (int)Math.Floor(chanceToMeetCustomer * maxClientsToSpawn);

                // Market would reach this much customer even if the checkout market could serve them if they were there.
                int bigMarketReachTime = (int)Math.Floor(Math.Min(maxReachPerSecSmallMarket, bigMarketAbleToReachPerSec) / 60 * remainingTimeWithBoost);
                _model.customersServed += bigMarketReachTime;

                // Each zone gets its own customer cap: the windowed customer count for the manager
                // time, but only 1 for the time after it. So each shop can sell at most once past
                // the window.
                Dictionary<string, int> currentClientLeft = new Dictionary<string, int>();
                Dictionary<string, int> futureClientLeft = new Dictionary<string, int>();
                foreach (KeyValuePair<string, GeneratorModel> keyValuePair in _model.zones)
                {
                    currentClientLeft[keyValuePair.Key] = bigMarketReachTime;
                    futureClientLeft[keyValuePair.Key] = 1;
                }


                // Sequential Types
                if (videoTimer >= remainingTimeWithBoost)
                {
                    // The manager window is split into a video part and a non-video part. Example:
                    // videoTimer 3000 with 7200 in the window gives boostTimer 3000 and 4200 left.
                    boostTimer = remainingTimeWithBoost;
                    remainingTimeWithBoost = 0;
                }
                else
                {
                    boostTimer = videoTimer;
                    remainingTimeWithBoost -= boostTimer;
                }
                
                // Video time that reaches past the manager window becomes noVideoTimer and is
                // taken out of the remainder. With videoTimer 3000 and a window of 7200, neither
                // branch runs and noVideoTimer stays 0.
                if (videoTimer >= fullDuration)
                {
                    noVideoTimer = fullDuration - boostTimer;
                    remainingTimeWithoutBoost = 0;
                }
                else if (videoTimer > managerTime)
                {
                    noVideoTimer = videoTimer - boostTimer;
                    remainingTimeWithoutBoost -= noVideoTimer;
                }

                // Traced with 10000 seconds, no manager and videoTimer 3000: 3000 seconds with
                // video and 4200 without share the window caps, then 2800 seconds without video
                // use the caps of 1.
                if (hasVIP)
                {
                    if (remainingTimeWithBoost == 0)
                    {
                        boostMoney += CalculateProduction(boostTimer, currentClientLeft, true);
                    }
                    else if (boostTimer == 0)
                    {
                        boostMoney += CalculateProduction(remainingTimeWithBoost, currentClientLeft, false);
                    }
                    else
                    {
                        boostMoney += CalculateProduction(boostTimer, currentClientLeft, true);
                        boostMoney += CalculateProduction(remainingTimeWithBoost, currentClientLeft, false);
                    }

                    // The same three cases as above are applied to the time after the window, with
                    // the caps of 1 per zone.
                    if (remainingTimeWithoutBoost == 0)
                    {
                        boostMoney += CalculateProduction(noVideoTimer, futureClientLeft, true);
                    }
                    else if (noVideoTimer == 0)
                    {
                        boostMoney += CalculateProduction(remainingTimeWithoutBoost, futureClientLeft, false);
                    }
                    else
                    {
                        boostMoney += CalculateProduction(noVideoTimer, futureClientLeft, true);
                        boostMoney += CalculateProduction(remainingTimeWithoutBoost, futureClientLeft, false);
                    }
                }
                else
                {
                    // Without the extra time only the window is produced. Zero-length spans are
                    // skipped by the branch choice.
                    if (remainingTimeWithBoost == 0)
                    {
                        boostMoney += CalculateProduction(boostTimer, currentClientLeft, true);
                    }
                    else if (boostTimer == 0)
                    {
                        boostMoney += CalculateProduction(remainingTimeWithBoost, currentClientLeft, false);
                    }
                    else
                    {
                        boostMoney += CalculateProduction(boostTimer, currentClientLeft, true);
                        boostMoney += CalculateProduction(remainingTimeWithBoost, currentClientLeft, false);
                    }
                }

                // Since the next call while create ammount of people in the parking and they'll send others even if there are none, let's send one to be at least one
                clientsToPlace += (int)Math.Round(bigMarketAbleToReachPerSec);

                // Parking is filled only when the time away fit inside the manager window.
                PopulateMarket(clientsToPlace, ref boostMoney, !hasVIP);

                return boostMoney;
            }
        }

        /// <summary>
        /// Money earned by built shops over timeToProduce seconds. Each employee ends the sale in
        /// progress, then serves one customer a cycle, and keeps the time left of the next. A
        /// shop never serves more than effectiveClientLeft allows for its zone, and that count goes
        /// down.
        /// </summary>
        private double CalculateProduction(float timeToProduce, Dictionary<string, int> effectiveClientLeft, bool videoActive)
        {
            // Example for one employee with 4 seconds per sale and 3 seconds left on the current
            // sale, given 10 seconds: floor((10 − 3) / 4) + 1 = 2 sales, and 4 − (7 % 4) = 1
            // second left on the next one. With 12 seconds left and 10 given, the result is 0
            // sales and 2 seconds left.
            double total = 0;

            foreach (KeyValuePair<string, GeneratorModel> keyValuePair in _model.zones)
            {
                // Calculating shops
                GeneratorModel generatorModel = keyValuePair.Value;
                int sum = 0;
                // Only built shops produce. Checkouts and other zones add nothing here, but their
                // caps still exist in the dictionaries.
                if (generatorModel.isShop && generatorModel.IsBuilt)
                {
                    for (int i = 0; i < generatorModel.TotalEmployees; i++)
                    {
                        EmployeeModel employeeModel = generatorModel.shopEmployees[i];
                        float currentTime = employeeModel.timeToEndProduction;
                        float totalTime = (float)generatorModel.TimeToProduce;
                        // How many clients this employee would serve
                        // The sale in progress (currentTime left) ends first, then one a totalTime.
                        int multiplier = Mathf.FloorToInt((timeToProduce - currentTime) / totalTime) + (currentTime > 0 ? 1 : 0);
                        // The employee's timer is written back to the model, so the next call
                        // continues from where this one stopped.
                        if (multiplier > 0)
                        {
                            employeeModel.timeToEndProduction = totalTime - (timeToProduce - currentTime) % totalTime;
                            sum += multiplier;
                        }
                        else
                        {
                            // The sale in progress did not end, so time is only subtracted.
                            employeeModel.timeToEndProduction -= timeToProduce;
                        }
                    }

                    // Cuts the ammount of customers that this generator would serve by the checkout count
                    int howManyClientsCanBeServed = Math.Min(sum, effectiveClientLeft[keyValuePair.Key]);

                    // Remove from the client left for other zones
                    string zoneId = keyValuePair.Key;
                    effectiveClientLeft[zoneId] -= howManyClientsCanBeServed;

                    double shopValue = 0;

                    // The video flag chooses which production value each customer pays, not how
                    // many customers are served.
                    if(videoActive)
                    {
                        shopValue = generatorModel.GetCurrentProductionWithVideo();
                    }
                    else
                    {
                        shopValue = generatorModel.GetCurrentProductionWithNoVideo();
                    }
                    
                    // Sales above the zone's remaining cap are dropped, not carried over to a
                    // later call.
                    double finalShopValue = howManyClientsCanBeServed * shopValue;

                    // Add this value to the total
                    total += finalShopValue;
                }

            }
            return total;
        }

        /// <summary>
        /// First gives each busy employee in a built shop a freshly parked customer. Then, when
        /// populateParking is set, it fills free parking slots with shoppers who take value from
        /// moneyEarned and go to a checkout or the waiting zone. Each placement uses one unit of
        /// clientsToPlace.
        /// </summary>
        private void PopulateMarket(int clientsToPlace, ref double moneyEarned, bool populateParking = true)
        {
            // Populate the market with the pending clients, trying to place then in their machines
            foreach (KeyValuePair<string, GeneratorModel> keyValuePair in _model.zones)
            {
                // Calculating shops
                GeneratorModel generatorModel = keyValuePair.Value;
                if (generatorModel.isShop && generatorModel.IsBuilt)
                {
                    for (int i = 0; i < generatorModel.TotalEmployees; i++)
                    {
                        EmployeeModel employeeModel = generatorModel.shopEmployees[i];
                        // Needs a sale still in progress, customers left to place, a free parking
                        // slot, and car spawning enabled.
                        if (employeeModel.timeToEndProduction > 0
                            && clientsToPlace > 0
                            && parkingController.HasAvailableSlot
                            && IsCarSpawnEnabled)
                        {
                            // A one-person car is created, and its first person is bound to the
                            // employee. This relies on the car holding at least one person.
                            List<PeopleController> managedServed = CreateNewCarWithPeopleParked();
                            ((GeneratorController)_model.generatorControllers[keyValuePair.Key]).SetPeopleOnEmployee(employeeModel, managedServed[0]);
                            clientsToPlace--;
                        }
                    }
                }
            }

            // Deliver the rest of the customers to the mall
            List<CheckoutController> activeCheckouts = new List<CheckoutController>();
            List<GeneratorModel> activeMachine = new List<GeneratorModel>();
            foreach (KeyValuePair<string, GeneratorModel> keyValuePair in _model.zones)
            {
                // Calculating shops
                GeneratorModel generatorModel = keyValuePair.Value;
                if (generatorModel.isCheckout && generatorModel.IsBuilt)
                {
                    CheckoutController active = (CheckoutController)_model.generatorControllers[keyValuePair.Key];
                    activeCheckouts.Add(active);
                }
                else if (generatorModel.isShop && generatorModel.IsBuilt)
                {
                    activeMachine.Add(generatorModel);
                }
            }

            // Customers left over from the employee pass are used here. Checkouts and shops were
            // collected above so each customer can choose among them.
            if (populateParking && IsCarSpawnEnabled)
            {
                for (int j = 0; j < clientsToPlace; j++)
                {
                    // Market is full
                    if (!parkingController.HasAvailableSlot)
                    {
                        // A full parking ends the whole method, and any customers not yet placed
                        // are dropped.
                        return;
                    }
                    List<PeopleController> peoples = CreateNewCarWithPeopleParked();

                    foreach (PeopleController people in peoples)
                    {
                        // Buy each item
                        foreach (GeneratorModel generator in activeMachine)
                        {
                            // Shops are tried in dictionary order. The first shop with bitId above
                            // 100 ends the visits for this person.
                            int hundred = 100;
                            // Range 0 to 100
                            if (generator.bitId > hundred)
                            {
                                break;
                            }

                            // Random.Range with ints leaves out the upper bound, giving 0 to 99. A
                            // shop is visited when the roll is above bitId. Example: bitId 10
                            // gives 89 rolls out of 100.
                            if (UnityEngine.Random.Range(0, hundred) > generator.bitId)
                            {
                                double value = generator.GetCurrentProduction();

                                // Atualização 0.0.14
                                // A quantidade de dinheiro gerado é finita.
                                // Vai somar até chegar no total de dinheiro gerado pelo tempo configurado (offlineTimerMax)
                                // Caso termine e tiver clientes em lojas, vai esperar terminar esse dinheiro e ir pegando os clientes nas lojas.
                                // Quanto eles chegarem no caixa será contablilizado.
                                // Caso não termine, ao voltar online, vai somar o resto com o resto do dinheiro normal que vai gerar.
                                if (moneyEarned <= value)
                                {
                                    // When the money left is not above this shop's value, the
                                    // person stops visiting shops. The value a person carries is
                                    // taken out of moneyEarned, so it is paid later at the
                                    // checkout, not counted twice.
                                    break;
                                }
                                
                                // Marks the visit so that GetCustomer will not send this person to
                                // the same zone again.
                                people.MarkHasVisited(generator.bitId);
                                people.AddValue(value);
                                moneyEarned -= value;
                            }
                        }

                        // Ask to be checkout or wait next zone?
                        if (UnityEngine.Random.Range(0, 100) < 40)
                        {
                            // Range(0, 100) < 40 gives 40 rolls out of 100 for trying a checkout.
                            // Checkouts are chosen round-robin by car index, for example with 3
                            // checkouts, car 4 goes to checkout 1. activeCheckouts must not be
                            // empty here.
                            int checkoutIndex = j % activeCheckouts.Count;
                            if (activeCheckouts[checkoutIndex].CanPlaceNew())
                            {
                                activeCheckouts[checkoutIndex].SetPeopleOnQueue(people);
                            }
                            else
                            {
                                // Entering goes through EnterMarket, which lowers the parking
                                // counter, and the person is then moved straight to the waiting
                                // zone without walking.
                                EnterToMarket(people.GetId());
                                people.TeleportToWaitZone();
                            }
                        }
                        else
                        {
                            EnterToMarket(people.GetId());
                            people.TeleportToWaitZone();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order: count the customer served, credit the money, run the payment, then send the
        /// person to the exit.
        /// </summary>
        public void Checkout(int peopleId)
        {
            _model.customersServed++;

            AddMoney(peopleId);

            PeopleSystem.PayInCheckout(peopleId);
            PeopleSystem.GoToExit(peopleId);
        }

        public void ExitMarket(int peopleId)
        {
            PeopleSystem.ExitMarket(peopleId);
        }

        /// <summary>
        /// Forwards to EnterMarket, so it also lowers the parking counter.
        /// </summary>
        public void EnterToMarket(int id)
        {
            EnterMarket(id);
        }

        /// <summary>
        /// Creates the car, seats the given number of new normal clients, and then starts parking.
        /// The created controllers are reachable through the car.
        /// </summary>
        public CarController CreateNormalCarWithPeople(int peopleAmount = 1)
        {
            List<PeopleController> createdControllers = new List<PeopleController>();
            CarController car = _carSystem.CreateNormalCar();

            for (int i = 0; i < peopleAmount; i++)
            {
                PeopleController controller = PeopleSystem.CreateNormalClient();
                car.AddPeople(controller);
                createdControllers.Add(controller);
            }

            // Parking starts only after everyone is seated, so the car carries all its passengers.
            car.StartParking();

            return car;
        }

        public CarVIPController CreateVIPCarWithPeople(int peopleAmount = 1)
        {
            List<PeopleController> createdControllers = new List<PeopleController>();
            CarVIPController car = _carSystem.CreateVipCar();

            for (int i = 0; i < peopleAmount; i++)
            {
                PeopleController controller = PeopleSystem.CreateVIPClient();
                car.AddPeople(controller);
                createdControllers.Add(controller);
            }

            car.StartParking();

            return car;
        }

        /// <summary>
        /// Returns the car model's own passenger list, not a copy built here. With the default of
        /// 1, the list holds one person.
        /// </summary>
        public List<PeopleController> CreateNewCarWithPeopleParked(int peopleAmount = 1)
        {
            CarController car = CreateNormalCarWithPeople(peopleAmount);
            car.ForceParked();
            return car.Model.peopleInside;
        }

        /// <summary>
        /// Adds the dispatched value to the person, then puts that person in the waiting zone.
        /// </summary>
        public void PeopleDispatched(int id, double v)
        {
            PeopleSystem.AddValueTo(id, v);
            EnterWaitZone(id);
        }

        public void ForceExitWaitingZone(int id)
        {
            PeopleSystem.ForceExitWaiting(id);
        }

        /// <summary>
        /// Does nothing while readyToEvolve is already set. Otherwise it raises the evolution and
        /// sets the flag, so further calls are ignored until the flag is cleared.
        /// </summary>
        public void BuyEvolution()
        {
            if (!_model.readyToEvolve)
            {
                _model.evolution++;
                _model.readyToEvolve = true;

                // Unlocks every evolution achievement up to the new level. Example: at evolution 3
                // this covers EVOLUTION_1 to EVOLUTION_3, so any earlier one that was missed is
                // caught.
                for (int i = 1; i <= _model.evolution; i++)
                {
                    string achievementId = $"EVOLUTION_{i}";
                    SendAchievementIfNotUnlocked(achievementId);
                }
                MessageBus.Notify(new MarketEvolvedEvent(_model.evolution));
            }
        }

        /// <summary>
        /// Resets each controller and returns it to the pool. The dictionary is replaced after the
        /// loop ends, because changing it during enumeration would throw.
        /// </summary>
        public void DeleteAllGenerators()
        {
            foreach (GeneratorControllerBase controller in _model.generatorControllers.Values)
            {
                controller.Reset();
                _gameplayPool.unloadObject(controller.gameObject);
            }

            _model.generatorControllers = new Dictionary<string, GeneratorControllerBase>();
        }

        /// <summary>
        /// Random.Range(0, 100) &lt;= 5 gives 6 rolls out of 100 for the happy-client sound.
        /// Range(1, 5) picks clip number 1 to 4.
        /// </summary>
        private void PlayRandomCheckout()
        {
            string prepend = "cash_register_";
            if(UnityEngine.Random.Range(0, 100) <= 5)
            {
                prepend = "happy_client_";
            }
            int random = UnityEngine.Random.Range(1, 5);
            _audioSystem.Play($"{prepend}{random}");
        }

        /// <summary>
        /// Checks first so an achievement that is already unlocked is not unlocked again.
        /// </summary>
        private void SendAchievementIfNotUnlocked(string id)
        {
            if (!_achievementSystem.IsUnlocked(id))
            {
                _achievementSystem.Unlock(id);
            }
        }

        /// <summary>
        /// Adds to a running total and creates the key when it is missing. Every call updates quest
        /// progress.
        /// </summary>
        public void AddToStatistic(string statName, double newValue)
        {
            if (!_model.statistics.ContainsKey(statName))
            {
                _model.statistics.Add(statName, newValue);
            }
            else
            {
                _model.statistics[statName] += newValue;
            }

            _questController.UpdateQuestProgress();
        }

        /// <summary>
        /// Overwrites the value instead of adding to it, for statistics that track a level or count
        /// reached. Every call updates quest progress.
        /// </summary>
        public void SetStatistic(string statName, double absoluteValue)
        {
            if (!_model.statistics.ContainsKey(statName))
            {
                _model.statistics.Add(statName, absoluteValue);
            }
            else
            {
                _model.statistics[statName] = absoluteValue;
            }

            _questController.UpdateQuestProgress();
        }

        /// <summary>
        /// Returns defaultValue when the statistic has never been written.
        /// </summary>
        public double GetStatistic(string statName, double defaultValue)
        {
            if (_model.statistics.ContainsKey(statName))
            {
                return _model.statistics[statName];
            }

            return defaultValue;
        }

        /// <summary>
        /// Unity's null check also covers a view that has been destroyed, so Tick can call this
        /// safely during teardown.
        /// </summary>
        public void ShowManagerNotification()
        {
            if (_view != null)
            {
                _view.ShowManagerNotification();
            }            
        }

        public void HideManagerNotification()
        {
            if (_view != null)
            {
                _view.HideManagerNotification();
            }            
        }
    }
}
