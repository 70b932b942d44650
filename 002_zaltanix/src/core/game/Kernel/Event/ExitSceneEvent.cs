using Zaltanix.Messaging;

namespace Zaltanix.Core.Game.Kernel.Event
{
    /// <summary>
    /// Message bus event for a scene being left; assets provided for that scene are released.
    /// </summary>
    public struct ExitSceneEvent : IMessageBusEvent
    {
    }
}
