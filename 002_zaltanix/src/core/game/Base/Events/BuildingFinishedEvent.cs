using Zaltanix.Messaging;
using zaltanix.buildings;

namespace Zaltanix.Core.Game.Base.Events
{
    /// <summary>
    /// Sent by BuildingsEventsDispatcher when a building is done with its construction.
    /// </summary>
    public class BuildingFinishedEvent : IMessageBusEvent
    {
        public Building building;
    }
}
