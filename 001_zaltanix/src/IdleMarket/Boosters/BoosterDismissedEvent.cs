using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Boosters
{
    /// <summary>
    /// A booster's offer was turned down or left to expire.
    /// </summary>
    public class BoosterDismissedEvent : IMessageBusEvent
    {
        public readonly BoosterType Type;

        public BoosterDismissedEvent(BoosterType type)
        {
            Type = type;
        }
    }
}
