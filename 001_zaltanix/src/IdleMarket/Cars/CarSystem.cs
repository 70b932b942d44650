/*
 * Creates cars, gives each an id from a counter shared by normal and VIP cars, and keeps the
 * controllers in _activeCars keyed by that id. Tick and ParkAllCars call into every active
 * controller. Deletion takes two steps: DeleteCar only queues an id, and ProcessDeletedCars later
 * disposes and removes the controller. Normal cars take a pooled view with random visuals, while
 * VIP cars come from VIPSystem and are also removed from it during processing.
 */
using Zaltanix.IdleMarket.Market;
using System.Collections.Generic;
using Zenject;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.VIP;
using UnityEngine;

namespace Zaltanix.IdleMarket.Cars
{
    /// <summary>
    /// Responsible for creation and deletion of the cars in the game.
    /// </summary>
    public class CarSystem : MonoBehaviour
    {
        [System.Serializable]
        public struct Visuals
        {
            public CarMovementView.VisualSetup[] Cars;
        }

        #region Serialized

        [Inject(Id = "gameplay")]
        GameObjectPool _gameplayPool = default;

        [Inject] CarController.Factory _carFactory;
        [Inject] protected VIPSystem VIPSystem { get; private set; }
        [Inject] CarVIPController.Factory _carVIPFactory;
        [Inject] protected MarketSystem MarketSystem { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Shared by both car kinds, so creating a normal, a VIP and a normal car gives ids 0, 1
        /// and 2.
        /// </summary>
        protected int IdCounter { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Counts by scanning every active controller on each read.
        /// </summary>
        public int CarsParkedCount
        {
            get
            {
                int count = 0;
                foreach (CarController controller in _activeCars.Values)
                {
                    if (controller.IsCarParked)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public bool CanSpawnVIPCar => VIPSystem.CanSpawnVIPCar;

        /// <summary>
        /// Resets only the counter, so call it only when no cars are active: ids restart at 0, and
        /// Dictionary.Add throws on an id already present.
        /// </summary>
        public void Init() => IdCounter = 0;

        public CarController CreateNormalCar()
        {
            int id = IdCounter;
            IdCounter += 1;

            var model = new CarModel(id);
            CarView view = CreateNormalCarView();
            CarController carController = _carFactory.Create(model, view);

            _activeCars.Add(model.id, carController);
            return carController;
        }

        public CarVIPController CreateVipCar()
        {
            int id = IdCounter;
            IdCounter += 1;

            CarVIPController carController = VIPSystem.CreateCar(id);
            _activeCars.Add(carController.Model.id, carController);
            
            return carController;
        }

        /// <summary>
        /// Unknown or already queued ids are ignored. The car stays active and ticking until
        /// ProcessDeletedCars runs.
        /// </summary>
        public void DeleteCar(int carId)
        {
            if (_activeCars.ContainsKey(carId) == false)
                return;
            if (_carsToDelete.Contains(carId))
                return;
            _carsToDelete.Add(carId);
        }

        /// <summary>
        /// DeleteCar only appends to _carsToDelete, so iterating the dictionary keys is not
        /// disturbed; removal happens after the loop.
        /// </summary>
        public void DeleteAll()
        {
            foreach (int id in _activeCars.Keys)
            {
                DeleteCar(id);
            }
            ProcessDeletedCars();
        }

        /// <summary>
        /// Works in first-in order. The VIP check runs even for an id that was no longer active.
        /// </summary>
        public void ProcessDeletedCars()
        {
            while (_carsToDelete.Count > 0)
            {
                int carId = _carsToDelete[0];
                if (_activeCars.ContainsKey(carId))
                {
                    _activeCars[carId].Dispose();
                    _activeCars.Remove(carId);
                }
                _carsToDelete.RemoveAt(0);
                if (VIPSystem.IsVIPCar(carId)) 
                    VIPSystem.RemoveCar(carId);
            }
        }

        public void ParkAllCars()
        {
            foreach (CarController controller in _activeCars.Values)
            {
                controller.ForcePark();
            }
        }

        public void Tick(float deltaTime) 
        {
            foreach (var carController in _activeCars.Values)
            {
                carController.Tick(deltaTime);
            }
        }


        Dictionary<int, CarController> _activeCars = new Dictionary<int, CarController>();
        List<int> _carsToDelete = new List<int>();

        CarView CreateNormalCarView()
        {
            CarView carView = _gameplayPool.getObject("CarView").GetComponent<CarView>();
            RandomizeVisuals(carView);
            return carView;
        }

        CarVIPView CreateVIPCarView() => _gameplayPool.getObject("CarVIPView").GetComponent<CarVIPView>();

        /// <summary>
        /// Prefers the market's shared visual list. If that list is null or empty, it falls back to
        /// the car's own list. With 4 entries, r is between 0 and 3.
        /// </summary>
        public void RandomizeVisuals(CarView carView)
        {
            Visuals visuals = MarketSystem.View.CarVisuals;
            if (visuals.Cars == null || visuals.Cars.Length == 0)
            {
                carView.RandomizeVisuals();
                return;
            }
            int r = Random.Range(0, visuals.Cars.Length);
            CarMovementView.VisualSetup visual = visuals.Cars[r];
            carView.SetVisuals(visual);

        }
        #endregion
    }

}
