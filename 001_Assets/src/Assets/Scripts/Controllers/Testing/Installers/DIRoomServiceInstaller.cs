/*
 * Registers the room service call types so code can get them by injection or through their nested
 * factories. Each call type appears twice, once as a plain binding and once as a factory binding.
 * Both routes produce a new call object each time and never hand back an earlier one.
 */
using Zaltanix.Zombies.Calls.RoomService.Calls;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIRoomServiceInstaller : MonoInstaller
    {
        public override void InstallBindings() {
            // A bare Bind with no scope defaults to constructing a new instance per injection, so
            // two consumers never share a call object.
            Container.Bind<CallBuild>();
            Container.Bind<CallBuildInstantly>();
            Container.Bind<CallCollect>();
            Container.Bind<CallCreate>();
            Container.Bind<CallUpdateFighters>();
            Container.Bind<CallUpdateLayout>();
            Container.Bind<CallUpdateWorkers>();
            Container.Bind<CallUpdateInternalLayout>();
            Container.Bind<CallCreateImprovement>();
            Container.Bind<CallCreateImprovementInstantly>();
            Container.Bind<CallUpgradeImprovement>();
            Container.Bind<CallUpgradeImprovementInstantly>();
            Container.Bind<CallFinish>();
            Container.Bind<CallFinishInstantly>();
            
            // Each factory's Create builds a new call with its dependencies injected; NonLazy
            // makes the container construct the factory objects themselves at startup.
            Container.BindFactory<CallBuild, CallBuild.Factory>().NonLazy();
            Container.BindFactory<CallBuildInstantly, CallBuildInstantly.Factory>().NonLazy();
            Container.BindFactory<CallCollect, CallCollect.Factory>().NonLazy();
            Container.BindFactory<CallCreate, CallCreate.Factory>().NonLazy();
            Container.BindFactory<CallUpdateFighters, CallUpdateFighters.Factory>().NonLazy();
            Container.BindFactory<CallUpdateLayout, CallUpdateLayout.Factory>().NonLazy();
            Container.BindFactory<CallUpdateWorkers, CallUpdateWorkers.Factory>().NonLazy();
            Container.BindFactory<CallUpdateInternalLayout, CallUpdateInternalLayout.Factory>().NonLazy();
            Container.BindFactory<CallCreateImprovement, CallCreateImprovement.Factory>().NonLazy();
            Container.BindFactory<CallCreateImprovementInstantly, CallCreateImprovementInstantly.Factory>().NonLazy();
            Container.BindFactory<CallUpgradeImprovement, CallUpgradeImprovement.Factory>().NonLazy();
            Container.BindFactory<CallUpgradeImprovementInstantly, CallUpgradeImprovementInstantly.Factory>().NonLazy();
            Container.BindFactory<CallFinish, CallFinish.Factory>().NonLazy();
            Container.BindFactory<CallFinishInstantly, CallFinishInstantly.Factory>().NonLazy();
        }
    }
}
