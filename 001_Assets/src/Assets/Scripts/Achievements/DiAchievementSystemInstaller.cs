/*
 * Extends the framework installer with game-specific bindings: the level listener and one
 * achievement-id container per platform. The base class decides when each platform hook runs.
 */
using Zaltanix.Frameworks.Achievements.Installer;
using Zaltanix.Frameworks.Achievements.Model;
using Zenject;

namespace Zaltanix.Zombies.Achievements
{
    public class DiAchievementSystemInstaller : Frameworks.Achievements.Installer.DiAchievementSystemInstaller
    {
        public override void InstallBindings()
        {
            base.InstallBindings();

			// Binding all interfaces lets Zenject call the listener's Initialize and Dispose as
			// IInitializable and IDisposable. AsSingle keeps one shared instance.
			Container.BindAllInterfacesAndSelf<AchievementsEventListener>().To<AchievementsEventListener>().AsSingle();
        }

        protected override void InstallAndroidContainer()
        {
            Container.Bind<IAchievementsContainer>().To<AndroidAchievementsContainer>().AsSingle();
        }

        protected override void InstalliOSContainer()
        {
            Container.Bind<IAchievementsContainer>().To<iOSArchievementsContainer>().AsSingle();
        }
    }
}
