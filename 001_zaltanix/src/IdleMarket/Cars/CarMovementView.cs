/*
 * Moves one car through its parking life by changing the phase on the shared CarModel and driving
 * the car along paths that ParkingController builds. Each travel method sets a phase, builds a
 * path and stores one completion callback in _onCompletePathFunction before giving the path to the
 * UnitWalkController. When the walk ends, OnPathCompleted runs that callback once and clears it.
 * Surface and VIP parking add an animation step: ParkIn, ParkOut and their VIP versions register a
 * finish handler on the animator binder, and that handler sets the parked phase or starts the exit
 * path. Initialize must run first, because every other member reads _model.
 */
using Zaltanix.IdleMarket.Behaviours;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.UnitWalk;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Cars
{
    /// <summary>
    /// Responsible for the view logic of the car.
    /// </summary>
    public class CarMovementView : MonoBehaviour, IDisposable, IUnitWalkEvents
    {
        #region Public - Layout

        /// <summary>
        /// Travel phases stored in CarModel.TravelPhase; IsParked, IsWaitingToEnterParking and
        /// IsUnderGround are all derived from it.
        /// </summary>
        public enum Phase 
        {
            None, 
            TravelingToParking, ParkingIn, Parked, ParkingOut, 
            TravelingOutOfParking, DrivingBy, TravelingToParkingQueue, 
            WaitingOnParkingQueue, TravelingToUndergroundParking, ParkedUnderground,
            TravelingToVipSlot, ParkedInVipSlot
        }
        #endregion

        #region Serialized

        [Header("References")]
        [SerializeField] SplineMovable _movable = default;
        [SerializeField] CarAnimatorBinder _animatorBinder = default;
        [SerializeField] MeshFilter _bodyMeshFilter = default;
        [SerializeField] MeshFilter _wheelsMeshFilter = default;
        [SerializeField] UnitWalkController _unitWalkController = default;
        /// <summary>
        /// Only one pending arrival action exists at a time, so starting a new travel replaces the
        /// previous one before it can run.
        /// </summary>
        Action _onCompletePathFunction;

        [Header("Resources")]
        [SerializeField] VisualSetup[] _visuals = default;

        #endregion

        #region Public

        [Serializable] public struct VisualSetup
        {
            public Mesh Body;
            public Mesh Wheels;
        }

        /// <summary>
        /// An owner whose Id is 7 gives "Car_7".
        /// </summary>
        public string Id => "Car_" + _model.Owner.Id;

        /// <summary>
        /// ParkedInVipSlot does not count as parked here; only the surface and underground parked
        /// phases do.
        /// </summary>
        public bool IsParked => _model.TravelPhase == Phase.Parked || _model.TravelPhase == Phase.ParkedUnderground;
        public CarView Owner => _model.Owner;

        public Phase TravelPhase => _model.TravelPhase;

        public Vector3 VisualWorldPoint => _animatorBinder.Animator.transform.position;
        
        /// <summary>
        /// Both sentinels are -1, which matches the index &gt;= 0 check in TryAdvanceInQueue.
        /// </summary>
        public readonly int NO_PARKING_SLOT_INDEX = -1;
        public readonly int NO_QUEUE_SLOT_INDEX = -1;

        [Inject] protected MarketSystem _marketSystem;
        [Inject] protected UnitWalkSystem _unitWalkSystem;

        protected ParkingController ParkingController => _marketSystem.parkingController;
        #endregion

        #region Methods

        public Action OnClicked;
        /// <summary>
        /// These handlers are stored because they fire later from animator or path callbacks, not
        /// from the method that received them.
        /// </summary>
        Action OnGoToParkingFinished;
        Action OnDriveByFinished;
        Action OnLeaveParkingFinished;
        Action OnGoToUndergroundParkingFinished;

        CarModel _model;

        public bool IsWaitingToEnterParking => _model.TravelPhase == Phase.WaitingOnParkingQueue || _model.TravelPhase == Phase.TravelingToParkingQueue;
        public bool IsUnderGround => _model.TravelPhase == Phase.ParkedUnderground;
        /// <summary>
        /// Clears any slot and queue index left on the model and registers this object as the walk
        /// controller's event receiver, so OnSegmentCompleted and OnPathCompleted reach it.
        /// </summary>
        public void Initialize(CarView Owner, CarModel model)
        {
            _model = model;
            _model.Owner = Owner;
            _model.UsedSlot = null;
            _model.QueueSlotIndex = NO_QUEUE_SLOT_INDEX;
            _unitWalkController.Initialize(_unitWalkSystem, _movable.transform, this, true);
            _animatorBinder.OnClicked = OnClickedEvent;
            
        }

        /// <summary>
        /// The int overload of Random.Range excludes the upper bound, so with 3 setups the index is
        /// 0, 1 or 2. Body and wheels come from the same entry, so they always match.
        /// </summary>
        public void RandomizeVisuals()
        {
            var visuals = UnityEngine.Random.Range(0, _visuals.Length);
            _bodyMeshFilter.mesh = _visuals[visuals].Body;
            _wheelsMeshFilter.mesh = _visuals[visuals].Wheels;
        }
        public void SetVisuals(VisualSetup visualSetup)
        {
            _bodyMeshFilter.mesh = visualSetup.Body;
            _wheelsMeshFilter.mesh = visualSetup.Wheels;
        }

        /// <summary>
        /// Skips the drive and the animation. The car jumps to the last path node, plays the
        /// park-in state at its end and then goes through the normal park-in completion. That
        /// completion sets Parked and fires OnGoToParkingFinished, unless the car is already
        /// parked.
        /// </summary>
        public void ParkInstantly(ParkingSlot slot)
        {
            _model.UsedSlot = slot;
            _model.QueueSlotIndex = NO_QUEUE_SLOT_INDEX;
            ParkingController.OnCarStarstGoingToSurfaceSlot(_model);
            _movable.TeleportToLastPathNode();
            _unitWalkController.FinishInstantly(false);

            string parkAnimation = string.Empty;
            float parkDirection = 0;
            if (IsPointToRight(slot.ParkedPoint.position))
            {
                _model.IsParkedFacingLeft = false;
                _model.IsParkedFacingRight = true;
                parkAnimation = PARK_IN_RIGHT_ANIMATION_STATE;
                parkDirection = 1f;
            }
            else if (IsPointToLeft(slot.ParkedPoint.position))
            {
                _model.IsParkedFacingLeft = true;
                _model.IsParkedFacingRight = false;
                parkAnimation = PARK_IN_LEFT_ANIMATION_STATE;
                parkDirection = -1f;
            }

            // Layer 0 with normalized time 1 starts the clip at its final frame, so the car
            // appears already in its parked pose.
            _animatorBinder.Animator.Play(parkAnimation, 0, 1);
            _animatorBinder.Animator.SetFloat("ParkDirection", parkDirection);
            OnParkInFinished();
        }

        /// <summary>
        /// Stops any travel (phase None) before arriving. OnUndergroundSlotReached then fires
        /// whichever OnGoToUndergroundParkingFinished was stored earlier, not a new callback.
        /// </summary>
        public void ParkUndergroundInstantly()
        {
            _model.UsedSlot = null;
            _model.QueueSlotIndex = NO_QUEUE_SLOT_INDEX;
            FinishCurrentTravelInstantly();
            OnUndergroundSlotReached();
        }

        /// <summary>
        /// onFinished does not fire on arrival. Arrival runs ParkIn, and onFinished fires only when
        /// the park-in animation reports completion through OnParkInFinished.
        /// </summary>
        public void GoToParkingSlot(ParkingSlot slot, Action onFinished = null)
        {
            _model.TravelPhase = Phase.TravelingToParking;
            _model.UsedSlot = slot;
            _model.QueueSlotIndex = NO_QUEUE_SLOT_INDEX;
            OnGoToParkingFinished = onFinished;
            var _path = _marketSystem.parkingController.CreatePathToEnterParkingSlot(slot);
            ParkingController.OnCarStarstGoingToSurfaceSlot(_model);

            _onCompletePathFunction = ParkIn;
            // The path array is copied into a new list for the walker.
            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
        }

        /// <summary>
        /// The held queue slot must be freed before QueueSlotIndex is reset to -1, because that
        /// reset loses the index. The path is built from the queueIndex argument.
        /// </summary>
        public void GoToParkingSlotFromQueue(ParkingSlot slot, int queueIndex, Action onFinished = null)
        {
            ParkingController.FreeQueueSlot(_model.QueueSlotIndex);
            _model.TravelPhase = Phase.TravelingToParking;
            _model.UsedSlot = slot;
            _model.QueueSlotIndex = NO_QUEUE_SLOT_INDEX;
            OnGoToParkingFinished = onFinished;
            var _path = ParkingController.CreatePathToEnterParkingSlotFromQueue(slot, queueIndex);
            ParkingController.OnCarStarstGoingToSurfaceSlot(_model);

            _onCompletePathFunction = ParkIn;
            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
        }

        /// <summary>
        /// The queue slot is claimed at departure, so it already counts as occupied while the car
        /// drives there. The phase becomes WaitingOnParkingQueue only on arrival.
        /// </summary>
        public void GoToParkingQueueSlot(int queueSlotIndex, Action onFinished = null)
        {
            _model.TravelPhase = Phase.TravelingToParkingQueue;
            _model.QueueSlotIndex = queueSlotIndex;
            Vector3[] _path = ParkingController.CreatePathToQueueSlot(queueSlotIndex);
            ParkingController.UseQueueSlot(queueSlotIndex, this);
            
            _onCompletePathFunction = () => { 
                _model.TravelPhase = Phase.WaitingOnParkingQueue; 
                onFinished?.Invoke(); 
            };

            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
        }

        /// <summary>
        /// Advancing means moving to a smaller queue index. For example, a car at index 3 whose
        /// next available index is 1 claims 1, frees 3 and drives from 3 to 1, then returns true.
        /// If the next index is negative or not smaller than the current one, the car does not
        /// move, onFinished runs at once and the method returns false.
        /// </summary>
        public bool TryAdvanceInQueue(Action onFinished = null)
        {
            int currentQueueSlotIndex = _model.QueueSlotIndex;
            int nextQueueSlotIndex = ParkingController.GetNextAvailableQueueSlotIndex(currentQueueSlotIndex);
            bool existsAdvanceableSlot = nextQueueSlotIndex >= 0 && nextQueueSlotIndex < currentQueueSlotIndex;
            bool canAdvance = ParkingController.IsQueueSlotAvailable(nextQueueSlotIndex);
            if (existsAdvanceableSlot && canAdvance)
            {
                _model.TravelPhase = Phase.TravelingToParkingQueue;
                _model.QueueSlotIndex = nextQueueSlotIndex;
                // The new slot is claimed before the old one is freed, so the car always holds one
                // queue slot.
                ParkingController.UseQueueSlot(nextQueueSlotIndex, this);
                ParkingController.FreeQueueSlot(currentQueueSlotIndex);
                Vector3[] _path = ParkingController.CreatePathToMoveInQueue(currentQueueSlotIndex, nextQueueSlotIndex);

                _onCompletePathFunction = () => {
                    _model.TravelPhase = Phase.WaitingOnParkingQueue;
                    onFinished?.Invoke();
                };

                _unitWalkController.MoveWithPath(new List<Vector3>(_path));
                return true;
            }
            else
            {
                onFinished?.Invoke();
                return false;
            }
        }

        /// <summary>
        /// On arrival, OnUndergroundSlotReached sets ParkedUnderground, notifies the controller and
        /// fires the stored callback.
        /// </summary>
        public void GoToUndergroundParking(Action onFinished = null)
        {
            OnGoToUndergroundParkingFinished = onFinished;
            _model.TravelPhase = Phase.TravelingToUndergroundParking;
            var _path = ParkingController.CreatePathToEnterUndergroundParking();
            _onCompletePathFunction = OnUndergroundSlotReached;
            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
        }

        /// <summary>
        /// Frees the held queue slot using the model's index, while the path uses the
        /// queueSlotIndex argument. The arrival action does the same work as
        /// OnUndergroundSlotReached but fires the onFinished it captured instead of the stored
        /// field.
        /// </summary>
        public void GoToUndergroundParkingFromQueue(int queueSlotIndex, Action onFinished = null)
        {
            _model.TravelPhase = Phase.TravelingToUndergroundParking;
            ParkingController.FreeQueueSlot(_model.QueueSlotIndex);
            _model.QueueSlotIndex = NO_QUEUE_SLOT_INDEX;
            Vector3[] _path = ParkingController.CreatePathToEnterUndergroundParkingFromQueue(queueSlotIndex);

            _onCompletePathFunction = () => {
                _model.TravelPhase = Phase.ParkedUnderground;
                ParkingController.OnCarEntersUndergroundParking(_model.undergroundParkingSlotIndex);
                onFinished?.Invoke();
            };

            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
        }

        Action OnGoToVipSlotFinishedAction;
        public void GoToVipParkingSlot(Action onFinished = null)
        {
            OnGoToVipSlotFinishedAction = onFinished;
            _model.TravelPhase = Phase.TravelingToVipSlot;
            var _path = ParkingController.CreatePathToVipParkingSlot();
            _onCompletePathFunction = ParkInVipSlot;
            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
        }

        /// <summary>
        /// Drops any slot or queue claim first. On arrival the phase returns to None and the
        /// captured onFinished runs.
        /// </summary>
        public void DriveBy(Action onFinished = null)
        {
            _model.TravelPhase = Phase.DrivingBy;
            _model.UsedSlot = null;
            _model.QueueSlotIndex = NO_QUEUE_SLOT_INDEX;
            OnDriveByFinished = onFinished;
            var _path = _marketSystem.parkingController.CreatePathToDriveBy();

            _onCompletePathFunction = () =>
            {
                _model.TravelPhase = Phase.None;
                onFinished?.Invoke();
            };
            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
        }

        /// <summary>
        /// The callback runs only at the end of the whole sequence: the park-out animation, then
        /// OnParkOutFinished, then the exit path.
        /// </summary>
        public void LeaveParking(Action onFinished = null)
        {
            OnLeaveParkingFinished = onFinished;
            ParkOut();
        }

        /// <summary>
        /// The controller is told the underground slot is left at departure, not when the exit path
        /// ends.
        /// </summary>
        public void LeaveParkingFromUndergroundParking(Action onFinished = null)
        {
            _model.TravelPhase = Phase.TravelingOutOfParking;
            ParkingController.OnCarLeavesUndergroundParking(_model.undergroundParkingSlotIndex);
            var _path = _marketSystem.parkingController.CreatePathToExitUndergroundParking();

            _onCompletePathFunction = () =>
            {
                _model.TravelPhase = Phase.None;
                onFinished?.Invoke();
            };
            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
        }

        Action OnLeaveParkingFromVipSlotAction;
        public void LeaveParkingFromVipSlot(Action onFinished = null)
        {
            OnLeaveParkingFromVipSlotAction = onFinished;
            ParkOutVipSlot();
        }

        #region Parking


        /// <summary>
        /// Used as the arrival action for surface slots. With no slot, or a slot without a parked
        /// point, it returns without changing the phase, so the car stays in TravelingToParking and
        /// no finish handler is registered. The else branch also covers a parked point with exactly
        /// the same x as the car.
        /// </summary>
        public void ParkIn()
        {
            if (_model.UsedSlot == null) 
                return;
            if (_model.UsedSlot.ParkedPoint == null)
            {
                Debug.LogError("#Parking# Slot " + _model.UsedSlot + " is missing a reference to the parked point.");
                return;
            }
            _model.TravelPhase = Phase.ParkingIn;
            _animatorBinder.OnParkInFinished = OnParkInFinished;

            if (IsPointToRight(_model.UsedSlot.ParkedPoint.position))
            {
                _model.IsParkedFacingLeft = false;
                _model.IsParkedFacingRight = true;
                _animatorBinder.Animator.SetFloat("ParkDirection", 1);
                _animatorBinder.Animator.SetTrigger("ParkIn");
            }
            else
            {
                _model.IsParkedFacingLeft = true;
                _model.IsParkedFacingRight = false;
                _animatorBinder.Animator.SetFloat("ParkDirection", -1f);
                _animatorBinder.Animator.SetTrigger("ParkIn");
            }
        }

        /// <summary>
        /// Direction comes from the facing flags recorded at park-in. If neither flag is set, the
        /// car parks out to the left (-1).
        /// </summary>
        public void ParkOut()
        {
            _model.TravelPhase = Phase.ParkingOut;
            _animatorBinder.OnParkOutFinished = OnParkOutFinished;
            ParkingController.OnCarStartsParkingOutOfSurfaceSlot(_model);

            if (_model.IsParkedFacingRight)
            {
                _animatorBinder.Animator.SetFloat("ParkDirection", 1);
                _animatorBinder.Animator.SetTrigger("ParkOut");
            }
            else
            {
                _animatorBinder.Animator.SetFloat("ParkDirection", -1f);
                _animatorBinder.Animator.SetTrigger("ParkOut");
            }
        }

        /// <summary>
        /// VIP parking uses the ParkedInVIP bool rather than a trigger, and it finishes through
        /// OnParkInVipFinished instead of OnParkInFinished.
        /// </summary>
        public void ParkInVipSlot()
        {
            _model.TravelPhase = Phase.ParkingIn;
            _animatorBinder.OnParkInFinished = OnParkInVipFinished;
            _animatorBinder.Animator.SetBool("ParkedInVIP", true);
        }

        /// <summary>
        /// OnParkInFinished sets Parked and may fire OnGoToParkingFinished; the next line then
        /// overwrites the phase with ParkedInVipSlot. OnGoToVipSlotFinishedAction is not invoked on
        /// this path.
        /// </summary>
        public void ParkInVipSlotInstantly()
        {
            _animatorBinder.Animator.Play(PARKED_IN_VIP_ANIATION_STATE, 0, 1);
            _animatorBinder.Animator.SetBool("ParkedInVIP", true);
            OnParkInFinished();
            _model.TravelPhase = Phase.ParkedInVipSlot;
        }

        public void ParkOutVipSlot()
        {
            _model.TravelPhase = Phase.ParkingOut;
            _animatorBinder.OnParkOutFinished = OnParkOutVipFinished;
            _animatorBinder.Animator.SetBool("ParkedInVIP", false);
        }

        #endregion

        /// <summary>
        /// Clears the phase but not _onCompletePathFunction.
        /// </summary>
        public void FinishCurrentTravelInstantly()
        {
            _model.TravelPhase = Phase.None;
            _unitWalkController.FinishInstantly(false);
        }

        /// <summary>
        /// Only stops the walk; the phase and the pending arrival action stay as they were.
        /// </summary>
        public void CancelTravel() => _unitWalkController.ForceStopWalk();

        /// <summary>
        /// The entry path is loaded and finished at once, so ParkInstantly then jumps to the last
        /// node of this slot's entry path.
        /// </summary>
        public void PlaceParkedInSlot(ParkingSlot slot)
        {
            Vector3[] _path = _marketSystem.parkingController.CreatePathToEnterParkingSlot(slot);
            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
            _unitWalkController.FinishInstantly(false);
            ParkInstantly(slot);
        }

        /// <summary>
        /// The phase is reset before the jump, and WaitingOnParkingQueue is set only after the slot
        /// is claimed. No earlier queue slot is freed here.
        /// </summary>
        public void PlaceWaitingInQueue(int queueSlotIndex)
        {
            FinishCurrentTravelInstantly();
            _model.QueueSlotIndex = queueSlotIndex;
            Vector3 slotPosition = ParkingController.GetQueueSlot(queueSlotIndex).Position;
            Teleport(slotPosition);
            ParkingController.UseQueueSlot(queueSlotIndex, this);
            _model.TravelPhase = Phase.WaitingOnParkingQueue;
        }

        /// <summary>
        /// Moves the spline movable's transform, which carries the car, not this component's
        /// transform.
        /// </summary>
        void Teleport(Vector3 position) 
        {
            _unitWalkController.ForceStopWalk();
            _movable.transform.position = position;
        }

        public void PlaceOutsideParking()
        {
            Vector3 parkingExitPoint = _marketSystem.parkingController.ParkingExitFinalPoint;
            Teleport(parkingExitPoint);
        }

        /// <summary>
        /// Compares the car's x with the point's x. Normalizing keeps the sign, so for equal x both
        /// helpers return false.
        /// </summary>
        bool IsPointToRight(Vector3 point) => (transform.position - point).normalized.x > 0;
        bool IsPointToLeft(Vector3 point) => (transform.position - point).normalized.x < 0;

        #endregion

        #region Encapsulation

        /// <summary>
        /// Animator state names used with Animator.Play for the instant placements.
        /// </summary>
        readonly string PARK_IN_RIGHT_ANIMATION_STATE = "A_Car@ParkInRight";
        readonly string PARK_IN_LEFT_ANIMATION_STATE = "A_Car@ParkInLeft";
        readonly string PARKED_IN_RIGHT_ANIMATION_STATE = "A_Car@ParkedRight";
        readonly string PARKED_IN_LEFT_ANIMATION_STATE = "A_Car@ParkedLeft";
        readonly string PARKED_IN_VIP_ANIATION_STATE = "A_Car@ParkedVIP";

        /// <summary>
        /// The guard stops a second completion from firing the callback again once the car is
        /// Parked or ParkedUnderground.
        /// </summary>
        void OnParkInFinished()
        {
            if (IsParked)
                return;
            _model.TravelPhase = Phase.Parked;
            OnGoToParkingFinished?.Invoke();
        }

        /// <summary>
        /// UsedSlot is still set at this point, and the exit path starts from it.
        /// </summary>
        void OnParkOutFinished()
        {
            _model.TravelPhase = Phase.TravelingOutOfParking;

            Vector3[] _path = _marketSystem.parkingController.CreatePathToExitParkingFromSlot(_model.UsedSlot);
            _onCompletePathFunction = () =>
            {
                _model.TravelPhase = Phase.None;
                OnLeaveParkingFinished?.Invoke();
            };
            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
        }

        void OnClickedEvent()
        {
            OnClicked?.Invoke();
        }

        void OnParkInVipFinished() 
        {
            _model.TravelPhase = Phase.ParkedInVipSlot;
            OnGoToVipSlotFinishedAction?.Invoke();
        }

        void OnParkOutVipFinished()
        {
            _model.TravelPhase = Phase.TravelingOutOfParking;
            Vector3[] _path = _marketSystem.parkingController.CreatePathToLeaveVipParkingSlot();
            _onCompletePathFunction = () =>
            {
                _model.TravelPhase = Phase.None;
                OnLeaveParkingFromVipSlotAction?.Invoke();
            };
            _unitWalkController.MoveWithPath(new List<Vector3>(_path));
        }

        void OnUndergroundSlotReached()
        {
            _model.TravelPhase = Phase.ParkedUnderground;
            ParkingController.OnCarEntersUndergroundParking(_model.undergroundParkingSlotIndex);
            OnGoToUndergroundParkingFinished?.Invoke();
        }

        /// <summary>
        /// The pending arrival action is cleared before travel is finished, so nothing runs for a
        /// path that was cut short.
        /// </summary>
        public void Dispose()
        {
            _animatorBinder.Animator.Rebind();
            _onCompletePathFunction = null;
            FinishCurrentTravelInstantly();
        }

        /// <summary>
        /// Turns the car to face along the new segment by looking at a point one direction vector
        /// ahead.
        /// </summary>
        public void OnSegmentCompleted(Vector3 newDirection)
        {
            _movable.transform.LookAt(_movable.transform.position + newDirection);
        }

        /// <summary>
        /// The action is read, run once and then cleared.
        /// </summary>
        public void OnPathCompleted()
        {
            if (_onCompletePathFunction != null)
            {
                _onCompletePathFunction();
                _onCompletePathFunction = null;
            }
        }
        #endregion
    }

}
