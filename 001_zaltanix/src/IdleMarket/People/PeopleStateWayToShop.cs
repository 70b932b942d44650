/*
 * Walks a person to the shop queue position already stored on the model and flags arrival for the
 * controller to poll.
 */
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.People
{
    class PeopleStateWayToShop : PeopleStateBase
    {
        /// <summary>
        /// Read by PeopleController.IsArrivedToShopQueue; reset to false on every Enter.
        /// </summary>
        public bool informedZone;

        public PeopleStateWayToShop(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            informedZone = false;
            _view.MoveToTargetPosition();
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            if (_view.TargetReached && !informedZone)
            {
                informedZone = true;
            }
        }
    }
}
