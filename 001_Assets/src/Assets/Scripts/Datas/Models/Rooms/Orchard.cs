/*
 * Room subclass made for the "orchard" template id; it adds no members and forwards both
 * constructors to RoomModel.
 */
using Zaltanix.Zombies.Model.Resources.Ressources;

namespace Zaltanix.Zombies.Model.Rooms
{
    public class Orchard : RoomModel
    {
        public Orchard(RoomStaticModel template, RoomDynamicModel data) : base(template, data)
        {
        }

        public Orchard(Orchard r) : base(r)
        {
        }
    }
}
