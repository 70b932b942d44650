namespace Zaltanix.Core.Analytics.Events
{
    /// <summary>
    /// Base of the game's own analytics events.
    /// </summary>
    public abstract class GameEvent : IEvent
    {
    }
}
