using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Rooms;
using UnityEngine;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// An operation on an instance of a <see cref="RoomModel"/> failed.
    /// </summary>
    public class RoomOperationFailedEvent : RoomEvent
    {
        /// <summary>
        /// Returns the operation that failed. The exact format of the value is 
        /// <c>"<see cref="System.Type.FullName"/>.<see cref="MethodBase.Name"/>"</c>.
        /// </summary>
        public string Operation { get; private set; }

        /// <summary>
        /// Returns the error code that indicates why the operation failed.
        /// </summary>
        public int ErrorCode { get; private set; }

        public RoomOperationFailedEvent(RoomModel room, string operation, int errorCode) : base(room)
        {
            this.Operation = operation;
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Operation "Ns.RoomSystem.Build", template "kitchen" and code 3 give "Failed to perform
        /// operation Ns.RoomSystem.Build on kitchen with error 3". Room and its Template must be
        /// non-null.
        /// </summary>
        public string GenerateMessage()
        {
            return $"Failed to perform operation {this.Operation} on {this.Room.Template.id} with error {this.ErrorCode}";
        }
    }
}
