/*
 * Zenject installer that supplies the platform achievement container: each override binds
 * IAchievementsContainer to one implementation with AsSingle, so every injection of the interface
 * receives the same instance.
 */
#region

using Zaltanix.Frameworks.Achievements.Installer;
using Zenject;

#endregion

namespace zaltanix.game.Achievements
{
    public class DiAchievementSystemInstallerExampe : DiAchievementSystemInstaller
    {
        protected override void InstallAndroidContainer()
        {
            Container.Bind<Zaltanix.Frameworks.Achievements.Model.IAchievementsContainer>().To<AndroidAchievementsContainer>().AsSingle();
        }

        protected override void InstalliOSContainer()
        {
            Container.Bind<Zaltanix.Frameworks.Achievements.Model.IAchievementsContainer>().To<iOSAchievementsContainer>().AsSingle();
        }
    }
}
