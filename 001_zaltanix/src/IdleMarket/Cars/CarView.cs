using System;
using UnityEngine;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Parking;
using Zenject;

namespace Zaltanix.IdleMarket.Cars
{
    /// <summary>
    /// The car's object in the scene. It chooses where the car goes when it enters the parking (a
    /// free surface slot, else the underground, else the queue, else it drives by) and tells its
    /// controller when it has parked in, parked out and when it was clicked. The driving itself is
    /// its CarMovementView.
    /// </summary>
    public class CarView : MonoBehaviour, IDisposable
    {
        [SerializeField] protected CarMovementView _movementView = default;

        [Inject] protected MarketSystem _marketSystem;

        public Action<CarView> OnClicked;
        public Action OnParkInSlotFinished;
        public Action OnParkOutOfSlotFinised;

        public CarModel Model { get; private set; }

        public int Id => Model.id;

        public GameObject VisualObject => _movementView.gameObject;

        public bool IsCarParked => _movementView.IsParked;

        /// <summary>
        /// True once the car has driven out of the parking after leaving it.
        /// </summary>
        public bool hasArrivedToZone { get; private set; }

        private bool _driveByFinished;

        protected ParkingController ParkingController => _marketSystem.parkingController;

        public void Initialize(CarModel model)
        {
            Model = model;
            hasArrivedToZone = false;
            _driveByFinished = false;
            _movementView.Initialize(this, model);
            _movementView.OnClicked = () => OnClicked?.Invoke(this);
        }

        public void SpawnCar()
        {
            gameObject.SetActive(true);
            hasArrivedToZone = false;
            _driveByFinished = false;
        }

        /// <summary>
        /// False when the car finds no room, neither a slot nor a queue place, and drives by.
        /// A car already waiting in the queue stays there while no slot is free.
        /// </summary>
        public virtual bool EnterParking()
        {
            bool fromQueue = _movementView.IsWaitingToEnterParking;
            int queueIndex = Model.QueueSlotIndex;

            if (ParkingController.HasSurfaceParkingSlot)
            {
                ParkingSlot slot = ParkingController.GetRandomAvailableParkingSlot();
                if (slot != null)
                {
                    Model.parkingSlotIndex = slot.GlobalIndex;
                    if (fromQueue)
                        _movementView.GoToParkingSlotFromQueue(slot, queueIndex, ParkInFinished);
                    else
                        _movementView.GoToParkingSlot(slot, ParkInFinished);
                    return true;
                }
            }

            if (ParkingController.HasAvailableUndergroundParkingSlot)
            {
                int undergroundIndex = ParkingController.GetRandomAvailableUndergroundParkingSlot();
                Model.parkingSlotIndex = CarModel.PARKING_SLOT_UNDERGROUND;
                Model.undergroundParkingSlotIndex = undergroundIndex;
                ParkingController.OnCarStartsGoingToUndergroundSlot(undergroundIndex);
                if (fromQueue)
                    _movementView.GoToUndergroundParkingFromQueue(queueIndex, ParkInFinished);
                else
                    _movementView.GoToUndergroundParking(ParkInFinished);
                return true;
            }

            if (fromQueue)
            {
                return true;
            }

            if (ParkingController.HasAvailableQueueSlot)
            {
                _movementView.GoToParkingQueueSlot(ParkingController.GetAvailableQueueSlotIndex());
                return true;
            }

            Model.parkingSlotIndex = CarModel.NO_PARKING_SLOT_INDEX;
            _movementView.DriveBy(() => _driveByFinished = true);
            return false;
        }

        /// <summary>
        /// Puts the car parked at once: in its slot, underground, or in a free slot chosen now.
        /// </summary>
        public virtual void ForcePark()
        {
            if (Model.IsParkingSlotUnderground)
            {
                ParkingController.OnCarStartsGoingToUndergroundSlot(Model.undergroundParkingSlotIndex);
                _movementView.ParkUndergroundInstantly();
                return;
            }

            ParkingSlot slot = Model.HasParkingSlot ? ParkingController.GetSlot(Model.parkingSlotIndex) : ParkingController.GetRandomAvailableParkingSlot();
            if (slot != null)
            {
                Model.parkingSlotIndex = slot.GlobalIndex;
                _movementView.PlaceParkedInSlot(slot);
                ParkingController.OnCarParkInSurfaceSlotFinished(Model);
            }
        }

        public virtual void ExitParking()
        {
            if (Model.IsParkingSlotUnderground)
                _movementView.LeaveParkingFromUndergroundParking(LeftParking);
            else
                _movementView.LeaveParking(LeftParking);
        }

        /// <summary>
        /// Parked, or done driving by when no room was found.
        /// </summary>
        public virtual bool IsParkingFinished()
        {
            return _movementView.IsParked || _driveByFinished;
        }

        public void RandomizeVisuals()
        {
            _movementView.RandomizeVisuals();
        }

        public void SetVisuals(CarMovementView.VisualSetup visualSetup)
        {
            _movementView.SetVisuals(visualSetup);
        }

        public virtual void Dispose()
        {
            _movementView.Dispose();
            OnClicked = null;
            OnParkInSlotFinished = null;
            OnParkOutOfSlotFinised = null;
        }

        protected void ParkInFinished()
        {
            OnParkInSlotFinished?.Invoke();
        }

        protected void LeftParking()
        {
            OnParkOutOfSlotFinised?.Invoke();
            hasArrivedToZone = true;
        }
    }
}
