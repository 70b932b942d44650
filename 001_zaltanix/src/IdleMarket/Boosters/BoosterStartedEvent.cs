using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Boosters
{
    /// <summary>
    /// A booster's offer was accepted and the boost began.
    /// </summary>
    public class BoosterStartedEvent : IMessageBusEvent
    {
        public readonly BoosterType Type;

        public BoosterStartedEvent(BoosterType type)
        {
            Type = type;
        }
    }
}
