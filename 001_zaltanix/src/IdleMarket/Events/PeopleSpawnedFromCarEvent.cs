/*
 * Message-bus event that CarController publishes as each passenger leaves a parked car. It carries
 * the person and the car, both set only in the constructor.
 */
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.People;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class PeopleSpawnedFromCarEvent : IMessageBusEvent
    {
        public PeopleController People { get; private set; }

        public CarController Car { get; private set; }

        public PeopleSpawnedFromCarEvent(PeopleController people, CarController car)
        {
            People = people;
            Car = car;
        }
    }
}
