using Zaltanix.Messaging;
using zaltanix.buildings;

namespace Zaltanix.Core.Game.Base.Events
{
    /// <summary>
    /// Sent by BuildingsEventsDispatcher when a building is first seen in the warehouse.
    /// </summary>
    public class BuildingCreatedEvent : IMessageBusEvent
    {
        public Building building;
    }
}
