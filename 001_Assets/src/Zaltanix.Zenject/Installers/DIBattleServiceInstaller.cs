/*
 * Binds five battle-service call classes by their own types. With no scope given, Zenject builds a
 * new instance for each injection.
 */
using Zaltanix.Zombies.Calls.BattleService.Calls;
using Zenject;
using Zaltanix.Messaging;

namespace Zaltanix.Zombies.Installers
{
    public class DIBattleServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<CallAddToActives>();
            Container.Bind<CallAttackEnemy>();
            Container.Bind<CallCancelAttack>();
            Container.Bind<CallBattleEnd>();
            Container.Bind<CallLevelEnd>();
        }
    }
}
