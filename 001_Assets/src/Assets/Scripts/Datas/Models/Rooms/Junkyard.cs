/*
 * Room subclass made for the "junkyard" template id; it adds no members and forwards both
 * constructors to RoomModel.
 */
using Zaltanix.Zombies.Model.Resources.Ressources;

namespace Zaltanix.Zombies.Model.Rooms
{
    public class Junkyard : RoomModel
    {
        public Junkyard(RoomStaticModel template, RoomDynamicModel data) : base(template, data)
        {
        }

        public Junkyard(Junkyard r) : base(r)
        {
        }
    }
}
