/*
 * Binds the level-up call class by its own type. With no scope given, each injection gets a new
 * instance.
 */
using Zaltanix.Zombies.Calls.BattleService.Calls;
using Zenject;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Calls.CharacterService.Calls;

namespace Zaltanix.Zombies.Installers
{
    public class DICharacterServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<CallLevelUp>();
        }
    }
}
