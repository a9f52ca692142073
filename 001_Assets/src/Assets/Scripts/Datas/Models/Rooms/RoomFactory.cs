/*
 * Builds the runtime RoomModel for a room by pairing its static template with its saved state, and
 * chooses the subclass from the template id. It implements Zenject's two-argument IFactory, so
 * container factory calls can go through it; RoomCopyFactory keys on the same ids when it
 * duplicates rooms.
 */
using Zaltanix.Core.Game.FileSystem;
using Zaltanix.Zombies.Model.Rooms;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms
{
  public class RoomFactory : IFactory<RoomStaticModel, RoomDynamicModel, RoomModel>
  {
    public RoomModel Create(RoomStaticModel template, RoomDynamicModel data)
    {
      // Matching is exact and case-sensitive. Any id not listed, including an unknown one, yields
      // a plain RoomModel rather than an error. A null template throws before any case is tried.
      switch (template.id) {
        case "junkyard":
          return new Junkyard(template, data);
        case "stairs":
          return new Stairs(template, data);
        case "warehouse":
          return new Warehouse(template, data);
        case "fakeWarehouse":
          return new FakeWarehouse(template, data);
        case "orchard":
          return new Orchard(template, data);
        case "exterior_wall":
          return new ExteriorWall(template, data);
        case "headquarters":
          return new Headquarters(template, data);
        case "cannon_room":
          return new CannonRoom(template, data);
        case "machinegun_room":
          return new MachineGunRoom(template, data); 
		case "splash_room":
          return new SplashRoom(template, data);
        case "flame_room":
          return new FlameRoom(template, data);
        case "invisible":
          return new InvisibleRoomModel(template, data);
        // All three supermarket variants share the one Supermarket class.
        case "supermarket_a":
				case "supermarket_b":
				case "supermarket_c":
					return new Supermarket(template, data);
        default:
          return new RoomModel(template, data);
      }
    }
	}
}
