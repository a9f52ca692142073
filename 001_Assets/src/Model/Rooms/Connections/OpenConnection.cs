/*
 * Open link that can always be traversed and is tagged `EType.Open`.
 */
namespace Zaltanix.Zombies.Model.Rooms.Connections
{
    public class OpenConnection : Connection
    {
        public OpenConnection(string id, Connection.EPosition position) : base(id, position)
        {
            Type = EType.Open;
        }

        public override bool CanBeTraversed()
        {
            return true;
        }
    }
}
