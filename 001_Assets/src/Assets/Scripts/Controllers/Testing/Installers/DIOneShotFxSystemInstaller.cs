/*
 * Registers the serialized OneShotFXSystem under its own type and every interface it implements,
 * and AsSingle makes all of them resolve to that one scene instance.
 */
using Zaltanix.Zombies.Systems;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIOneShotFxSystemInstaller : MonoInstaller
    {
        [SerializeField] private OneShotFXSystem _oneShotFxSystem;
        
        public override void InstallBindings() {
            Container.BindAllInterfacesAndSelf<OneShotFXSystem>()
                .To<OneShotFXSystem>()
                .FromInstance(_oneShotFxSystem)
                .AsSingle();
        }
    }
}
