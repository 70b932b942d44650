/*
 * Spawns cars over time for one parking area and builds the world-space waypoint arrays that cars
 * and pedestrians follow between the spawn point, the queue, surface slots, the underground lane,
 * the market and the despawn point. Every query and path reads the ParkingView reached by casting
 * the base class's _view, so Init must run first: it stores the model, initialises the view, picks
 * a random first spawn delay and subscribes to the server's per-second event. Tick adds up elapsed
 * time against _timeToProduce and asks MarketSystem for a car with one or two people, while the
 * per-second event keeps sending queued cars into the parking. Reserving, using and freeing
 * surface and underground slots is passed on to the view from the car-lifecycle callbacks.
 */
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.GameRules;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.Messaging;
using zaltanix.coreserver.controllers;
using System.Collections.Generic;
using Zaltanix.IdleMarket.PremiumResearch;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Parking
{
	public class ParkingController : GeneratorControllerBase
	{
		[Inject]
		MarketSystem _marketSystem;

		[Inject]
		IMessageBus _messageBus;

		[Inject]
		PremiumResearchRuntimeModel _researchModel;

		bool _isSubscribedToEvents;

		/// <summary>
		/// Typed access to the base _view; the cast assumes the view given to this controller is a
		/// ParkingView.
		/// </summary>
		[SerializeField]
		ParkingView _parkingView { get { return (ParkingView)_view; } }

		/// <summary>
		/// The first EntryPath transform is where cars enter, and the last ExitPath transform is
		/// where they leave.
		/// </summary>
		public Vector3 ParkingEntryInitialPoint { get { return _parkingView.EntryPath[0].position; } }
		public Vector3 ParkingExitFinalPoint { get { return _parkingView.ExitPath[_parkingView.ExitPath.Length - 1].position; } }
		public string IconName { get { return "icon_parking"; } }

		public Vector3 VipParkingPoint { get { return _parkingView.VipParkingPoint.position; } }
		public Vector3 VipClientPoint { get { return _parkingView.VipClientPoint.position; } }

		public Vector3 CarSpawnPoint { get { return _parkingView.CarSpawnPoint.position; } }
		public Vector3 CarDespawnPoint { get { return _parkingView.CarDespawnPoint.position; } }

		//Surface.

		public int SurfaceAvailableSlotsCount { get { return _parkingView.AvailableSurfaceSlotsCount; } }
		public int SurfaceTotalSlotsCount { get { return _parkingView.TotalSurfaceSlotsCount; } }

		//Underground.

		public int UndergroundAvailableSlotsCount { get { return _parkingView.UndergroundAvailableSlots; } }
		public int UndergroundTotalSlotsCount { get { return _parkingView.TotalUndergroundSlotsCount; } }

		public int AvailableSlotsCount { get { return _parkingView.AvailableSlotsCount; } }
		public int TotalSlotsCount { get { return _parkingView.TotalSlotsCount; } }
		public bool HasAvailableSlot { get { return AvailableSlotsCount > 0; } }

		public bool HasSurfaceParkingSlot { get { return SurfaceAvailableSlotsCount > 0; } }
		public bool HasAvailableUndergroundParkingSlot { get { return UndergroundAvailableSlotsCount > 0; } }

		public Vector3 UndergroundAccessPoint { get { return _parkingView.UndergroundAccessPoint; } }

		public ParkingUsageDisplayer UsageDisplayer { get { return _parkingView.UsageDisplayer; } }

		/// <summary>
		/// Fraction of slots occupied: with 3 free of 12, 3 * (1/12) = 0.25, so the result is 0.75.
		/// With zero total slots the float division gives infinity and the result is not a finite
		/// number.
		/// </summary>
		public float OccupancyRate
		{
			get
			{
				var occupancyRate = _parkingView.AvailableSlotsCount * (1.0f / _parkingView.TotalSlotsCount);
				return 1.0f - occupancyRate;
			}
		}

		/// <summary>
		/// The queue has cars as soon as fewer queue slots are free than exist in total.
		/// </summary>
		public bool HasCarsInQueue { get { return _parkingView.AvailableQueueSlotsCount < _parkingView.QueueSlotsCount; } }
		/// <summary>
		/// The view returns -1 when no queue slot is free.
		/// </summary>
		public bool HasAvailableQueueSlot { get { return _parkingView.GetFirstAvailableQueueSlotIndex() > -1; } }



		/// <summary>
		/// Replaced by CreateNewParking in Init and again after each car is produced in Tick.
		/// </summary>
		double _timeToProduce = 100;

		public override void Init(GeneratorModel model)
		{
			_model = model;
			_parkingView.Init(model);
			CreateNewParking();

			SubscribeToEvents();
		}

		public void SubscribeToEvents()
		{
			// Removing the old handler first means repeated calls never register OnSecondElapsed
			// twice.
			if (_isSubscribedToEvents)
			{
				UnSubscribeToEvents();
			}

			_messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
			_isSubscribedToEvents = true;
		}

		public void UnSubscribeToEvents()
		{
			if (_isSubscribedToEvents)
			{
				_messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
				_isSubscribedToEvents = false;
			}
		}

		/// <summary>
		/// Resets the model's elapsed time and draws the first delay between 0 and one full
		/// interval. With an interval of 5, the first car arrives after 0 to 5, and later cars
		/// arrive after exactly 5.
		/// </summary>
		public void CreateNewParking()
		{
			_model._elapsedTime = 0;
			_timeToProduce = UnityEngine.Random.Range(0, (float)GetNextTimeToProduce());
		}

		internal Vector3[] CreatePathFromMarketToVIPCar()
		{
			return new Vector3[] { _marketSystem.GetExitTransform().position, VipClientPoint };
		}

		public ParkingSlot GetSlot(int globalIndex)
		{
			return _parkingView.GetSlot(globalIndex);
		}

		public ParkingLane GetRandomAvailableParkingLane()
		{
			return _parkingView.GetRandomAvailableLane();
		}

		public ParkingSlot GetRandomAvailableParkingSlot()
		{
			return _parkingView.GetRandomAvailableSlot();
		}

		public int GetRandomAvailableUndergroundParkingSlot()
		{
			return _parkingView.UndergroundLane.SelectAvailableSlotIndex();
		}

		/// <summary>
		/// Path from spawn through the shared entry path to the lane's in point and then the slot's
		/// in point. Returns null when the slot is null or has no parent lane.
		/// </summary>
		public Vector3[] CreatePathToEnterParkingSlot(ParkingSlot slot)
        {
			if (slot == null)
			{
				return null;
			}

			ParkingLane lane = FindParentParkingLane(slot);

			if (lane == null)
			{
				return null;
			}

            List<Vector3> path = new List<Vector3>();

			path.Add(_parkingView.CarSpawnPoint.position);
            foreach (var point in _parkingView.EntryPath) 
            {
				path.Add(point.position);
			}

			path.Add(lane.InPoint.position);
			path.Add(slot.InPoint.position);

			return path.ToArray();
		}

		/// <summary>
		/// Same route as CreatePathToEnterParkingSlot, but it starts at the given queue slot
		/// instead of the spawn point.
		/// </summary>
		public Vector3[] CreatePathToEnterParkingSlotFromQueue(ParkingSlot slot, int queueIndex)
		{
			if (slot == null)
			{
				return null;
			}

			ParkingLane lane = FindParentParkingLane(slot);

			if (lane == null)
			{
				return null;
			}

			List<Vector3> path = new List<Vector3>();

			ParkingQueueSlot queueSlot = _parkingView.GetQueueSlot(queueIndex);
			path.Add(queueSlot.Position);
			foreach (var point in _parkingView.EntryPath)
			{
				path.Add(point.position);
			}

			path.Add(lane.InPoint.position);
			path.Add(slot.InPoint.position);

			return path.ToArray();
		}

		/// <summary>
		/// Reverse route: from the slot's in point to the lane's out point, then along the exit
		/// path to despawn. Returns null under the same conditions as the entry paths.
		/// </summary>
		public Vector3[] CreatePathToExitParkingFromSlot(ParkingSlot slot)
        {
			if (slot == null)
			{
				return null;
			}

			ParkingLane lane = FindParentParkingLane(slot);

			if (lane == null)
			{
				return null;
			}

			List<Vector3> path = new List<Vector3>();

			path.Add(slot.InPoint.position);
			path.Add(lane.OutPoint.position);

            foreach (var point in _parkingView.ExitPath)
            {
				path.Add(point.position);
			}

			path.Add(_parkingView.CarDespawnPoint.position);

			return path.ToArray();
		}

		public Vector3[] CreatePathToVipParkingSlot()
        {
			List<Vector3> path = new List<Vector3>();

			path.Add(_parkingView.CarSpawnPoint.position);
			foreach (var point in _parkingView.EntryPath)
			{
				path.Add(point.position);
			}
			path.Add(VipParkingPoint);

			return path.ToArray();
		}

		public Vector3[] CreatePathToLeaveVipParkingSlot()
		{
			List<Vector3> path = new List<Vector3>();

			path.Add(VipParkingPoint);
			// A VIP car leaves through the in and out points of the last lane, so at least one
			// lane must exist.
			path.Add(_parkingView.Lanes[_parkingView.Lanes.Length - 1].InPoint.position);
			path.Add(_parkingView.Lanes[_parkingView.Lanes.Length - 1].OutPoint.position);
			foreach (var point in _parkingView.ExitPath)
			{
				path.Add(point.position);
			}
			path.Add(_parkingView.CarDespawnPoint.position);

			return path.ToArray();
		}

		public Vector3[] CreatePathToDriveBy()
		{
			List<Vector3> path = new List<Vector3>();

			// Both ends are shifted 2.5 units along world +Z, so passing cars use a line parallel
			// to the spawn–despawn line.
			path.Add(CarSpawnPoint + Vector3.forward * 2.5f);
			path.Add(CarDespawnPoint + Vector3.forward * 2.5f);

			return path.ToArray();
		}

		public Vector3[] CreatePathToMoveInQueue(int currentQueueIndex, int nextQueueIndex)
        {
			List<Vector3> path = new List<Vector3>();

			ParkingQueueSlot currentSlot = _parkingView.GetQueueSlot(currentQueueIndex);
			ParkingQueueSlot nextSlot = _parkingView.GetQueueSlot(nextQueueIndex);

			path.Add(currentSlot.Position);
			path.Add(nextSlot.Position);

			return path.ToArray();
		}

		public ParkingLane FindParentParkingLane(ParkingSlot slot)
		{
			return _parkingView.FindParentLane(slot);
		}

		public override void Tick(float deltaTime)
		{
			// While car spawning is disabled, elapsed time is not advanced, so the countdown
			// pauses instead of piling up.
			if (!_marketSystem.IsCarSpawnEnabled)
			{
				return;
			}

			_model._elapsedTime += deltaTime;
			if (_model._elapsedTime > _timeToProduce)
			{
				int numberPeople = 1;
				
				// A research probability of 0.3 gives two people in about 30% of cars; because the
				// test is <=, a probability of 1 always gives two.
				if (UnityEngine.Random.Range(0f, 1f) <= _researchModel.probailityTwoPeopleInside)
				{
					numberPeople = 2;
				}
				
				_marketSystem.CreateNormalCarWithPeople(numberPeople);

				// Subtracting instead of zeroing keeps the overshoot: with an interval of 5 and
				// elapsed 5.3, the next wait starts at 0.3. At most one car is produced per Tick.
				_model._elapsedTime -= _timeToProduce;	//avoid lost of time
				_timeToProduce = GetNextTimeToProduce();
			}
		}

		/// <summary>
		/// Asks every queued car whose phase is WaitingOnParkingQueue to enter the parking; empty
		/// slots and cars in any other phase are skipped.
		/// </summary>
		public void TryAdvanceQueue()
        {
			for (int i = 0; i < _parkingView.QueueSlotsCount; i++)
			{
				ParkingQueueSlot slot = _parkingView.GetQueueSlot(i);
				if (slot == null || !slot.IsUsed || slot.Car.TravelPhase != CarMovementView.Phase.WaitingOnParkingQueue)
				{
					continue;
				}

				slot.Car.Owner.EnterParking();
			}
		}

		/// <summary>
		/// Succeeds only when a parking slot is free and the car in queue slot 0 is waiting; the
		/// rest of the queue is then prompted through TryAdvanceQueue.
		/// </summary>
		public bool TryFirstInQueueEnterParking()
		{
			if (!HasAvailableSlot)
			{
				return false;
			}

			ParkingQueueSlot firstSlot = _parkingView.GetQueueSlot(0);
			if (firstSlot == null || !firstSlot.IsUsed || firstSlot.Car.TravelPhase != CarMovementView.Phase.WaitingOnParkingQueue)
            {
				return false;
            }

			firstSlot.Car.Owner.EnterParking();
			TryAdvanceQueue();
			return true;
		}

		void OnSecondElapsed(IMessageBusEvent eventData)
		{
			TryAdvanceQueue();
		}

		/// <summary>
		/// Interval is 60 divided by current production, so production 12 gives 5. With production
		/// 0 the double division gives infinity, and Tick never produces a car.
		/// </summary>
		double GetNextTimeToProduce() => 60f / _model.GetCurrentProduction();

		public Vector3[] CreatePathFromSlotToMarket(int slotGlobalIndex)
		{
			ParkingSlot slot = GetSlot(slotGlobalIndex);
			return CreatePathFromSlotToMarket(slot);
		}

		Vector3[] CreatePathFromSlotToMarket(ParkingSlot slot)
		{
			return _parkingView.CreatePathFromSlotToMarket(slot);
		}

		/// <summary>
		/// A pedestrian leaving a slot starts at the first point of that slot's path to the market.
		/// </summary>
		public Vector3 GetSlotStartManPosition(int slotNumber)
		{
			ParkingSlot slot = GetSlot(slotNumber);
			Vector3[] slotPaths = CreatePathFromSlotToMarket(slot);
			return slotPaths[0];
		}

		public Vector3[] CreatePathFromMarketToSlot(int slotGlobalIndex)
		{
			ParkingSlot slot = GetSlot(slotGlobalIndex);
			return CreatePathFromMarketToSlot(slot);
		}

		Vector3[] CreatePathFromMarketToSlot(ParkingSlot slot)
		{
			return _parkingView.CreatePathFromMarketToSlot(slot);
		}

		/// <summary>
		/// Picks one of the view's on-foot exit routes at random and turns its transforms into
		/// positions.
		/// </summary>
		public Vector3[] CreatePathFromMarketToOutOfMap()
		{
			Transform[] path = _parkingView.SelectRandomOnFootExitPath();
			List<Vector3> positions = new List<Vector3>();
            foreach (Transform p in path)
            {
				positions.Add(p.position);
            }

			return positions.ToArray();
		}

		/// <summary>
		/// A bus enters in a straight line from the car spawn point to BusPoint, and
		/// CreatePathForBusExit goes from BusPoint to despawn.
		/// </summary>
		public Vector3[] CreatePathForBusEntry()
		{
			List<Vector3> path = new List<Vector3>();

			path.Add(_parkingView.CarSpawnPoint.position);
			path.Add(_parkingView.BusPoint.position);

			return path.ToArray();
		}

		public Vector3[] CreatePathForBusExit()
		{
			List<Vector3> path = new List<Vector3>();

			path.Add(_parkingView.BusPoint.position);
			path.Add(_parkingView.CarDespawnPoint.position);

			return path.ToArray();
		}

		public Vector3[] CreatePathFromBusToMarket()
		{
			List<Vector3> path = new List<Vector3>();

			Transform[] selectedPath = _parkingView.SelectRandomOnFootEntryPath();
			foreach (Transform point in selectedPath)
			{
				path.Add(point.position);
			}

			return path.ToArray();
		}

		/// <summary>
		/// The visual level of the parking equals the model's total employees.
		/// </summary>
		public int GetParkingVisualLevel()
		{
			return _model.TotalEmployees;
		}

		public double GetProduction()
		{
			return _model.GetCurrentProduction();
		}

		public double GetCostNextEmployee()
		{
			return _model.GetCostNextEmployee();
		}

		/// <summary>
		/// Resets the base controller state first and then the view.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			_view.Reset();
		}

		//slots.

		bool ReserveSurfaceSlot(ParkingSlot slot)
        {
			return _parkingView.ReserveSlot(slot);
        }

		bool UseSurfaceSlot(ParkingSlot slot)
		{
			return _parkingView.UseSlot(slot);
		}

		bool FreeSurfaceSlot(ParkingSlot slot)
		{
			return _parkingView.FreeSlot(slot);
		}

		/// <summary>
		/// Surface slot lifecycle: reserve when a car starts driving to it, use when it finishes
		/// parking, free when it starts leaving. Reserving is skipped if the slot is already
		/// reserved.
		/// </summary>
		public void OnCarStarstGoingToSurfaceSlot(CarModel car)
        {
			if (!car.UsedSlot.IsReserved)
            {
				ReserveSurfaceSlot(car.UsedSlot);
            }
		}

		public void OnCarParkInSurfaceSlotFinished(CarModel car)
		{
			UseSurfaceSlot(car.UsedSlot);
		}

		public void OnCarStartsParkingOutOfSurfaceSlot(CarModel car)
		{
			FreeSurfaceSlot(car.UsedSlot);
		}

		//underground.

		bool ReserveUndergroundSlot(int slotIndex)
		{
			return _parkingView.ReserveUndergroundSlot(slotIndex);
		}

		bool UseUndergroundSlot(int slotIndex)
		{
			return _parkingView.UseUndergroundSlot(slotIndex);
		}

		bool FreeUndergroundSlot(int slotIndex)
		{
			return _parkingView.FreeUndergroundSlot(slotIndex);
		}

		/// <summary>
		/// Underground slots follow the same reserve, use and free sequence, keyed by slot index
		/// instead of a ParkingSlot.
		/// </summary>
		public void OnCarStartsGoingToUndergroundSlot(int slotIndex)
		{
			ReserveUndergroundSlot(slotIndex);
		}

		public void OnCarEntersUndergroundParking(int slotIndex)
		{
			UseUndergroundSlot(slotIndex);
		}

		public void OnCarLeavesUndergroundParking(int slotIndex)
		{
			FreeUndergroundSlot(slotIndex);
		}

		/// <summary>
		/// Leaves along the underground lane's exit path, then the surface exit path, and ends at
		/// despawn.
		/// </summary>
		public Vector3[] CreatePathToExitUndergroundParking()
		{
			List<Vector3> path = new List<Vector3>();

			foreach (var underPoint in _parkingView.UndergroundLane.ExitPath)
			{
				path.Add(underPoint.position);
			}

			foreach (var surfacePoint in _parkingView.ExitPath)
			{
				path.Add(surfacePoint.position);
			}

			path.Add(_parkingView.CarDespawnPoint.position);

			return path.ToArray();
		}

		/// <summary>
		/// Walkway in stored order leads from the underground to the market, and
		/// CreatePathToMoveFromMarketToUndergroundParking walks it in reverse. Walkway[0] is
		/// therefore where GetUndergroundStartManPosition places the pedestrian.
		/// </summary>
		public Vector3[] CreatePathToMoveFromUndergroundToMarket()
		{
			List<Vector3> walkwayPath = new List<Vector3>();
			for (int i = 0; i < _parkingView.UndergroundLane.Walkway.Length; i++)
			{
				walkwayPath.Add(_parkingView.UndergroundLane.Walkway[i].position);
			}
			return walkwayPath.ToArray();
		}

		public Vector3 GetUndergroundStartManPosition()
		{
			return _parkingView.UndergroundLane.Walkway[0].position;
		}

		public Vector3[] CreatePathToMoveFromMarketToUndergroundParking()
		{
			List<Vector3> reversedWalkwayPath = new List<Vector3>();
			for (int i = _parkingView.UndergroundLane.Walkway.Length - 1; i >= 0; i--)
			{
				reversedWalkwayPath.Add(_parkingView.UndergroundLane.Walkway[i].position);
			}
			return reversedWalkwayPath.ToArray();
		}

		/// <summary>
		/// Spawn point, then the surface entry path, then the underground lane's entry path. The
		/// queue variant below starts at the queue slot instead.
		/// </summary>
		public Vector3[] CreatePathToEnterUndergroundParking()
		{
			List<Vector3> path = new List<Vector3>();

			path.Add(_parkingView.CarSpawnPoint.position);
			foreach (var surfacePoint in _parkingView.EntryPath)
			{
				path.Add(surfacePoint.position);
			}
			foreach (var underPoint in _parkingView.UndergroundLane.EntryPath)
			{
				path.Add(underPoint.position);
			}

			return path.ToArray();
		}

		public Vector3[] CreatePathToEnterUndergroundParkingFromQueue(int queueSlotIndex)
		{
			List<Vector3> path = new List<Vector3>();

			ParkingQueueSlot queueSlot = GetQueueSlot(queueSlotIndex);
			path.Add(queueSlot.Position);
			foreach (var surfacePoint in _parkingView.EntryPath)
			{
				path.Add(surfacePoint.position);
			}
			foreach (var underPoint in _parkingView.UndergroundLane.EntryPath)
			{
				path.Add(underPoint.position);
			}

			return path.ToArray();
		}

		// queue slots.

		public int GetAvailableQueueSlotIndex()
		{
			return _parkingView.GetFirstAvailableQueueSlotIndex();
		}

		/// <summary>
		/// Moves toward index 0 from the slot just ahead and returns the lowest index reachable
		/// through consecutive free slots. For a car at 3 with slots 2 and 1 free and 0 used, it
		/// returns 1; if slot 2 is used, the car stays at 3.
		/// </summary>
		public int GetNextAvailableQueueSlotIndex(int queueSlotIndex)
		{
			int newQueueSlot = queueSlotIndex;
			for (int i = queueSlotIndex - 1; i >= 0; i--)
			{
				if (!IsQueueSlotAvailable(i))
				{
					return newQueueSlot;
				}

				newQueueSlot = i;
			}

			return newQueueSlot;
		}

		public ParkingQueueSlot GetQueueSlot(int index)
		{
			return _parkingView.GetQueueSlot(index);
		}

		public bool UseQueueSlot(int index, CarMovementView car)
		{
			return _parkingView.UseQueueSlot(index, car);
		}

		public bool IsQueueSlotAvailable(int index)
        {
			return _parkingView.IsQueueSlotAvailable(index);
        }

		/// <summary>
		/// OnQueueSlotFreed runs only when the view reports the slot was actually freed.
		/// </summary>
		public bool FreeQueueSlot(int index)
		{
			bool freed = _parkingView.FreeQueueSlot(index);
			if (freed)
			{
				OnQueueSlotFreed(index);
			}

			return freed;
		}

		/// <summary>
		/// A car joining the queue drives straight from the spawn point to the queue slot.
		/// </summary>
		public Vector3[] CreatePathToQueueSlot(int index)
		{
			List<Vector3> path = new List<Vector3>
			{
				_parkingView.CarSpawnPoint.position,
			};

			ParkingQueueSlot slot = _parkingView.GetQueueSlot(index);
			path.Add(slot.Position);

			return path.ToArray();
		}

		void OnQueueSlotFreed(int queueIndex)
        {
		}
	}
}
