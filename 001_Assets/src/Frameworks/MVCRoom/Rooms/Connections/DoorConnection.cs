/*
 * Door side of a sector that can be crossed once it is open or broken. Both flags start false, so
 * a newly created door blocks movement.
 */
namespace Zaltanix.Zombies.Model.Rooms.Connections
{
    public class DoorConnection : Connection
    {
        public bool IsOpen;
        public bool IsBroken;
        public DoorConnection(string id, Connection.EPosition position) : base(id, position)
        {
            Type = EType.Door;
        }

        public override bool CanBeTraversed()
        {
            return IsOpen || IsBroken;
        }
    }
}
