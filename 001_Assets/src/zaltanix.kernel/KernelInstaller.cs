using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Messaging;
using zaltanix.json;
using Zenject;

namespace zaltanix.kernel
{
    public class KernelInstaller : MonoInstaller
    {
        public Kernel kernel;

        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<MessageBus>().To<MessageBus>().AsSingle();
            Container.Bind<Kernel>().FromInstance(kernel);
            Container.BindAllInterfacesAndSelf<JsonSystem>().To<JsonSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<AssertionSystem>().To<AssertionSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<GameAnalyticsProvider>().To<GameAnalyticsProvider>().AsSingle();
            Container.BindAllInterfacesAndSelf<AssetProvider>().To<AssetProvider>().AsSingle();
        }
    }
}
