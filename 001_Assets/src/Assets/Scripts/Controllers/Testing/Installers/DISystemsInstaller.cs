/*
 * Has the container construct one BattleSystem and one SquadSystem, each shared by every consumer
 * and created when first requested.
 */
using Zaltanix.Zombies.Systems;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DISystemsInstaller : MonoInstaller
    {
        public override void InstallBindings() {
            Container.Bind<BattleSystem>().AsSingle();
            Container.Bind<SquadSystem>().AsSingle();
        }
    }
}
