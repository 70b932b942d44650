/*
 * Brings a person to an employee's spot and calls CustomerArrived on that employee once per entry,
 * either immediately or on arrival.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.People
{
    class PeopleStateWayToEmployee : PeopleStateBase
    {
        private bool _informedZone;

        public PeopleStateWayToEmployee(PeopleModel model, PeopleView view, Market.MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            _informedZone = false;
            // A person already on the spot, such as one teleported there by SetOnEmployee, is
            // reported at once without a move.
            if (_view.IsInTargetPosition)
            {
                Debug.Log(_view.VisualObject + " already arrived!");
                InformArrived();
            }
            else
            {
                _view.MoveToTargetPosition();
            }
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            // _informedZone stops repeat reports while TargetReached stays true.
            if (_view.TargetReached && !_informedZone)
            {
                InformArrived();
            }
        }

        private void InformArrived()
        {
            _model.targetEmployee.CustomerArrived();
            _informedZone = true;
        }
    }
}
