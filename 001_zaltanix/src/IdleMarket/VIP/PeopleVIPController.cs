using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;

namespace Zaltanix.IdleMarket.VIP
{
    /// <summary>
    /// A VIP person: instead of shopping it walks the VIP path through the market, handing out its
    /// reward on the way.
    /// </summary>
    public class PeopleVIPController : PeopleController
    {
        public PeopleVIPView view { get; private set; }

        public PeopleVIPController(MarketSystem marketSystem, PeopleModel model, PeopleVIPView view, PeopleSystem peopleSystem, VIPSystem vipSystem)
            : base(marketSystem, model, view, peopleSystem, vipSystem)
        {
            this.view = view;
        }

        /// <summary>
        /// A VIP steps out of its car straight onto the VIP path, not into the shops.
        /// </summary>
        public override void StartFromCar(int parkingSlotIndex, CarController car)
        {
            EnablePerson(parkingSlotIndex, car);
            GoToVIPPath();
        }

        public void GoToVIPPath()
        {
            EnterStatus(PeopleModel.eStatus.VIP_PATH);
        }
    }
}
