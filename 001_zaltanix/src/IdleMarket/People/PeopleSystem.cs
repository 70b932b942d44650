/*
 * Owns every active person's controller, keyed by id, and routes the market system's id-based
 * requests to them. Init rebuilds controllers from the market's saved people, and the create
 * methods hand out fresh ids and pooled views. Removal takes two steps: DeletePeople switches a
 * person to NONE and queues the id, and ProcessDeletedPeople later drops queued ids from the
 * market, the pool and the dictionary. This split lets states call DeletePeople from inside Tick,
 * which is enumerating the dictionary and would throw if it were changed mid-loop.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.VIP;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.People
{
    public class PeopleSystem
    {
        /// <summary>
        /// The limit counts people still waiting in the delete queue as well; for example, 1490
        /// active plus 10 queued blocks new normal clients.
        /// </summary>
        public readonly int MAX_SIMULATENOUS_PEOPLE = 1500;

        [Inject(Id = "gameplay")]
        private GameObjectPool _gameplayPool;

        [Inject]
        private MarketSystem _marketSystem;
        
        private Dictionary<int, PeopleController> _activePeople;
        /// <summary>
        /// Ids queued by DeletePeople; the same id can appear twice, which ProcessDeletedPeople
        /// absorbs through its ContainsKey check.
        /// </summary>
        private List<int> _peopleToDelete;

        [Inject]
        protected VIPSystem VIPSystem { get; private set; }

        /// <summary>
        /// Next id to hand out; it only increases after Init, so ids of deleted people are not
        /// handed out again.
        /// </summary>
        protected int IdCounter { get; private set; }

        /// <summary>
        /// Counts people for whom IsPurchasingInMarket holds, walking every controller on each
        /// read.
        /// </summary>
        public int PeoplePurchasingCount
        {
            get
            {
                int count = 0;
                foreach (var person in _activePeople.Values)
                {
                    if (person.IsPurchasingInMarket)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        public void Init()
        {
            IdCounter = 0;
            _activePeople = new Dictionary<int, PeopleController>();
            _peopleToDelete = new List<int>();
            
            // IdCounter is moved past every id these models already use, so new ids never match
            // one of them.
            foreach(var model in _marketSystem.GetPeopleList())
            {
                // Restored controllers get a view and a state map but no status is entered, so
                // they only tick their views until something switches them.
                PeopleController controller = new PeopleController(_marketSystem, model, GenerateNewPeopleView(), this, VIPSystem);
                controller.Initialize();
                _activePeople.Add(model.id, controller);

                // Saved ids 3 and 7, in any order, leave IdCounter at 8.
                if (model.id >= IdCounter)
                {
                    IdCounter = model.id + 1;
                }
            }
        }

        public PeopleController GetControllerFor(int v)
        {
            // Returns null for an unknown id, which GetVisitedZonesCount turns into -1.
            if(_activePeople.ContainsKey(v))
            {
                return _activePeople[v];
            }

            return null;
        }

        public PeopleController CreateNormalClient()
        {
            if(_activePeople.Count + _peopleToDelete.Count >= MAX_SIMULATENOUS_PEOPLE)
            {
                Debug.LogWarning("Ignoring create people. Limit reached. Active: " + _activePeople.Count + " To delete: " + _peopleToDelete.Count +" Limit: " + MAX_SIMULATENOUS_PEOPLE);
                return null;
            }

            int id = IdCounter;
            IdCounter++;

            var model = new PeopleModel {
                id = id,
            };

            PeopleController controller = new PeopleController(_marketSystem, model, GenerateNewPeopleView(), this, VIPSystem);
            controller.Initialize();
            _activePeople.Add(id, controller);

            return controller;
        }

        public PeopleController CreateVIPClient()
        {
            int id = IdCounter;
            IdCounter++;

            // The VIP system builds the controller; this class only assigns the id and tracks the
            // controller.
            var controller = VIPSystem.CreatePerson(id);

            _activePeople.Add(id, controller);

            return controller;
        }

        public void SetInWaitingZone(int id)
        {
            int zones = GetVisitedZonesCount(id);

            // -1 means the id is not active, so nothing happens.
            if (zones < 0)
            {
                return;
            }

            // Once the visited count reaches the number of available zones, for example 3 of 3,
            // the person heads to checkout instead of waiting.
            if(zones >=  _marketSystem.GetAvaiableZones())
            {
                GoToCheckout(id);
            }
            else
            {
                GoToWaitingZone(id);
            }
        }

        private void GoToWaitingZone(int id)
        {
            var people = GetControllerFor(id);

            if (people != null)
            {
                // Queue registration comes before the state switch, so the person is already
                // queued when the waiting state starts.
                _marketSystem.AddToWaitingZoneQueue(id);
                people.GoToWaitingZone();
            }
        }

        public int GetVisitedZonesCount(int clientId)
        {
            return GetControllerFor(clientId)?.GetZonesVisited() ?? -1;
        }

        public void ExitMarket(int peopleId)
        {
             // This and the other indexer lookups below throw KeyNotFoundException for ids that
             // are not active.
             _activePeople[peopleId].ExitMarket();
        }

        public void GoToExit(int peopleId)
        {
            _activePeople[peopleId].GoToExit();
        }

        public void GoToCheckout(int peopleId)
        {
            _activePeople[peopleId].GoToCheckout();
        }

        public void ForceExitWaiting(int peopleId)
        {
            _marketSystem.RemoveFromWaitingZone(peopleId);

            // Someone who visited no zone leaves angry through the exit walk; anyone else goes to
            // checkout with what they gathered.
            if(_activePeople[peopleId].GetZonesVisited() == 0)
            {
                _activePeople[peopleId].ExitMarketAngry();
            }
            else
            {
                GoToCheckout(peopleId);
            }
        }

        public void ProcessDeletedPeople()
        {
            foreach(var id in _peopleToDelete)
            {
                // The guard skips ids already removed, such as a duplicate entry in the queue.
                if(_activePeople.ContainsKey(id))
                {
                    _marketSystem.RemovePeople(id);
                    // Dispose returns the view's game object, which goes back to the gameplay
                    // pool.
                    _gameplayPool.unloadObject(_activePeople[id].Dispose());
                    _activePeople.Remove(id);
                }
                
                if(VIPSystem.IsVIPPerson(id))
                {
                    VIPSystem.RemovePerson(id);
                }
            }

            // Clearing after the loop keeps the list unchanged while it is being enumerated.
            _peopleToDelete.Clear();
        }

        public double GetValueFor(int peopleId)
        {
            return _activePeople[peopleId].GetValue();
        }

        public Vector3 GetWorldPosition(int peopleId)
        {
            return _activePeople[peopleId].WorldPosition;
        }

        public double GetTotalAccumulatedValue()
        {
            double total = 0;

            foreach (var person in _activePeople)
            {
                var model = person.Value;
                // Only people still shopping add their cash; parked, exiting, VIP-path and NONE
                // people are left out.
                if(model.IsPurchasingInMarket)
                {
                    total += model.GetValue();
                }
            }
            
            return total;
        }

        public void DeleteAll()
        {
            // Enumerating Keys works here because DeletePeople only queues ids and does not change
            // the dictionary; the queue is processed after the loop.
            foreach(var id in _activePeople.Keys)
            {
                DeletePeople(id);
            }

            ProcessDeletedPeople();
        }

        public void DeletePeople(int id)
        {
            if(_activePeople.ContainsKey(id))
            {
                // Switching to NONE runs the current state's Exit, and later ticks go to the no-op
                // base state.
                _activePeople[id].EnterNoneState();
                _peopleToDelete.Add(id);

                if(VIPSystem.IsVIPPerson(id))
                {
                    VIPSystem.RemovePerson(id);
                }
            }
        }

        public void Tick(float deltaTime)
        {
            foreach(var controller in _activePeople.Values)
            {
                // States may call DeletePeople during this loop; that only queues ids, so the
                // dictionary stays unchanged while it is enumerated.
                controller.Tick(deltaTime);
            }
        }

        public void AddValueTo(int id, double v)
        {
            _activePeople[id].AddValue(v);
        }

        private PeopleView GenerateNewPeopleView()
        {
            // Views come from the gameplay pool under the "PeopleView" key and go back there in
            // ProcessDeletedPeople.
            return _gameplayPool.getObject("PeopleView").GetComponent<PeopleView>();
        }

        public void PayInCheckout(int clientId)
        {
            PeopleController controller;

            // Unknown ids are ignored; the feedback shows the person's accumulated value.
            if(_activePeople.TryGetValue(clientId, out controller))
            {
                var value = GetValueFor(clientId);
                 
                controller.PayInCheckout(value);
            }
        }
    }
}
