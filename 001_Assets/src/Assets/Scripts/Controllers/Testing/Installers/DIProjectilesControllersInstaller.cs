/*
 * Exposes the ProjectilesController assigned in the Inspector to injection by its concrete type,
 * so everything that asks for it shares that instance.
 */
using Zaltanix.Zombies.Controllers.Projectiles;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIProjectilesControllersInstaller : MonoInstaller
    {
        public ProjectilesController ProjectilesController;

        public override void InstallBindings() {
            Container.Bind<ProjectilesController>().FromInstance(ProjectilesController);
        }
    }
}
