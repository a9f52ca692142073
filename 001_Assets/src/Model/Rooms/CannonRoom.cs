/*
 * Room subtype that adds nothing beyond `RoomModel`'s template/data constructor and copy
 * constructor.
 */
namespace Zaltanix.Zombies.Model.Rooms
{
    public class CannonRoom : RoomModel
    {
        public CannonRoom(RoomStaticModel template, RoomDynamicModel data) : base(template, data)
        {
        }

        public CannonRoom(CannonRoom room) : base(room)
        {
        }
    }
}
