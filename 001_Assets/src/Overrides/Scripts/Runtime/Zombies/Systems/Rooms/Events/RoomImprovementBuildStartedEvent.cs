using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// A <see cref="RoomImprovement"/> instance has started to be built.
    /// </summary>
    public class RoomImprovementBuildStartedEvent : RoomImprovementEvent
    {
        /// <summary>
        /// Returns the next level the improvement is going to have.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Level is the level being built toward. Analytics passes it to the improvement's cost and
        /// resource lookups.
        /// </summary>
        public RoomImprovementBuildStartedEvent(RoomModel room, RoomImprovement improvement, int level)
            : base(room, improvement)
        {
            this.Level = level;
        }
    }
}
