/*
 * Binds CallUpdateSquad with the default transient scope, so each injection constructs a new call
 * object.
 */
using Zaltanix.Zombies.Calls.SquadService.Calls;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DISquadServiceInstaller : MonoInstaller
    {
        public override void InstallBindings() {
            Container.Bind<CallUpdateSquad>();
        }
    }
}
