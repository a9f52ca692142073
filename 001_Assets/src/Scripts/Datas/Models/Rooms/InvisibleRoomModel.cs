/*
 * Room subclass made for the "invisible" template id; both constructors forward unchanged to
 * RoomModel.
 */
namespace Zaltanix.Zombies.Model.Rooms
{
    public class InvisibleRoomModel : RoomModel
    {
        public InvisibleRoomModel(InvisibleRoomModel r) : base(r)
        {
        }

        public InvisibleRoomModel(RoomStaticModel template, RoomDynamicModel data) : base(template, data)
        {
        }
    }
}
