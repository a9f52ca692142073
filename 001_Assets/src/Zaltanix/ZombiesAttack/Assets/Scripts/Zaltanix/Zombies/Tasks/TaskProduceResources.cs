/*
 * Asks every room in the base camp view's model to produce resources. Each room's view is found
 * through RoomController, and ProduceResources is called on its ResourcesProduction component.
 */
using zaltanix.taskmanager;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;
using Zenject;

namespace Zaltanix.Zombies.Tasks {
    public class TaskProduceResources : Task {
        [Inject]
        private BaseCampController _baseCampController;

        [Inject]
        private RoomController _roomController;

        protected override void DoStart() {
            base.DoStart();
            foreach (RoomModel room in _baseCampController.View.Model) {
                var roomView = _roomController.FindView(room);
                ResourcesProduction resourcesProduction = roomView.GetComponent<ResourcesProduction>();
                // Rooms whose view has no ResourcesProduction component are skipped.
                if (resourcesProduction != null) {
                    resourcesProduction.ProduceResources();
                }
            }
        }
    }
}
