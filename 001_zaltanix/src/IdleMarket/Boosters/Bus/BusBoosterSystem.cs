/*
 * Schedules and runs the bus booster. It counts time since the last bus and keeps the offer open
 * for show_time seconds once shown. When a bus is requested, it builds a controller, model and
 * pooled view, registers them under a generated id and starts the visit. Start, dismissal and
 * finish are announced on the message bus; showing, starting and dismissal also go to analytics.
 * Init must run before Tick or any booster call, since it loads the BUS settings these read. While
 * a bus is active the timers stop, and OnBusLeavesMap restarts them.
 */
using zaltanix.corebase;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using Zaltanix.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Boosters.Bus
{
	public class BusBoosterSystem : IDisposable
	{
		protected readonly MarketGameStaticModel StaticModel;
		protected readonly MarketSystem MarketSystem;
		protected readonly IMessageBus MessageBus;
		/// <summary>
		/// Live buses keyed by model id; Create adds entries and Destroy removes them.
		/// </summary>
		protected readonly Dictionary<string, Bus> Buses;
		protected readonly Pool.GameObjectPool Pool;
		protected readonly IAnalyticsProvider Analytics;

		private BoosterStaticModel BoosterStaticModel;
		private AudioSystem _audioSystem;

		/// <summary>
		/// Counter behind the generated ids, which run BUS_0, BUS_1 and so on after each Init.
		/// </summary>
		private int _busesCount;

		public float ElapsedTimeSinceLastSpawn { get; private set; }
		public float BoosterAvailableRemainingTime { get; private set; }
		/// <summary>
		/// Seconds left until the delay is met; this goes negative once the delay has passed
		/// without a bus spawning.
		/// </summary>
		public float TimeForNextBus { get => DelayBetweenBuses - ElapsedTimeSinceLastSpawn; }
		/// <summary>
		/// A bus is allowed only if some built checkout has fewer than four people queued and the
		/// current delay has passed.
		/// </summary>
		public bool CanSpawnBus 
        {
            get
            {
				bool hasCheckoutsUsed = false;
                foreach (var item in this.MarketSystem.GetModel().zones.Values)
                    if (item.isCheckout && item.IsBuilt && item.queueCheckout.Count < 4)
                        hasCheckoutsUsed = true;

                if (!hasCheckoutsUsed)
                    return false;

                if (this.ElapsedTimeSinceLastSpawn < this.DelayBetweenBuses)
					return false;

				return true;
			}
		}
		public float DelayBetweenBuses { get; private set; }
		public bool IsBoosterAvailable { get; private set; }
		/// <summary>
		/// True when a bus could spawn and the booster is not already on offer; only MakeAvailable
		/// sets IsBoosterAvailable.
		/// </summary>
		public bool CanBecomeAvailable 
		{ 
			get
			{
				if (CanSpawnBus == false)
					return false;
				
				return !IsBoosterAvailable;
			}
		}
		public bool IsBoosterActive { get; private set; }

		public BusBoosterSystem
		(
			IGameStaticModel staticModel, 
			MarketSystem marketSystem,
			[Inject(Id = "gameplay")] Pool.GameObjectPool pool,
			IMessageBus messageBus,
			IAnalyticsProvider analytics,
			AudioSystem audioSystem
		)
		{
			// The `as` cast yields null unless the static model is a MarketGameStaticModel, and
			// Init reads the booster settings from it.
			this.StaticModel = staticModel as MarketGameStaticModel;
			this.MarketSystem = marketSystem;
			this.Analytics = analytics;
			this.Pool = pool;
			this.MessageBus = messageBus;
			this._audioSystem = audioSystem;
            this.Buses = new Dictionary<string, Bus>();
		}

		public void Init()
        {
			this.BoosterStaticModel = this.StaticModel.GetBooster("BUS");
			this._busesCount = 0;
			this.ElapsedTimeSinceLastSpawn = 0f;
			// The first delay is the minimum; PrepareForNextBoost draws each later delay at
			// random.
			this.DelayBetweenBuses = this.BoosterStaticModel.min_delay;
		}

		public void Tick(float deltaTime)
		{
			// Both timers stand still while a bus is on the map, until OnBusLeavesMap clears the
			// flag.
			if (this.IsBoosterActive)
				return;

			this.ElapsedTimeSinceLastSpawn += deltaTime;
			if (this.IsBoosterAvailable)
			{
				// The offer counts down only while it is available. At zero it is dismissed, which
				// also restarts the spawn delay.
				this.BoosterAvailableRemainingTime -= deltaTime;
				if(this.BoosterAvailableRemainingTime <= 0)
                {
					Dismiss();
				}
			}
		}

		public int CalculateRandomRewardAmount()
        {
			// Returns a random reward from min_value to max_value, both included (the int Random.Range
			// excludes its max).
			return UnityEngine.Random.Range(BoosterStaticModel.min_value, BoosterStaticModel.max_value + 1);
		}

		public void MakeAvailable()
        {
			this.IsBoosterAvailable = true;
			this.BoosterAvailableRemainingTime = this.BoosterStaticModel.show_time;
			DesignEvent availaibleEvent = new DesignEvent
			(
				"Shown",
				null,
				new string[] 
                {
					"Boosters",
					"BUS"
				}
			);
			Analytics.SendEvent(availaibleEvent);
		}

		/// <summary>
		/// Marks the booster active first so Tick stops counting, then resets the offer and delay
		/// state; clientsCount becomes the number of passengers the bus releases.
		/// </summary>
		public void SpawnBus(int clientsCount)
        {
			IsBoosterActive = true;
			PrepareForNextBoost();

			BusBoosterController busController = Create(clientsCount);
			busController.OnLeavesMap = OnBusLeavesMap;
			busController.GoToMarket();

			MessageBus.Notify(new BoosterStartedEvent(BoosterType.Bus));
			
			DesignEvent videoWatchedEvent = new DesignEvent
			(
				"Video Watched",
				null,
				new string[] 
                {
					"Boosters",
					"BUS"
				}
			);
			Analytics.SendEvent(videoWatchedEvent);
		}

		public void Dismiss()
        {
			PrepareForNextBoost();

			MessageBus.Notify(new BoosterDismissedEvent(BoosterType.Bus));
			DesignEvent dismissedEvent = new DesignEvent
			(
				"Dismissed",
				null,
				new string[] 
                {
					"Boosters",
					"BUS"
				}
			);
			Analytics.SendEvent(dismissedEvent);
		}

		private void PrepareForNextBoost()
        {
			this.BoosterAvailableRemainingTime = this.BoosterStaticModel.show_time;
			IsBoosterAvailable = false;
			ElapsedTimeSinceLastSpawn = 0f;
			// The float Random.Range includes both ends, so the next delay can be anything from
			// min_delay to max_delay.
			DelayBetweenBuses = UnityEngine.Random.Range(BoosterStaticModel.min_delay, BoosterStaticModel.max_delay);
		}
		
		/// <summary>
		/// Bus is a struct, so the dictionary holds a copy of the three references; the controller
		/// is bound before the entry is stored and returned.
		/// </summary>
		private BusBoosterController Create(int clientsCount)
		{
            string id = GenerateUniqueId();
			Bus bus;
			bus.Controller = CreateController();
			bus.Model = CreateModel(id, clientsCount);
			bus.View = CreateView();
			
			bus.Controller.BindTo(bus.Model, bus.View);
			
			this.Buses.Add(bus.Model.Id, bus);
			return bus.Controller;
		}

		private string GenerateUniqueId()
        {
			string id = $"BUS_{this._busesCount}";
            this._busesCount++;
            return id;
        }

		private BusBoosterController CreateController()
        {
			return new BusBoosterController(this, _audioSystem);
		}

		private BusBoosterModel CreateModel(string id, int clientsCount)
        {
			return new BusBoosterModel(id, clientsCount);
		}

		private BusBoosterView CreateView()
        {
			// Views come from the gameplay pool and are placed at the parking car spawn point
			// before moving.
			var view = Pool.Provide<BusBoosterView>("BusBoosterView");
			view.transform.position = MarketSystem.parkingController.CarSpawnPoint;
			return view;
		}
		
		public BusBoosterController FindController(string id)
		{
			var bus = FindBus(id);
			return bus.Controller;
		}

		public BusBoosterModel FindModel(string id)
		{
			var bus = FindBus(id);
			return bus.Model;
		}

		public BusBoosterView FindView(string id)
		{
			var bus = FindBus(id);
			return bus.View;
		}

		/// <summary>
		/// A missing id is only logged, and the result is then a default Bus whose three references
		/// are null.
		/// </summary>
		private Bus FindBus(string id)
		{
			if (!this.Buses.TryGetValue(id, out Bus bus))
			{
				Debug.LogWarning($"No bus with id {id} was found.");
			}
			return bus;
		}

		public Vector3[] CreatePathForBusEntry()
		{
			return this.MarketSystem.parkingController.CreatePathForBusEntry();
		}

		public Vector3[] CreatePathForBusExit()
		{
			return this.MarketSystem.parkingController.CreatePathForBusExit();
		}

		public PeopleController CreateClient()
		{
			return this.MarketSystem.PeopleSystem.CreateNormalClient();
		}

		public void Destroy(string id)
		{
			Bus bus = FindBus(id);
			DestroyController(bus.Controller);
			DestroyModel(bus.Model);
			DestroyView(bus.View);
			
			this.Buses.Remove(id);
		}

		private void DestroyController(BusBoosterController controller)
        {

		}

		private void DestroyModel(BusBoosterModel model)
        {

		}

		private void DestroyView(BusBoosterView view)
        {
			this.Pool.unloadObject(view.gameObject);
		}

		public void Dispose()
		{
			// Keys are copied first because Destroy removes entries, and a Dictionary cannot be
			// changed while it is being enumerated.
			List<string> keys = new List<string>(this.Buses.Keys);
			foreach (string index in keys)
			{
				Destroy(index);
			}
		}

		/// <summary>
		/// Set as each controller's OnLeavesMap, so the bus leaving clears IsBoosterActive and lets
		/// Tick resume counting toward the next bus.
		/// </summary>
		private void OnBusLeavesMap()
		{
			this.IsBoosterActive = false;
			this.MessageBus.Notify(new BoosterFinishedEvent(BoosterType.Bus));
		}

		protected struct Bus
		{
			public BusBoosterController Controller;
			public BusBoosterView View;
			public BusBoosterModel Model;
		}
	}
	
}
