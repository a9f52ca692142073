/*
 * Registers the room analytics handler and room system as Zenject singletons under all their
 * interfaces; NonLazy builds the handler at startup.
 */
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Systems.Rooms.Analytics;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
	public class DiRoomSystemInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container.BindAllInterfacesAndSelf<RoomAnalyticsHandler>().To<RoomAnalyticsHandler>().AsSingle().NonLazy();
			Container.BindAllInterfacesAndSelf<RoomSystem>().To<RoomSystem>().AsSingle();
		}
	}
}
