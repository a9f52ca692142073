using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Systems.Rooms.Events
{
    /// <summary>
    /// Notifies that an event related to an instance of a <see cref="RoomModel"/> has happened.
    /// </summary>
    /// <seealso cref="IMessageBusEvent" />
    public abstract class RoomEvent : IMessageBusEvent
    {
        /// <summary>
        /// May be null. The fighters and workers analytics skip such events; the other handlers
        /// read it directly.
        /// </summary>
        public RoomModel Room { get; private set; }

        protected RoomEvent(RoomModel room)
        {
            this.Room = room;
        }
    }
}
