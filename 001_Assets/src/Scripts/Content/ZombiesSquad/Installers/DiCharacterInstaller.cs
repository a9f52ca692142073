/*
 * Registers CharacterSystem as one shared instance, reachable as itself and through every
 * interface it implements.
 */
using Zaltanix.Zombies.Systems;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DiCharacterInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<CharacterSystem>().To<CharacterSystem>().AsSingle();
        }
    }
}
