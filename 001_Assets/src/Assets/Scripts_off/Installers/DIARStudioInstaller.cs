/*
 * Registers the Inspector-assigned ARStudioController as one shared instance, injectable by its
 * own type and by every interface it implements.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Controllers.AR;

namespace Zaltanix.Zombies.Installers
{
    public class DIARStudioInstaller : MonoInstaller
    {
        #region Inspector

        [SerializeField]
        private ARStudioController _controller = null;

        #endregion

        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<ARStudioController>().To<ARStudioController>().FromInstance(_controller).AsSingle();
        }
    }
}
