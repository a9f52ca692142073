/*
 * Binds the input handler and states controller to Zenject. Only the controller is a shared single
 * instance; input handlers are transient.
 */
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Utils.Input;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
	public class DiStatesControllerInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container.BindAllInterfacesAndSelf<InputHandler>().To<InputHandler>();
			Container.BindAllInterfacesAndSelf<StatesController>().To<StatesController>().AsSingle();
		}
	}
}
