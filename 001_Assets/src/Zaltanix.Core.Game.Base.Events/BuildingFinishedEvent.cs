using zaltanix.buildings;
using Zaltanix.Messaging;

namespace Zaltanix.Core.Game.Base.Events
{
    public class BuildingFinishedEvent : IMessageBusEvent
    {
        public readonly Building building;

        public BuildingFinishedEvent(Building building)
        {
            this.building = building;
        }
    }
}
