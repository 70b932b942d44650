/*
 * Message-bus event reporting a money change: DeltaAmount is the amount added and TotalAmount the
 * total given with it, both fixed at construction.
 */
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class MoneyAddedEvent : IMessageBusEvent
    {
        public readonly double DeltaAmount;
        public readonly double TotalAmount;

        public MoneyAddedEvent(double deltaAmount, double totalAmount)
        {
            DeltaAmount = deltaAmount;
            TotalAmount = totalAmount;
        }
    }
}
