/*
 * Room subclass created for the "machinegun_room" template id; it adds no members and forwards
 * both constructors to RoomModel.
 */
using Zaltanix.Zombies.Model.Resources.Ressources;

namespace Zaltanix.Zombies.Model.Rooms
{
	public class MachineGunRoom : RoomModel
    {
        public MachineGunRoom(RoomStaticModel template, RoomDynamicModel data) : base(template, data)
        {
        }

        public MachineGunRoom(MachineGunRoom room) : base(room)
        {
        }

	}
}
