/*
 * Pooled controller pairing StairsConnection models with StairsConnectionView;
 * ConnectionController hands it to each connection view it provides.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Zombies.Views.Rooms.Connections;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Rooms.Connections {
	public class StairsConnectionController : PooledController<StairsConnection, StairsConnectionView> {
	}
}
