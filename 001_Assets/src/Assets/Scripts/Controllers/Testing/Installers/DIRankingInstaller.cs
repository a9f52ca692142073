/*
 * Binds ranking settings from the Inspector and one container-built RankingController, created at
 * startup and shared with IRankingController.
 */
using Zaltanix.Zombies.Controllers.Ranking;
using zaltanix.ranking;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIRankingInstaller : MonoInstaller
    {
        public RankingSettings rankingSettings;

        public override void InstallBindings() {
            Container.Bind<RankingSettings>().FromInstance(rankingSettings);
            
            // FromResolve reuses the single RankingController bound below instead of constructing
            // a second one.
            Container.Bind<IRankingController>().To<RankingController>().FromResolve();
            Container.Bind<RankingController>().AsSingle().NonLazy();
        }
    }
}
