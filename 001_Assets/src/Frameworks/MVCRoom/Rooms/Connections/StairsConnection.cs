/*
 * Stairs link that can always be traversed and is tagged `EType.Stairs`.
 */
namespace Zaltanix.Zombies.Model.Rooms.Connections
{
    public class StairsConnection : Connection
    {
        public StairsConnection(string id, Connection.EPosition position) : base(id, position)
        {
            Type = EType.Stairs;
        }

        public override bool CanBeTraversed()
        {
            return true;
        }
    }
}
