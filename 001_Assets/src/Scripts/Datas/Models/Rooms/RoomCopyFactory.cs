/*
 * Duplicates an existing room through the subclass's own copy constructor, choosing the class from
 * the room's template id with the same id list RoomFactory uses. It implements Zenject's
 * one-argument IFactory, taking a RoomModel and returning a new one.
 */
using Zaltanix.Core.Game.FileSystem;
using Zaltanix.Zombies.Model.Rooms;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms
{
  public class RoomCopyFactory : IFactory<RoomModel, RoomModel>
  {
		public RoomModel Create(RoomModel room)
    {
      // Each branch casts with as, which yields null if the runtime type differs from the class
      // the id names, and that null is passed on to the constructor.
      switch (room.Template.id) {
        case "junkyard":
          return new Junkyard(room as Junkyard);
        case "stairs":
          return new Stairs(room as Stairs);
        case "warehouse":
          return new Warehouse(room as Warehouse);
        case "fakeWarehouse":
					return new FakeWarehouse(room as FakeWarehouse);
        case "orchard":
          return new Orchard(room as Orchard);
        case "exterior_wall":
          return new ExteriorWall(room as ExteriorWall);
        case "headquarters":
          return new Headquarters(room as Headquarters);
        case "cannon_room":
          return new CannonRoom(room as CannonRoom);
        case "machinegun_room":
          return new MachineGunRoom(room as MachineGunRoom);
        case "splash_room":
          return new SplashRoom(room as SplashRoom);
        case "flame_room":
          return new FlameRoom(room as FlameRoom);
        case "invisible":
          return new InvisibleRoomModel(room as InvisibleRoomModel);
        case "supermarket_a":
        case "supermarket_b":
        case "supermarket_c":
          return new Supermarket(room as Supermarket);
        // Unlike RoomFactory, an unknown id returns null here instead of a plain RoomModel copy.
        default:
          return null;
      }
    }
	}
}
