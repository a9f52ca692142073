using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// The <see cref="RoomModel"/> instance has collected resource.
    /// </summary>
    public class RoomResourcesCollectedEvent : RoomEvent
    {
        /// <summary>
        /// Returns the ID of the resource that has been collected.
        /// </summary>
        public string ResourceId { get; private set; }

        /// <summary>
        /// Returns the amount of resource that has been collected.
        /// </summary>
        public int Amount { get; private set; }

        /// <summary>
        /// Analytics records this as a source. A null, empty or "none" id, or a zero amount, yields
        /// only the design event.
        /// </summary>
        public RoomResourcesCollectedEvent(RoomModel room, string resourceId, int amount): base(room)
        {
            this.ResourceId = resourceId;
            this.Amount = amount;
        }
    }
}
