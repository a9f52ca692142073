/*
 * Base for room events that also name an improvement: the room goes to the room event base, the
 * improvement stays here.
 */
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    public abstract class RoomImprovementEvent : RoomEvent
    {
        public RoomImprovement Improvement { get; private set; }

        protected RoomImprovementEvent(RoomModel room, RoomImprovement improvement)
            : base(room)
        {
            this.Improvement = improvement;
        }
    }
}
