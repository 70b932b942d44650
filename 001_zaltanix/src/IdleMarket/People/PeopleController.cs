/*
 * Drives one shopper through the market as a state machine over a shared model and view. The owner
 * builds it, calls Initialize once to create one state object per handled status and bind the
 * view, then starts it from a car or a bus; the walk's callback tells the market system the person
 * entered. The market and people systems then move it by calling the Enter and GoTo methods. Each
 * of those runs EnterStatus, which exits the old state, stores the new status on the model and
 * enters the new state. Tick forwards frame time to the current state and then to the view.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.VIP;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.People
{
    public class PeopleController
    {
        private MarketSystem _marketSystem;

        private PeopleModel _model;
        private PeopleView _view;
        private PeopleSystem _peopleSystem;
        private VIPSystem _vipSystem;
        /// <summary>
        /// One state object per status, all sharing this controller's model, view and market
        /// system; statuses with no entry here, such as EXIT_BRIDGE or WAITING_WC, cannot be
        /// entered.
        /// </summary>
        private Dictionary<PeopleModel.eStatus, PeopleStateBase> _states;
        /// <summary>
        /// State object for the current status; it stays null until the first EnterStatus call, so
        /// before then Tick only ticks the view.
        /// </summary>
        private PeopleStateBase _lastStatus;

        public Vector3 WorldPosition
        {
            get { return _view.VisualWorldPosition;  }
        }

        public GameObject VisualObject
        {
            get { return _view.VisualObject;  }
        }

        public bool IsPurchasingInMarket
        {
            get
            {
                // Statuses not listed below, such as BUYING_TICKETS or EXIT_BRIDGE, log an error
                // and count as not purchasing.
                switch (_model.status)
                {
                    case PeopleModel.eStatus.PARKING:
                    case PeopleModel.eStatus.WAY_TO_PARKING:
                    case PeopleModel.eStatus.EXIT:
                    case PeopleModel.eStatus.VIP_PATH:
                    case PeopleModel.eStatus.NONE:
                        return false;
                    case PeopleModel.eStatus.WAITING:
                    case PeopleModel.eStatus.WAY_TO_SHOP_QUEUE:
                    case PeopleModel.eStatus.WAY_TO_EMPLOYEE:
                    case PeopleModel.eStatus.WAY_TO_CHECKOUT:
                    case PeopleModel.eStatus.CHECKOUT:
                        return true;
                    default:
                        Debug.LogError("IsPurchasingInMarket not defined for the status " + _model.status);
                        return false;
                }
            }
        }

        public PeopleController(MarketSystem marketSystem, PeopleModel model, PeopleView view, PeopleSystem peopleSystem, VIPSystem vipSystem)
        {
            _marketSystem = marketSystem;
            _model = model;
            _view = view;
            _peopleSystem = peopleSystem;
            _vipSystem = vipSystem;
        }

        public void Initialize()
        {
            // Must run before any EnterStatus call, since EnterStatus looks statuses up in this
            // map; NONE and PARKING both map to the base state, whose hooks do nothing.
            _states = new Dictionary<PeopleModel.eStatus, PeopleStateBase>()
            {
                { PeopleModel.eStatus.WAITING, new PeopleStateWaiting(_model, _view, _marketSystem)},
                { PeopleModel.eStatus.WAY_TO_SHOP_QUEUE, new PeopleStateWayToShop(_model, _view, _marketSystem)},
                { PeopleModel.eStatus.WAY_TO_EMPLOYEE, new PeopleStateWayToEmployee(_model, _view, _marketSystem)},
                { PeopleModel.eStatus.WAY_TO_CHECKOUT, new PeopleStateWayToCheckout(_model, _view, _marketSystem)},
                { PeopleModel.eStatus.CHECKOUT, new PeopleStateCheckout(_model, _view, _marketSystem)},
                { PeopleModel.eStatus.WAY_TO_PARKING, new PeopleStateWayToParking(_model, _view, _marketSystem)},
                { PeopleModel.eStatus.EXIT, new PeopleStateExit(_model, _view, _marketSystem, _peopleSystem)},
                { PeopleModel.eStatus.NONE, new PeopleStateBase(_model, _view, _marketSystem)},
                { PeopleModel.eStatus.PARKING, new PeopleStateBase(_model, _view, _marketSystem)},
                { PeopleModel.eStatus.VIP_PATH, new PeopleStateMoveVIP(_model, _view, _marketSystem, _vipSystem)},
            };
            _view.Initialize(_model);
        }

        public void SetExtraTimeInWaitingZone(float extraTimeInWaitingZone)
        {
            _model.extraTimeForNextWaitInZone = extraTimeInWaitingZone;
        }

        /// <summary>
        /// Links the person to the car, and the car to the slot, before the view is spawned, so
        /// later exit logic can reach the car through the model.
        /// </summary>
        public void EnablePerson(int parkingSlotIndex, CarController car)
        {
            _model.car = car;
            car.AssociateWithParkingSlot(parkingSlotIndex);
            _view.SpawnPerson();
        }

        public virtual void StartFromCar(int parkingSlotIndex, CarController car)
        {
            EnablePerson(parkingSlotIndex, car);

            // Entry into the market is registered only when the sidewalk walk's callback fires,
            // keyed by the model id.
            _view.GoToMarketSidewalk(() => {
                _marketSystem.EnterToMarket(_model.id);
            });
        }

        public void StartFromBus(Vector3 point)
        {
            // Clearing the car makes parkingSlot report -2 and lets the exit state skip returning
            // anyone to a car.
            _model.car = null;
            _view.SpawnAt(point);

            _view.GoFromBusToMarket(() =>
            {
                _marketSystem.EnterToMarket(_model.id);
            });
        }

        public void ExitMarketAngry()
        {
            // Angry people leave through the WAY_TO_PARKING status, not EXIT directly.
            _view.Angry();
            GoToExit();
        }

        public int GetId()
        {
            return _model.id;
        }

        public bool InCheckoutPosition()
        {
            return _view.TargetReached;
        }

        public bool HasVisited(int zoneId)
        {
            // zoneId is a bit mask; for example, with visited mask 5 (binary 101), zone 4 gives 5
            // & 4 = 4 and returns true, while zone 2 gives 0 and returns false.
            return (_model.visitedZonesORed & zoneId) > 0;
        }

        /// <summary>
        /// Sets the zone's bit (marking it again keeps it set); the counter goes up each time.
        /// </summary>
        public void MarkHasVisited(int zoneId)
        {
            _model.visitedZonesORed |= zoneId;
            _model.totalVisitedZones++;
        }

        public GameObject Dispose()
        {
            // Returns the view's game object after disposal so the caller can hand it back to its
            // pool.
            _view.Dispose();
            return _view.gameObject;
        }

        public void Tick(float deltaTime)
        {
            if(_lastStatus != null)
            {
                _lastStatus.Tick(deltaTime);
            }

            if(_view != null)
            {
                _view.Tick(deltaTime);
            }
        }

        public int GetZonesVisited()
        {
            return _model.totalVisitedZones;
        }

        internal void ExitMarket()
        {
            EnterStatus(PeopleModel.eStatus.EXIT);
        }

        internal void GoToExit()
        {
            EnterStatus(PeopleModel.eStatus.WAY_TO_PARKING);
        }

        internal void GoToCheckout()
        {
            EnterStatus(PeopleModel.eStatus.WAY_TO_CHECKOUT);
        }

        public void GoToWaitingZone()
        {
            EnterStatus(PeopleModel.eStatus.WAITING);
        }

        public void EnterParking()
        {
            EnterStatus(PeopleModel.eStatus.PARKING);
        }

        public void EnterNoneState()
        {
            EnterStatus(PeopleModel.eStatus.NONE);
        }

        public double GetValue()
        {
            return _model.accumulatedCash;
        }

        public void EnterCheckout(CheckoutController checkoutController)
        {
            // The checkout must be stored first, because the checkout state's Enter reads it to
            // find the queue position.
            _model.checkoutController = checkoutController;
            
            EnterStatus(PeopleModel.eStatus.CHECKOUT);
        }

        public void SetPositionTarget(Vector3 targetPosition)
        {
            _model.targetPosition = targetPosition;
            // Moves without changing status, so the current state keeps running.
            _view.MoveToTargetPosition();
        }

        public PeopleModel GetModel()
        {
            return _model;
        }

        public void ComeToEmployee(EmployeeController employeeController, Vector3 generatorPosition)
        {
            _model.targetEmployee = employeeController;
            _model.targetPosition = generatorPosition;

            EnterStatus(PeopleModel.eStatus.WAY_TO_EMPLOYEE);
        }

        public void SetOnEmployee(EmployeeController employeeController, Vector3 generatorPosition)
        {
            _model.targetEmployee = employeeController;
            _model.targetPosition = generatorPosition;

            // Zeroing y before normalizing keeps the person facing horizontally; for example, from
            // the origin toward (3, 2, 4) the forward becomes (0.6, 0, 0.8).
            Vector3 newFoward = (generatorPosition - _view.transform.position);
            newFoward.y=0;
            newFoward.Normalize();
            _view.transform.forward = newFoward;

            // Teleporting onto the target before entering the state lets WAY_TO_EMPLOYEE's Enter
            // find the view already in position and report arrival at once.
            _view.TeleportToPosition(generatorPosition);

            EnterStatus(PeopleModel.eStatus.WAY_TO_EMPLOYEE);
        }

        public void SetOnCheckout(Vector3 generatorPosition)
        {
            _model.targetPosition = generatorPosition;
            // Teleports, then issues a move to that same position, without changing status.
            _view.TeleportToPosition(generatorPosition);
           _view.MoveToTargetPosition();
        }

        public void ComeToShop(GeneratorController generator, Vector3 queuePosition)
        {
            _model.targetPosition = queuePosition;
            _model.targetZone = generator;

            // The shop state only starts the walk toward this queue position; arrival is polled
            // through IsArrivedToShopQueue.
            EnterStatus(PeopleModel.eStatus.WAY_TO_SHOP_QUEUE);
        }

        public bool IsArrivedToShopQueue()
        {
            // True only while in WAY_TO_SHOP_QUEUE and after that state has seen the view reach
            // its target; every other status returns false.
            if(_model.status == PeopleModel.eStatus.WAY_TO_SHOP_QUEUE)
            {
                PeopleStateWayToShop wayToShopQueue = (PeopleStateWayToShop)_states[PeopleModel.eStatus.WAY_TO_SHOP_QUEUE];
                return wayToShopQueue.informedZone;
            }

            return false;
        }

        public void AddValue(double v)
        {
            _model.accumulatedCash += v;
        }

        public void ExitFromZone()
        {
            // Leaving a zone sends the person back to wandering the waiting zone.
            EnterStatus(PeopleModel.eStatus.WAITING);
        }

        /// <summary>
        /// Requires Initialize to have run and newStatus to be a key of _states; the old state's
        /// Exit runs before the model status changes, and the new state's Enter runs after, so
        /// Enter already sees the new status.
        /// </summary>
        protected void EnterStatus(PeopleModel.eStatus newStatus)
        {
            if(_lastStatus != null)
            {
                _lastStatus.Exit();
            }
            _model.status = newStatus;
            _lastStatus = _states[_model.status];
            _lastStatus.Enter();
        }

        public void PayInCheckout(double money)
        {
            // Only shows feedback on the view; no money is moved here.
            _view.ShowPayInCheckoutFeedback(money);
        }

        public void GoToCheckoutAngry()
        {
            _view.ShowGoToCheckoutAngry();
        }

        public void TeleportToWaitZone()
        {
            // Teleports to whatever target the model currently holds, then moves to that same
            // point.
            _view.TeleportToPosition(_model.targetPosition);
            _view.MoveToTargetPosition();
        }

        /// <summary>
        /// Zenject factory type whose Create takes a model and a view and returns a controller.
        /// </summary>
        public class Factory : Factory<PeopleModel, PeopleView, PeopleController> { }
    }
}
