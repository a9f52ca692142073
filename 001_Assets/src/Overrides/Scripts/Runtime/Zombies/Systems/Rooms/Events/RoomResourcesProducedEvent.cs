using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// As time passes on an instance of <see cref="RoomModel"/>, it has produced resources.
    /// </summary>
    public class RoomResourcesProducedEvent : RoomEvent
    {
        /// <summary>
        /// Returns the ID of the resource that has been produced.
        /// </summary>
        public string ResourceId { get; private set; }

        /// <summary>
        /// Returns the amount of resources that have been produced.
        /// </summary>
        public int Amount { get; private set; }

        /// <summary>
        /// Amount is stored as given, with no check on its sign or on zero.
        /// </summary>
        public RoomResourcesProducedEvent(RoomModel room, string resourceId, int amount): base(room)
        {
            this.ResourceId = resourceId;
            this.Amount = amount;
        }
    }
}
