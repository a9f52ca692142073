/*
 * Binds the Inspector-assigned arena controller and arena rewards controller as single instances,
 * so other objects receive them by type through injection.
 */
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Arena;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIArenasInstaller : MonoInstaller
    {
#region Inspector

        public ArenaController arenaController;
        public ArenaRewardsController arenaRewardsController;

#endregion

        public override void InstallBindings()
        {
            Container.Bind<ArenaController>().FromInstance(arenaController).AsSingle();
            Container.Bind<ArenaRewardsController>().FromInstance(arenaRewardsController).AsSingle();
        }
    }
}
