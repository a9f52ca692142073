/*
 * Registers the scene's animal and laser controllers as single instances and lets the container
 * build single PurrController and TestMvcInjectedSystem instances; views receive these through
 * their [Inject] members.
 */
using Zenject;

namespace Zaltanix.Test.MVC
{
    public class DIAnimalsInstaller : MonoInstaller
    {
        public AnimalsController AnimalsController;
        public LaserController LaserController;

        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<LaserController>().To<LaserController>().FromInstance(LaserController).AsSingle();
            Container.BindAllInterfacesAndSelf<AnimalsController>().To<AnimalsController>().FromInstance(AnimalsController).AsSingle();
            Container.BindAllInterfacesAndSelf<PurrController>().To<PurrController>().AsSingle();
            // Binding all interfaces includes IInitializable, so Zenject calls Initialize on this
            // system at startup.
            Container.BindAllInterfacesAndSelf<TestMvcInjectedSystem>().To<TestMvcInjectedSystem>().AsSingle();
        }
    }
}
