/*
 * Binds the Inspector-assigned IconManager by type; AsCached keeps the binding returning that one
 * instance for every injection.
 */
using Zaltanix.Zombies.Utils.Data;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIIconManagerInstaller : MonoInstaller
    {
        public IconManager iconManager;

        public override void InstallBindings() {
            Container.Bind<IconManager>().FromInstance(iconManager).AsCached();
        }
    }
}
