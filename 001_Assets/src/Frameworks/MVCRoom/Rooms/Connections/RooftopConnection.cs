/*
 * Rooftop link that blocks until `IsUnlocked` is set. It starts locked, and its constructor tags
 * it as `EType.Roottop`.
 */
using Zaltanix.Zombies.Model.Rooms.Sectors;

namespace Zaltanix.Zombies.Model.Rooms.Connections
{
    public class RooftopConnection : Connection
    {
        public bool IsUnlocked;
        public RooftopConnection(string id, Connection.EPosition position) : base(id, position)
        {
            Type = EType.Roottop;
        }

        public override bool CanBeTraversed()
        {
            return this.IsUnlocked;
        }
    }
}
