using Zaltanix.IdleMarket.Market;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Saves
{
    /// <summary>
    /// Sent when a new market model is made (a new game, or the market after evolving).
    /// </summary>
    public class SaveModelCreatedEvent : IMessageBusEvent
    {
        public MarketModel model;

        public SaveModelCreatedEvent(MarketModel model)
        {
            this.model = model;
        }
    }
}
