/*
 * Binds the Inspector-assigned ResourcesController by its concrete type for injection.
 */
using Zaltanix.Zombies.Controllers.Resources;
using JetBrains.Annotations;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIResourcesControllersInstaller : MonoInstaller
    {
        /// <summary>
        /// NotNull is only an analyzer annotation; nothing here checks at runtime that the field
        /// was assigned.
        /// </summary>
        [NotNull] public ResourcesController ResourcesController;

        public override void InstallBindings() {
            Container.Bind<ResourcesController>().FromInstance(ResourcesController);
        }
    }
}
