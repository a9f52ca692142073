using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// A <see cref="RoomModel"/> instance has started to be built.
    /// </summary>
    public class RoomBuildStartedEvent : RoomEvent
    {
        /// <summary>
        /// Returns the next level the building is going to progress to.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Level is the target level, used to look up both build cost slots for the spent-resource
        /// analytics.
        /// </summary>
        public RoomBuildStartedEvent(RoomModel room, int level) : base(room)
        {
            this.Level = level;
        }
    }
}
