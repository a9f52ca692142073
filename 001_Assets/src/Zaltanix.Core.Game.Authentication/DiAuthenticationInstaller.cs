using UnityEngine;
using Zenject;

namespace Zaltanix.Core.Game.Authentication
{
    public class DiAuthenticationInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Container.Bind<IAuthenticationSystem>().To<GameCenterAuthenticationSystem>().AsSingle();
            }
            else
            {
                Container.Bind<IAuthenticationSystem>().To<GooglePlayAuthenticationSystem>().AsSingle();
            }
        }
    }
}
