/*
 * Message-bus event carrying the market's evolution level as a read-only integer.
 */
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class MarketEvolvedEvent : IMessageBusEvent
    {
        public readonly int evolution;

        public MarketEvolvedEvent(int evolution)
        {
            this.evolution = evolution;
        }
    }
}
