/*
 * A people state whose enter, exit and tick hooks are all empty, leaving the person idle while it
 * is current.
 */
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.People
{
    class PeopleStateParking : PeopleStateBase
    {
        public PeopleStateParking(PeopleModel model, PeopleView view, MarketSystem marketSystem) : base(model, view, marketSystem)
        {
        }

        public override void Enter()
        {
        }

        public override void Exit()
        {
        }

        public override void Tick(float deltaTime)
        {
        }
    }
}
