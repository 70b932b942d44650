/*
 * Data-free event that CheckoutController publishes after serving each person.
 */
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class PeopleCheckoutFinishedEvent : IMessageBusEvent
    {
    }
}
