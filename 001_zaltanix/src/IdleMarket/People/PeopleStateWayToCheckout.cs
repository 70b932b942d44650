/*
 * Walks a person to a random checkout waiting spot and adds them to the checkout queue once they
 * arrive.
 */
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.People
{
    class PeopleStateWayToCheckout : PeopleStateBase
    {
        bool informed;
        float timeToWait;

        public PeopleStateWayToCheckout(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            timeToWait = 1f;
            informed = false;
            _model.targetPosition = _marketSystem.GetRandomCheckoutWaitingPosition();
            _view.MoveToTargetPosition();
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            // Reports once, and not before one second after Enter, even if the view reports
            // arrival sooner; the timer keeps counting below zero.
            if (timeToWait <= 0 && _view.TargetReached && !informed)
            {
                informed = true;
                _marketSystem.AddToCheckoutQueue(_model.id);
            }

            timeToWait -= deltaTime;
        }
    }
}
