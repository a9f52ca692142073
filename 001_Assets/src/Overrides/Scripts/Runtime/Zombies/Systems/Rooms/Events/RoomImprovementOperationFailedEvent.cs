using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// An operation on an instance of a <see cref="RoomImprovement"/> failed.
    /// </summary>
    public class RoomImprovementOperationFailedEvent : RoomImprovementEvent
    {
        /// <summary>
        /// Returns the error code that indicates why the operation failed.
        /// </summary>
        public int ErrorCode { get; private set; }

        /// <summary>
        /// Stores the room, improvement and error code as given, with no check on the code's range.
        /// </summary>
        public RoomImprovementOperationFailedEvent(RoomModel room, RoomImprovement improvement, int errorCode)
            : base(room, improvement)
        {
            this.ErrorCode = errorCode;
        }
    }
}
