using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using System.Collections.Generic;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// The <see cref="Character"/> instances that were assigned as fighters in a
    /// <see cref="RoomModel"/> instance have changed.
    /// </summary>
    public class RoomFightersUpdatedEvent : RoomEvent
    {
        /// <summary>
        /// Returns the fighters that were assigned to the room.
        /// </summary>
        public IEnumerable<Character> Fighters { get; private set; }

        /// <summary>
        /// The sequence is stored by reference, not copied, so handlers see its state when they
        /// enumerate it. Each fighter needs an AssignedRoom.
        /// </summary>
        public RoomFightersUpdatedEvent(RoomModel room, IEnumerable<Character> fighters): base(room)
        {
            this.Fighters = fighters;
        }
    }
}
