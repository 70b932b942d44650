/*
 * Message-bus event with no data; subscribers react to its type alone.
 */
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class GameStartedEvent : IMessageBusEvent
    {
    }
}
