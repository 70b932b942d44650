using Zaltanix.IdleMarket.Cars;

namespace Zaltanix.IdleMarket.VIP
{
    /// <summary>
    /// A VIP car's controller: a car whose passengers' rewards are claimed from the car, after
    /// which they are taken out of it so the car can leave at once.
    /// </summary>
    public class CarVIPController : CarController
    {
        public new class Factory : Zenject.Factory<CarModel, CarVIPView, CarVIPController>
        {
        }

        public CarVIPController(CarModel model, CarVIPView view) : base(model, view)
        {
        }

        public void RemovePeopleInside()
        {
            Model.peopleInside.Clear();
        }
    }
}
