/*
 * Message-bus event carrying the new parking marketing level in a read-only integer field.
 */
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class ParkingMarketingUpgradedEvent : IMessageBusEvent
    {
        public readonly int Level;

        public ParkingMarketingUpgradedEvent(int level)
        {
            Level = level;
        }
    }
}
