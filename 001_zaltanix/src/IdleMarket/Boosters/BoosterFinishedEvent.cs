using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Boosters
{
    /// <summary>
    /// A booster's boost has ended.
    /// </summary>
    public class BoosterFinishedEvent : IMessageBusEvent
    {
        public readonly BoosterType Type;

        public BoosterFinishedEvent(BoosterType type)
        {
            Type = type;
        }
    }
}
