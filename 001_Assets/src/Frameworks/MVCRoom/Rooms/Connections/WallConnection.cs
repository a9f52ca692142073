/*
 * Wall side of a sector that can be crossed only after `IsBreached` is set, which starts false.
 */
namespace Zaltanix.Zombies.Model.Rooms.Connections
{
    public class WallConnection : Connection
    {
        public bool IsBreached;
        public WallConnection(string id, Connection.EPosition position) : base(id, position)
        {
            Type = EType.Wall;
        }

        public override bool CanBeTraversed()
        {
            return IsBreached;
        }
    }
}
