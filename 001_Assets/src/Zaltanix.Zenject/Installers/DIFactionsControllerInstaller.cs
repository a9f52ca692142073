/*
 * Binds the Inspector-assigned FactionsController as a single instance, injectable by type.
 */
using Zaltanix.Zombies.Controllers.Factions;
using Zenject;
using Zaltanix.Zombies.Systems;

namespace Zaltanix.Zombies.Installers
{
    public class DIFactionsControllerInstaller : MonoInstaller
    {
        #region Inspector

        public FactionsController FactionsController;
        
        #endregion

        public override void InstallBindings()
        {
            Container.Bind<FactionsController>().FromInstance(FactionsController).AsSingle();
        }
    }
}
