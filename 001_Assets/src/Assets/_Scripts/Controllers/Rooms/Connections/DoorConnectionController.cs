/*
 * Pooled controller pairing DoorConnection models with DoorConnectionView; ConnectionController
 * passes it to each connection view.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Zombies.Views.Rooms.Connections;

namespace Zaltanix.Zombies.Controllers.Rooms.Connections {
	public class DoorConnectionController : PooledController<DoorConnection, DoorConnectionView> {
	}
}
