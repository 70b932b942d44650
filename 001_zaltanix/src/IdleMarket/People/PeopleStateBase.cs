/*
 * Default people state whose hooks do nothing; the controller calls Enter on switch-in, Tick every
 * frame while the state is current, and Exit on switch-out.
 */
using Zaltanix.IdleMarket.Market;
using UnityEngine;

namespace Zaltanix.IdleMarket.People
{
    class PeopleStateBase
    {
        protected MarketSystem _marketSystem;
        protected PeopleModel _model;
        protected PeopleView _view;

        public PeopleStateBase(PeopleModel model, PeopleView view, MarketSystem marketSystem)
        {
            _marketSystem = marketSystem;
            _model = model;
            _view = view;
        }

        public virtual void Enter()
        {

        }

        public virtual void Tick(float deltaTime)
        {

        }

        public virtual void Exit()
        {

        }
    }
}
