/*
 * Room subclass created for the "headquarters" template id; it adds no members and forwards both
 * constructors to RoomModel.
 */
using Zaltanix.Zombies.Model.Resources.Ressources;
using Zaltanix.Zombies.Model.Rooms.Improvements;

namespace Zaltanix.Zombies.Model.Rooms
{
    public class Headquarters : RoomModel
    {
        public Headquarters(RoomStaticModel template, RoomDynamicModel data) : base(template, data)
        {
        }

        public Headquarters(Headquarters room) : base(room)
        {
        }

    }
}
