/*
 * Data-free event that CheckoutController publishes when serving a person begins.
 */
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class PeopleCheckoutStartedEvent : IMessageBusEvent
    {
    }
}
