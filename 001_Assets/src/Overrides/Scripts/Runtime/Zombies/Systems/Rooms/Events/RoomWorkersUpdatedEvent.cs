using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using System.Collections.Generic;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// The <see cref="Character"/> instances that were assigned as workers in a
    /// <see cref="RoomModel"/> instance have changed.
    /// </summary>
    public class RoomWorkersUpdatedEvent : RoomEvent
    {
        /// <summary>
        /// Returns the workers that were assigned to the room.
        /// </summary>
        public IEnumerable<Character> Workers { get; private set; }

        /// <summary>
        /// The sequence is kept by reference, so later changes show up when handlers enumerate it.
        /// Each worker must have an AssignedRoom.
        /// </summary>
        public RoomWorkersUpdatedEvent(RoomModel room, IEnumerable<Character> workers): base(room)
        {
            this.Workers = workers;
        }
    }
}
