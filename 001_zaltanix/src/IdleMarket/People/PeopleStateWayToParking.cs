/*
 * Walks a person to the market's exit transform and tells the market system they left once they
 * get there.
 */
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.People
{
    class PeopleStateWayToParking : PeopleStateBase
    {
        bool informed;
        float timeToWait;

        public PeopleStateWayToParking(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            timeToWait = 1f;
            informed = false;
            _model.targetPosition = _marketSystem.GetExitTransform().position;
            _view.MoveToTargetPosition();
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            // Same one-shot rule as the checkout walk: at most one ExitMarket call per entry, and
            // none within one second of Enter.
            if (timeToWait <= 0 && _view.TargetReached && !informed)
            {
                informed = true;
                _marketSystem.ExitMarket(_model.id);
            }

            timeToWait -= deltaTime;
        }
    }
}
