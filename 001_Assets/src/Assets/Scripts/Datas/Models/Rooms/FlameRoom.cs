/*
 * Room type built for the "flame_room" template id; both constructors just forward to RoomModel.
 */
namespace Zaltanix.Zombies.Model.Rooms
{
    public class FlameRoom : RoomModel
    {
        public FlameRoom(FlameRoom r) : base(r)
        {
        }

        public FlameRoom(RoomStaticModel template, RoomDynamicModel data) : base(template, data)
        {
        }
    }
}
