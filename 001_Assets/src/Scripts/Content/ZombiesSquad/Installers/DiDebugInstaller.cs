/*
 * Registers the global-namespace Debug class as one shared instance, created as soon as the
 * container is built because of NonLazy.
 */
using Zaltanix.Zombies.Controllers;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DiDebugInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<global::Debug>().To<global::Debug>().AsSingle().NonLazy();
        }
    }
}
