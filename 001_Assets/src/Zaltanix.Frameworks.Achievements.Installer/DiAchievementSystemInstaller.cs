using UnityEngine;
using Zaltanix.Frameworks.Achievements.Systems;
using Zenject;

namespace Zaltanix.Frameworks.Achievements.Installer
{
    public abstract class DiAchievementSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<AchievementSystem>().To<AchievementSystem>().AsSingle();
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                InstalliOSContainer();
            }
            else
            {
                InstallAndroidContainer();
            }
        }

        protected abstract void InstallAndroidContainer();

        protected abstract void InstalliOSContainer();
    }
}
