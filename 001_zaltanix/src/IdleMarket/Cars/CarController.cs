/*
 * Drives one car through a small state machine that Tick polls. StartParking spawns the view and
 * asks it to enter parking. When parking finishes, the car either lets its passengers out one by
 * one or is deleted along with them. Each returning passenger calls OnePeopleReturned, and the
 * last one sends the car out. Tick then deletes the car through CarSystem once the view reaches
 * its exit zone. The view's park-in and park-out callbacks are routed to the market's parking
 * controller, and Dispose hands the view back to the gameplay object pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zaltanix.IdleMarket.People;
using Zaltanix.Messaging;
using Zaltanix.IdleMarket.Market;
using Zenject;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Pool;

namespace Zaltanix.IdleMarket.Cars
{
    public class CarController
    {
        /// <summary>
        /// Zenject factory that builds a controller from a model and a view; the constructor uses
        /// only these arguments, since injected members are filled after it runs.
        /// </summary>
        public class Factory : Zenject.Factory<CarModel, CarView, CarController>
        {
        }

        [Inject(Id = "gameplay")]
        private GameObjectPool _gameplayerObjectPool;

        [Inject]
        protected IMessageBus MessageBus { get; private set; }

        [Inject]
        private CarSystem _carSystem;

        [Inject]
        private PeopleSystem _peopleSystem;

        [Inject]
        private MarketSystem _marketSystem;

        public CarModel Model { get; private set; }
        public CarView View { get; private set; }

        public bool IsCarParked => View.IsCarParked; 

        /// <summary>
        /// WAITING_TO_RETURN_PEOPLE has no Tick case; the car leaves it only when OnePeopleReturned
        /// or an outside call reaches ExitParking.
        /// </summary>
        protected enum eStatus
        {
            NONE,
            GOING_TO_PARKING,
            WAITING_TO_RETURN_PEOPLE,
            EXITTING
        }

        protected eStatus Status;

        /// <summary>
        /// Result of View.EnterParking in StartParking; once parking finishes it decides between
        /// unloading the passengers and deleting the car.
        /// </summary>
        private bool hasParking;

        /// <summary>
        /// Hooks the view's click and park-in/park-out callbacks to this controller, so the view
        /// must already be bound to the model passed in.
        /// </summary>
        public CarController(CarModel model, CarView view)
        {
            Model = model;
            View = view;

            Status = eStatus.NONE;

            View.Initialize(Model);
            View.OnClicked = OnClickedEvent;

            View.OnParkInSlotFinished = OnParkInSlotFinished;
            View.OnParkOutOfSlotFinised = OnParkOutOfSlotFinished;
        }

        public void AssociateWithParkingSlot(int parkingSlotIndex)
        {
            Model.parkingSlotIndex = parkingSlotIndex;
        }

        public void BreakParkingSlotAssociation()
        {
            Model.parkingSlotIndex = CarModel.NO_PARKING_SLOT_INDEX;
        }

        public void StartParking()
        {
            Status = eStatus.GOING_TO_PARKING;

            View.SpawnCar();
            hasParking = View.EnterParking();
        }

        public void ForcePark()
        {
            View.ForcePark();
        }

        /// <summary>
        /// Parks the car at once and enables every passenger at the slot directly, skipping
        /// SpawnPeople's random delays and its spawn events.
        /// </summary>
        public void ForceParked()
        {
            View.ForcePark();
            Status = eStatus.WAITING_TO_RETURN_PEOPLE;
            foreach (var people in Model.peopleInside)
            {
                people.EnablePerson(Model.parkingSlotIndex, this);
            }
        }

        /// <summary>
        /// Only the two moving states need polling; NONE and waiting for passengers do nothing
        /// here.
        /// </summary>
        public void Tick(float deltaTime)
        {
            switch (Status)
            {
                case eStatus.GOING_TO_PARKING:
                    StateGoingToParking();
                    break;
                case eStatus.EXITTING:
                    StateExitting();
                    break;
            }
        }

        protected virtual void StateExitting()
        {
            // The car is deleted only after its view reports arrival at the exit zone, and Status
            // returns to NONE so later ticks do nothing.
            if (View.hasArrivedToZone)
            {
                _carSystem.DeleteCar(Model.id);
                Status = eStatus.NONE;
            }
        }

        protected virtual void StateGoingToParking()
        {
            if (View.IsParkingFinished())
            {
                if (hasParking)
                {
                    Status = eStatus.WAITING_TO_RETURN_PEOPLE;
                    // The coroutine runs on MarketSystem because this plain class cannot host one
                    // itself.
                    _marketSystem.StartCoroutine(SpawnPeople());
                }
                else
                {
                    // No parking was granted, so the car and every passenger it carries are
                    // deleted without being spawned.
                    PrepareDeleteCarAndPeople();
                }
            }
        }

        private IEnumerator SpawnPeople()
        {
            foreach (var people in Model.peopleInside)
            {
                // Each passenger waits a random 0.2–0.8 s, so three passengers leave over roughly
                // 0.6–2.4 s in total.
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.8f));
                // Model becomes null after Dispose, which ends the loop if the car was removed
                // while passengers were still waiting.
                if (people == null || Model == null)
                    break;

                people.StartFromCar(Model.parkingSlotIndex, this);
                MessageBus.Notify(new PeopleSpawnedFromCarEvent(people, this));
            }
        }

        private void PrepareDeleteCarAndPeople()
        {
            _carSystem.DeleteCar(Model.id);
            foreach (var people in Model.peopleInside)
            {
                _peopleSystem.DeletePeople(people.GetId());
            }
        }

        public void AddPeople(PeopleController newPeople)
        {
            Model.peopleInside.Add(newPeople);
        }

        public void OnePeopleReturned()
        {
            Model.returnedPeopleCount++;
            // With three passengers inside, the third call brings the count to 3 and sends the car
            // out.
            if (Model.returnedPeopleCount >= Model.peopleInside.Count)
            {
                ExitParking();
            }
        }

        public void ExitParking()
        {
            Status = eStatus.EXITTING;
            View.ExitParking();
        }

        /// <summary>
        /// View.gameObject is read for the pool before View is cleared, so this order must stay.
        /// </summary>
        public void Dispose()
        {
            View.Dispose();
            _gameplayerObjectPool.unloadObject(View.gameObject);
            View = null;
            Model = null;
        }

        protected virtual void OnClickedEvent(CarView clickedCarView)
        {
        }

        /// <summary>
        /// Underground cars report by their underground slot index; surface cars pass their whole
        /// model to the parking controller.
        /// </summary>
        private void OnParkInSlotFinished()
        {
            if(Model.IsParkingSlotUnderground)
            {
                _marketSystem.parkingController.OnCarEntersUndergroundParking(Model.undergroundParkingSlotIndex);
            }
            else
            {
                _marketSystem.parkingController.OnCarParkInSurfaceSlotFinished(Model);
            }
        }

        private void OnParkOutOfSlotFinished()
        {
            
            if (Model.IsParkingSlotUnderground)
            {
                _marketSystem.parkingController.OnCarLeavesUndergroundParking(Model.undergroundParkingSlotIndex);
            }
            else
            {
                _marketSystem.parkingController.OnCarStartsParkingOutOfSurfaceSlot(Model);
            }
        }
    }
}
