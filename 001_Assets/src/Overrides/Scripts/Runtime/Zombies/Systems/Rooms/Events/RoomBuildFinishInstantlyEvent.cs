using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// The build of a <see cref="RoomModel"/> instance has finishd instantly.
    /// </summary>
    public class RoomBuildFinishInstantlyEvent : RoomEvent
    {
        /// <summary>
        /// Returns the level the building is going to progress to.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// The remaining build time when the build was finished. Analytics recomputes this from the
        /// room system instead of reading it here.
        /// </summary>
        public int RemainingTime { get; private set; }

        public RoomBuildFinishInstantlyEvent(RoomModel room, int level, int remainigTime): base(room)
        {
            this.Level = level;
            this.RemainingTime = remainigTime;
        }
    }
}
