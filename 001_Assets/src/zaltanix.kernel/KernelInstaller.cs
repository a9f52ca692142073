using Zaltanix.Messaging;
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
        }
    }
}
