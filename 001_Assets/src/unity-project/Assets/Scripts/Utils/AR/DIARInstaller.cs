/*
 * Binds IAREngine to a single IOSARKitEngine, which fills ARManager's injected engine field.
 */
using UnityEngine;
using Zenject;

namespace zaltanix.ar
{
    public class DIARInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IAREngine>().To<IOSARKitEngine>().AsSingle();
        }
    }
}
