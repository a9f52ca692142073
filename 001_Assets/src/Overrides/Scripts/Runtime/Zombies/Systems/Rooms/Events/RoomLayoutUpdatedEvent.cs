using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// The <see cref="RoomLayout"/> of a <see cref="RoomModel"/> instance has been updated.
    /// </summary>
    public class RoomLayoutUpdatedEvent : RoomEvent
    {
        /// <summary>
        /// Carries only the room. Analytics reads its template id and current level.
        /// </summary>
        public RoomLayoutUpdatedEvent(RoomModel room) : base(room)
        {
        }
    }
}
