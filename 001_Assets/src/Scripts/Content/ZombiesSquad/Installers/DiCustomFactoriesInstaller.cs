/*
 * Registers factories for base camps, rooms and room improvements, each taking a static and a
 * dynamic model; rooms and improvements are built by dedicated factory classes.
 */
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DiCustomFactoriesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindFactory<BaseCampStaticModel, BaseCampDynamicModel, BaseCamp, BaseCamp.Factory>();
            Container.BindFactory<RoomStaticModel, RoomDynamicModel, RoomModel, RoomModel.Factory>().FromFactory<RoomFactory>();
            // CopyFactory takes an existing RoomModel and returns a RoomModel, built through
            // RoomCopyFactory.
            Container.BindFactory<RoomModel, RoomModel, RoomModel.CopyFactory>().FromFactory<RoomCopyFactory>();
            Container.BindFactory<RoomImprovementStaticModel, RoomImprovementDynamicModel, RoomImprovement, RoomImprovement.Factory>().FromFactory<RoomImprovementFactory>();
        }
    }
}
