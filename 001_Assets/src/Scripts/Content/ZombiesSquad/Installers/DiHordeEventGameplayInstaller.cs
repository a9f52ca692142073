/*
 * Binds the scene's horde event controller and enemy spawner, both set in the Inspector, so they
 * and all their interfaces resolve to these exact objects.
 */
using Zaltanix.Zombies.Controllers.Events;
using Zaltanix.Zombies.Systems.HordeEvent;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DiHordeEventGameplayInstaller : MonoInstaller
    {
        [SerializeField]
        private HordeEventController _controller;
        [SerializeField]
        private HordeEventEnemySpawner _enemySpawner;
        
        public override void InstallBindings()
        {
            // Injections receive the serialized references, not newly created components.
            Container.BindAllInterfacesAndSelf<HordeEventController>().To<HordeEventController>().FromInstance(_controller).AsSingle();
            Container.BindAllInterfacesAndSelf<HordeEventEnemySpawner>().To<HordeEventEnemySpawner>().FromInstance(_enemySpawner).AsSingle();
        }
    }
}
