using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.UI;

namespace Zaltanix.IdleMarket.VIP
{
    /// <summary>
    /// A VIP car's controller: a car whose passengers' rewards are claimed from the car, after
    /// which they are taken out of it so the car can leave at once. A tap on the car offers the
    /// video that claims them.
    /// </summary>
    public class CarVIPController : CarController
    {
        public new class Factory : Zenject.Factory<CarModel, CarVIPView, CarVIPController>
        {
        }

        public CarVIPController(CarModel model, CarVIPView view) : base(model, view)
        {
        }

        [Zenject.Inject] private UISystem _uiSystem;

        protected override void OnClickedEvent(CarView clickedCarView)
        {
            _uiSystem.Popups.ShowWatchVIPVideoPopup().SetCar(Model.id);
        }

        public void RemovePeopleInside()
        {
            // The passengers leave on foot: none of them walks back to the car or keeps it once it is gone.
            foreach (People.PeopleController person in Model.peopleInside)
            {
                person.GetModel().car = null;
            }
            Model.peopleInside.Clear();
        }
    }
}
