/*
 * Registers enemy services: IEnemyProvider resolves to one shared EnemySystem, enemies come from a
 * factory taking a dynamic model, and CallRefreshEnemies is built fresh on every request.
 */
using Zaltanix.Zombies.Calls.Enemies;
using Zaltanix.Zombies.Model.Enemies;
using Zaltanix.Zombies.Systems;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DiEnemyProviderInstaller : MonoInstaller
    {
        [SerializeField]
        private bool _forceEnemy;
        public override void InstallBindings()
        {
            Container.Bind<CallRefreshEnemies>();
            Container.BindFactory<EnemyDynamicModel, Enemy, Enemy.Factory>();

            Container.Bind<IEnemyProvider>().To<EnemySystem>().AsSingle();
        }
    }
}
