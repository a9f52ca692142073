using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.coreserver.controllers;
using Zenject;

namespace zaltanix.coreserver
{
    public class CoreServerInstaller : MonoInstaller
    {
        public CoreServerSettings settings = new CoreServerSettings();

        public override void InstallBindings()
        {
            Container.Bind<CoreServerSettings>().FromInstance(settings);
            Container.BindAllInterfacesAndSelf<ServerTimeController>().To<ServerTimeController>().AsSingle().NonLazy();
            Container.Bind<CallFactory>().AsSingle();
            Container.Bind<CallUserRegister>().AsTransient();
        }
    }
}
