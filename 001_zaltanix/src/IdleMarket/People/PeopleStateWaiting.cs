/*
 * Keeps a person wandering between random waiting positions and asks the market system to force
 * them out once their stay runs past the time limit.
 */
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.People
{
    class PeopleStateWaiting : PeopleStateBase
    {
        private float waitingTime;

        public PeopleStateWaiting(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market) { }

        public override void Enter()
        {
            _model.targetPosition = _marketSystem.GetRandomWaitingPosition();
            _view.MoveToTargetPosition();
            waitingTime = 0;
        }

        public override void Exit()
        {
            // Resetting the extra time makes a bonus set through SetExtraTimeInWaitingZone apply
            // to a single stay.
            _model.extraTimeForNextWaitInZone = 0;
            _view.CancelPersonAnimation();
        }

        public override void Tick(float deltaTime)
        {
            waitingTime += deltaTime;
            // For example, with a limit of 10 and extra time 5, the exit request fires on the
            // first tick after 15 seconds, and again on each later tick while this state stays
            // current.
            if (waitingTime > MarketConfigurationStaticModel.maxTimeInWaitingZone + _model.extraTimeForNextWaitInZone)
            {
                _marketSystem.ForceExitWaitingZone(_model.id);
            }

            if (_view.TargetReached)
            {
                _model.targetPosition = _marketSystem.GetRandomWaitingPosition();
                _view.MoveToTargetPosition();
            }
        }
    }
}
