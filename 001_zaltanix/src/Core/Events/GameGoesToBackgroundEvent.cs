using Zaltanix.Messaging;

namespace Game.Scripts.Events
{
    /// <summary>
    /// Global bus event: the application goes to the background (paused).
    /// </summary>
    public class GameGoesToBackgroundEvent : IMessageBusEvent
    {
    }
}
