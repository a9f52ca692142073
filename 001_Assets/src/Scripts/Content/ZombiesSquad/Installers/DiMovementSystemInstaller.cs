/*
 * Registers the movement and path systems as single shared instances and gives each one its scene
 * dependency.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Input;

namespace Zaltanix.Zombies.Installers
{
    public class DiMovementSystemInstaller : MonoInstaller
    {
        [SerializeField]
        private Transform _seekerContainer;
        
        [SerializeField] private MouseToGrid _grid;

        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<MovementSystem>().To<MovementSystem>().AsSingle();
            // WhenInjectedInto limits these bindings: only MovementSystem receives this
            // MouseToGrid, and only PathSystem receives this seeker container Transform.
            Container.Bind<MouseToGrid>().FromInstance(_grid).WhenInjectedInto<MovementSystem>();
            Container.BindAllInterfacesAndSelf<PathSystem>().To<PathSystem>().AsSingle();
            Container.Bind<Transform>().FromInstance(_seekerContainer).WhenInjectedInto<PathSystem>();
        }
    }
}
