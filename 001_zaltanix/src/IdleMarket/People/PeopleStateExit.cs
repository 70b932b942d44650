/*
 * Walks the person out; once the view reports arrival, it notifies their car, if any, and asks the
 * people system to delete them.
 */
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.People
{
    class PeopleStateExit : PeopleStateBase
    {
        private PeopleSystem _peopleSystem;
        private bool readyToDelete;

        public PeopleStateExit(PeopleModel model, PeopleView view, MarketSystem market, PeopleSystem peopleSystem) : base(model, view, market)
        {
            _peopleSystem = peopleSystem;
        }

        public override void Enter()
        {
            readyToDelete = false;
            _view.ExitMarket();
        }

        public override void Tick(float deltaTime)
        {
            // readyToDelete makes the deletion request happen once, even though Tick keeps running
            // until the people system switches the person to NONE; the actual removal waits for
            // ProcessDeletedPeople.
            if (_view.hasArrivedToZone && !readyToDelete)
            {
                if(_model.car != null)
                {
                    _model.car.OnePeopleReturned();
                }
                
                readyToDelete = true;
                _peopleSystem.DeletePeople(_model.id);
            }
        }
    }
}
