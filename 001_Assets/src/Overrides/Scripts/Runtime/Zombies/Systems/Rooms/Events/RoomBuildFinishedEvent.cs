using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// The build of a <see cref="RoomModel"/> instance is complete.
    /// </summary>
    public class RoomBuildFinishedEvent : RoomEvent
    {
        /// <summary>
        /// Returns the level the building has progressed to.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Level is the level reached. Analytics sends it without any cost attached.
        /// </summary>
        public RoomBuildFinishedEvent(RoomModel room, int level): base(room)
        {
            this.Level = level;
        }
    }
}
