using Zaltanix.Messaging;

namespace Game.Scripts.Events
{
    /// <summary>
    /// Global bus event: the application comes back from the background.
    /// </summary>
    public class GameReturnsFromBackgroundEvent : IMessageBusEvent
    {
    }
}
