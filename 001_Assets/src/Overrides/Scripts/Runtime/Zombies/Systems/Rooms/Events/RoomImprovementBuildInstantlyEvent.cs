using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// A <see cref="RoomImprovement"/> instance has been built instantly.
    /// </summary>
    public class RoomImprovementBuildInstantlyEvent : RoomImprovementEvent
    {
        /// <summary>
        /// Returns the level of the improvement that was built.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Both room and improvement reach the base. Analytics uses only the improvement and this
        /// level to price the premium spend.
        /// </summary>
        public RoomImprovementBuildInstantlyEvent(RoomModel room, RoomImprovement improvement, int level)
            : base(room, improvement)
        {
            this.Level = level;
        }
    }
}
