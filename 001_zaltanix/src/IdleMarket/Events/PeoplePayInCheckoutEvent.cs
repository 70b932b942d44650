/*
 * Message-bus event that CheckoutController publishes after serving someone. It carries both that
 * PeopleController and the desk that served them; the private setters fix both at construction.
 */
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.People;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class PeoplePayInCheckoutEvent : IMessageBusEvent
    {
        public PeopleController People { get; private set; }
        public CheckoutController Checkout { get; private set; }

        public PeoplePayInCheckoutEvent(PeopleController peopleController, CheckoutController checkout)
        {
            People = peopleController;
            Checkout = checkout;
        }
    }
}
