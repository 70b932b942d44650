/*
 * Moves a person to their slot in the checkout queue, as given by the checkout controller stored
 * on the model.
 */
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.People
{
    class PeopleStateCheckout : PeopleStateBase
    {
        public PeopleStateCheckout(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            // Needs _model.checkoutController set first, which PeopleController.EnterCheckout does
            // before switching here.
            _model.targetPosition = _model.checkoutController.GetPositionInQueue(_model.id);
            _view.MoveToTargetPosition();
        }

        public override void Exit()
        {
            base.Exit();
        }
    }
}
