/*
 * Runs the VIP reward feature: it decides when a VIP car may appear, builds VIP cars and people
 * with randomly chosen rewards, keeps them in two id-keyed dictionaries and pays out their
 * rewards. Init must run first to read the first spawn delay from the template chosen by market
 * evolution. Tick adds time only while no VIP person or car is registered and, once ads are
 * available, the MoneyVans tutorial is done and the delay has passed, asks MarketSystem to create
 * a VIP car with one person. CreatePerson resets the timer and draws the next delay, RemoveCar and
 * RemovePerson free the zone, and the Claim methods pay gems through a server call or money
 * through UI effects.
 */
#region using

using System;
using Zaltanix.Core.Analytics;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.VIP.Calls;
using zaltanix.corebase;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.video;
using UnityEngine;
using Zenject;

using Random = UnityEngine.Random;
using System.Collections.Generic;
using Zaltanix.IdleMarket.Utils;
#endregion

namespace Zaltanix.IdleMarket.VIP
{
    public class VIPSystem
    {
        #region Injections

        /// <summary>
        /// Zenject fills these members after the constructor runs, so they cannot be used inside
        /// it.
        /// </summary>
        [Inject] private PremiumResearchRuntimeModel _premiumResearchRuntimeModel;
        [Inject] protected TutorialSystem TutorialSystem { get; private set; }
        [Inject] private PeopleSystem _peopleSystem;
        [Inject(Id = "gameplay")] protected GameObjectPool _gameplayPool;

        #endregion
        
        #region Reward VIP logic

        /// <summary>
        /// Same checks as CanSpawnVIPCar, but blocked by registered VIP people instead of VIP cars.
        /// </summary>
        public bool CanSpawnVIPClient
        {
            get
            {
                if (!VideoSystem.IsVideoAvailable())
                {
                    return false;
                }
                
                if (!TutorialSystem.IsCompleted(ETutorial.MoneyVans))
                {
                    return false;
                }

                if (_persons.Count > 0)
                {
                    return false;
                }

                // The delay is the initial one from Init until the first CreatePerson, then a new
                // random one per person created.
                return ElapsedTimeSinceLastSpawn >= NextSpawnDelay;
            }
        }

        public bool CanSpawnVIPCar
        {
            get
            {
                if (!VideoSystem.IsVideoAvailable())
                {
                    return false;
                }
                
                if (!TutorialSystem.IsCompleted(ETutorial.MoneyVans))
                {
                    return false;
                }

                if (_cars.Count > 0)
                {
                    return false;
                }

                return ElapsedTimeSinceLastSpawn >= NextSpawnDelay;
            }
        }

        /// <summary>
        /// Tick only advances the timer while this holds, so time spent with a VIP present does not
        /// count toward the next spawn.
        /// </summary>
        public bool IsVIPZoneAvailable
        {
            get
            {
                return _persons.Count < 1 
                       && _cars.Count < 1;
            }
        }

        /// <summary>
        /// Seconds accumulated by Tick; reset to 0 in CreatePerson.
        /// </summary>
        public float ElapsedTimeSinceLastSpawn { get; private set; }
        public int NewestVIPClientId { get; private set; }
        public int NewestVIPCarId { get; private set; }
        public float InitialSpawnDelay { get; private set; }
        public float NextSpawnDelay { get; private set; }

        #endregion

        #region Helpers

        protected UISystem UiSystem { get; private set; }
        protected MarketSystem MarketSystem { get; private set; }
        protected MarketGameStaticModel StaticModel { get; private set; }
        protected CarVIPController.Factory CarFactory { get; private set; }
        protected CallFactory CallFactory { get; private set; }
        protected VideoAdSystem VideoSystem { get; private set; }
        protected IAssertionSystem Assert { get; private set; }
        /// <summary>
        /// Registered VIP controllers keyed by id; Add throws on a repeated id, and entries leave
        /// only through RemovePerson and RemoveCar.
        /// </summary>
        private readonly Dictionary<int,PeopleVIPController> _persons;
        private readonly Dictionary<int,CarVIPController> _cars;

        protected MoneyVanStaticModel VipTemplate
        {
	        get
	        {
	            // Templates are looked up by evolution level first. Example: at evolution 3 with
	            // only VIP_0 and VIP_1 defined, the loop tries VIP_3 again, then VIP_2, then finds
	            // VIP_1. If none match, the plain VIP key is tried, and null is returned when that
	            // also fails.
	            string key = "VIP_" + MarketSystem.GetModel().evolution;
	            var template = StaticModel.GetMoneyVan(key);
	            if (template == null)
	            {
		            Debug.LogError("#VIP# No template found for " + key + ".Using the last defined one.");
		            var level = MarketSystem.GetModel().evolution;
		            while (level >= 0 && template == null)
		            {
		                template = StaticModel.GetMoneyVan("VIP_" + level);
		                level--;
		            }
		            if (template == null)
		            {
			            Debug.LogError("#VIP# No previous template found. Trying to use the default one.");
			            template = StaticModel.GetMoneyVan("VIP");
			            if (template == null)
			            {
				            Debug.LogError("#VIP# No template found for VIP car, not even the default one. WTF has happened?!");
			            }
		            }
	            }

	            return template;
	        }
        }

        #endregion

        #region Analytics
       
        [Inject] private IAnalyticsProvider _analytics;

        #endregion

        #region Initialization

        public VIPSystem(
            UISystem uiSystem,
            MarketSystem marketSystem,
            IGameStaticModel staticModel,
            CarVIPController.Factory carFactory,
            CallFactory callFactory,
            VideoAdSystem videoSystem,
            IAssertionSystem assert)
        {
            UiSystem = uiSystem;
            MarketSystem = marketSystem;
            // The as cast leaves StaticModel null when the given model is not a
            // MarketGameStaticModel, and VipTemplate then has nothing to look templates up in.
            StaticModel = staticModel as MarketGameStaticModel;
            CarFactory = carFactory;
            CallFactory = callFactory;
            VideoSystem = videoSystem;
            Assert = assert;
            _persons = new Dictionary<int, PeopleVIPController>();
            _cars = new Dictionary<int, CarVIPController>();
        }

        public void Init()
        {
            // NextSpawnDelay stays at this initial value until the first person is created.
            InitialSpawnDelay = VipTemplate.initialSpawnDelay;
            NextSpawnDelay = InitialSpawnDelay;
        }

        #endregion

        #region Tick

        public void Tick(float deltaTime)
        {
            if (IsVIPZoneAvailable)
            {
                // Time is added before the spawn check, so the tick that crosses the delay already
                // spawns.
                ElapsedTimeSinceLastSpawn += deltaTime;
                if (CanSpawnVIPCar)
                {
                    MarketSystem.CreateVIPCarWithPeople(1);
                }
            }
        }
        #endregion

        #region Add/Remove VIP elements
        public PeopleVIPController CreatePerson(int id)
        {
            // One tier is drawn and used for both the money multiplier and the next spawn delay,
            // while the reward type is drawn independently of it.
            int tier = SelectRandomRewardTier(VipTemplate);

            var model = new PeopleModel
            {
                id = id,
                isVIP = true,
                reward = SelectRandomReward(VipTemplate),
                rewardVIPMoneyMultiplier = CalculateRandomVIPMoneyMultiplierReward(VipTemplate, tier)
            };
            // Cash shown on the person is the multiplier times current production per second, e.g.
            // 90 × 50 per second = 4500.
            model.accumulatedCash =  model.rewardVIPMoneyMultiplier * MarketSystem.GetModel().TotalProductionPerSecond;
            var view = CreatePersonView();
            var personController = new PeopleVIPController(MarketSystem, model, view, _peopleSystem, this);
            personController.Initialize();
            // Only person creation restarts the spawn timer; CreateCar does not touch it.
            ElapsedTimeSinceLastSpawn = 0;
            NextSpawnDelay = CalculateRandomSpawnDelay(VipTemplate, tier);
            Debug.Log("#VIP# Creating VIP person " + id);
            // Throws if a person with this id is already registered.
            _persons.Add(id, personController);

	        if (model.reward == PeopleModel.RewardType.Gems)
	        {
		        // The server reply may arrive after this method returns, so the callback changes
		        // the same model object the controller already holds.
		        AskServerToCalculateGemsRewardAmount(gemsAmount=>
		        {
			        // If the reward was already switched to MoneyFromMissingGems before the reply,
			        // the server amount is dropped; a reply of 0 or less, which includes a failed
			        // call, switches the reward to money.
			        bool serverTookTooMuchTime = model.reward == PeopleModel.RewardType.MoneyFromMissingGems;
			        bool gotAnAmountFromServer = gemsAmount > 0;
			        if (serverTookTooMuchTime)
			        {
				        Debug.LogError("#VIP# Server took too much time to calculate gems and money has been used instead. Ignoring gems from server.");
				        model.rewardVIPGems = 0;
			        }
			        else if(gotAnAmountFromServer)
			        {
				        model.rewardVIPGems = gemsAmount;
			        }
			        else
			        {
				        model.reward = PeopleModel.RewardType.MoneyFromMissingGems;
				        model.rewardVIPGems = 0;
			        }
		        });
	        }
            NewestVIPClientId = id;
            return personController;
        }

        public void ForceParkVIPCars()
        {
            foreach (var car in _cars.Values)
            {
                car.ForcePark();
            }
        }

        /// <summary>
        /// Unlike CreatePerson, this neither resets the spawn timer nor draws a new delay; a
        /// repeated id makes Add throw.
        /// </summary>
        public CarVIPController CreateCar(int id)
        {
            var model = new CarModel(id) 
            { 
                isVIP = true
            };
            var view = CreateCarView();
            var carController = CarFactory.Create(model, view);
            
            Debug.Log("#VIP# Creating VIP car " + id);
            _cars.Add(model.id, carController);
            NewestVIPCarId = id;
            return carController;
        }

        public PeopleVIPController FindPerson(int id)
        {
            // Logs and returns null for unknown ids, so callers must check the result.
            var found = _persons.TryGetValue(id, out var person);
            if (!found)
            {
                Debug.Log("#VIP# Unable to find VIP person with id " + id);
            }
            return person;
        }

        public CarVIPController FindCar(int id)
        {
            var found = _cars.TryGetValue(id,out var car);
            if (!found)
            {
                Debug.Log("#VIP# Unable to find VIP car with id " + id);
            }
            return car;
        }

        public void RemovePerson(int id)
        {
            var controller = FindPerson(id);
            // Removal needs both a controller and a view, because the view's GameObject is handed
            // back to the gameplay pool.
            if (controller != null && controller.view != null)
            {
                Debug.Log("Removing VIP person " + id);
                _persons.Remove(id);
                _gameplayPool.unloadObject(controller.view.gameObject);
            }
        }

        public void RemoveCar(int id)
        {
            var controller = FindCar(id);
            if (controller != null)
            {
                // Passengers are removed first by id; ids not registered as VIP people only
                // produce a log line in FindPerson.
                if (controller.Model != null && controller.Model.peopleInside != null)
                {
                    foreach (PeopleController person in controller.Model.peopleInside)
                    {
                        RemovePerson(person.GetId());
                    }
                }
                Debug.Log("Removing VIP car " + id);
                _cars.Remove(id);
            }
        }
        #endregion

        #region Queries
        public bool IsVIPPerson(int id)
        {
            return _persons.ContainsKey(id);
        }

        public bool IsVIPCar(int id)
        {
            return _cars.ContainsKey(id);
        }

        #endregion

        #region Actions
        public void ExitMarket(int id)
        {
            FindPerson(id).GoToExit();
        }

        public void LeaveParking(int carId)
        {
            var carController = FindCar(carId);
            // The null-conditional skips ids that are not registered.
            carController?.ExitParking();
        }

        public double CalculateMoneyReward(float multiplier)
        {
            // Current production per second times the multiplier, e.g. 50 per second × 90 = 4500.
            return MarketSystem.GetModel().TotalProductionPerSecond * multiplier;
        }

        public void ClaimCarReward(int carId)
        {
	        var carController = FindCar(carId);
	        // The asserts return whether they passed and && short-circuits, so the model is
	        // checked only when the car exists and the loop runs only when both exist.
	        if (Assert.IsNotEqual(carController, null,
		            "No VIP car found when claiming the VIP car rewards.", EErrorMode.ASSERTION)
	            && Assert.IsNotEqual(carController.Model, null,
		            "No VIP car model found when claiming the VIP car rewards.", EErrorMode.ASSERTION))
	        {
		        foreach (var person in carController.Model.peopleInside)
		        {
			        // The as cast yields null for passengers that are not PeopleVIPController,
			        // which the assert in ClaimClientReward rejects.
			        ClaimClientReward(person as PeopleVIPController);
		        }
		        // Passengers are cleared before the car is sent out of the parking.
		        carController.RemovePeopleInside();
		        carController.ExitParking();
	        }
        }

        public void ClaimClientReward(PeopleVIPController personController)
        {
	        if (Assert.IsNotEqual(personController, null,
		            "No VIP person found when claiming the VIP car rewards", EErrorMode.ASSERTION))
	        {
		        // Gems are paid only when the server supplied a positive amount; Money,
		        // MoneyFromMissingGems and a still-pending amount of 0 all fall back to money.
		        if (personController.GetModel().reward == PeopleModel.RewardType.Gems
		            && personController.GetModel().rewardVIPGems > 0)
		        {
			        ClaimGemsReward(personController);
		        }
		        else
		        {
			        ClaimMoneyReward(personController);
		        }
	        }
        }

        private void ClaimGemsReward(PeopleVIPController personController)
        {
	        // The amount comes from the model, filled in earlier by the CreatePerson callback;
	        // analytics and UI effects run only after this claim call succeeds.
	        var call = CallFactory.Create<CallVIPGemsClaim>();
	        call.Call(
		        a =>
		        {
			        var gemsAmount = personController.GetModel().rewardVIPGems;
			        SendGemsAddedAnalytic(gemsAmount);
			        
					UiSystem.Effects.ShowGemsExplosion();
	                UiSystem.Effects.AddGemsAnimated(gemsAmount, personController.view.VisualWorldPosition);
		        },
		        a =>
		        {
		        });
        }

        private void ClaimMoneyReward(PeopleVIPController personController)
        {
	        var model = personController.GetModel();
	        if (Assert.IsNotEqual(model, null,
		            "No VIP person found when claiming the VIP car money rewards", EErrorMode.ASSERTION)
	            && Assert.IsNotEqual(UiSystem, null,
		            "No UiSystem found when claiming the VIP car money rewards", EErrorMode.ASSERTION)
	            && Assert.IsNotEqual(UiSystem.Effects, null,
		            "No Effects found when claiming the VIP car money rewards", EErrorMode.ASSERTION))
	        {
		        // Cash is recomputed from production at claim time rather than taken from the
		        // accumulatedCash set at creation.
		        var totalCash = CalculateMoneyReward(model.rewardVIPMoneyMultiplier);
		        UiSystem.Effects.ShowMoneyExplosion();
		        var personView = personController.view;
		        // Without a view the money animation starts from the world origin.
		        Vector3 visualWorldPosition = Vector3.zero;
		        if (personView != null)
		        {
			        visualWorldPosition = personView.VisualWorldPosition;
		        }

		        UiSystem.Effects.AddMoneyAnimated((double)totalCash, visualWorldPosition);
	        }
        }

        #endregion

        #region Helper Methods

        private static PeopleModel.RewardType SelectRandomReward(MoneyVanStaticModel vipTemplate)
        {
	        float probability = vipTemplate.cashProbability;
	        // Draws an integer from 0 to 99: a cashProbability of 30 gives cash on 30 of the 100 values.
	        var rand = Random.Range(0, 100);
            if(rand < probability)
            {
	            return PeopleModel.RewardType.Money;
            }
            return PeopleModel.RewardType.Gems;
        }
        
        private void AskServerToCalculateGemsRewardAmount(Action<int> onCalculated)
        {
	        // Success passes prizeGems and failure passes 0, which the CreatePerson callback
	        // treats as no gems.
	        var call = CallFactory.Create<CallCalculateVIPGems>();
	        call.Call(
		        onOk:
		        a =>
		        {
			        onCalculated(call.prizeGems);
		        },
		        onFail:
		        a =>
		        {
			        onCalculated(0);
		        }
	        );
        }
        
        private static int SelectRandomRewardTier(MoneyVanStaticModel vipTemplate)
        {
            // An integer 0..99 converted to float. Example: probabilities 50, 30, 20 and a draw of
            // 65 give cumulative sums 50 (no) then 80 (yes), so tier 1; if the weights sum below
            // 100 and the draw passes them, the last tier is returned.
            float rand = Random.Range(0, 100);
            float cumulative = 0f;
            for (int i = 0; i < vipTemplate.probabilities.Length; i++)
            {
                cumulative += vipTemplate.probabilities[i];
                if (rand < cumulative)
                {
                    return i;
                }
            }
            return vipTemplate.probabilities.Length - 1;
        }

        private float CalculateRandomVIPMoneyMultiplierReward(MoneyVanStaticModel vipTemplate, int tier)
        {
	        // minAmount and maxAmount are indexed by tier, so they need at least as many entries
	        // as probabilities; the draw is scaled by the premium research VIP multiplier, e.g. 80
	        // × 1.5 = 120.
	        var min = vipTemplate.minAmount[tier];
            var max = vipTemplate.maxAmount[tier];
            return Random.Range(min, max) * _premiumResearchRuntimeModel.rewardVipMultiplier;
        }

        private static float CalculateRandomSpawnDelay(MoneyVanStaticModel vipTemplate, int tier)
        {
            // Same per-tier indexing as the money range, so each tier has its own wait range
            // before the next VIP.
            var min = vipTemplate.minSpawnDelay[tier];
            var max = vipTemplate.maxSpawnDelay[tier];
            return Random.Range(min, max);
        }

        private PeopleVIPView CreatePersonView()
        {
            // Views come from the gameplay pool by key; RemovePerson gives person views back to
            // it.
            return _gameplayPool.Provide<PeopleVIPView>("PeopleVIPView");
        }

        private CarVIPView CreateCarView()
        {
            return _gameplayPool.Provide<CarVIPView>("CarVIPView");
        }

        private void SendGemsAddedAnalytic(int gemsAmount)
        {
	        // Records the gems as a resource source tagged VIDEO and VIP_CAR.
	        var gemsEvent = new ResourceEvent(
		        eType: ResourceEvent.EType.Source,
		        itemType: "VIDEO",
		        itemId: "VIP_CAR",
		        resourceAmount: gemsAmount,
		        resourceType:"gems"
		        );
	        _analytics.SendEvent(gemsEvent);
        }
        #endregion
    }
}
