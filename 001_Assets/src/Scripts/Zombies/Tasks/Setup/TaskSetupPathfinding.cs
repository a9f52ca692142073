using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Pathfinder;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskSetupPathfinding : zaltanix.taskmanager.Task
    {
        [Inject]
        private PathfinderController _pathfinderController;

        [Inject]
        private RoomController _roomController;

        [Inject]
        private GameStaticModel _gameStaticModel;

        protected override void DoStart()
        {
            BaseCampStaticModel baseCamp = _gameStaticModel.GetBaseCamp("default_base_camp");
            PathfinderData data = new PathfinderData("base_camp", baseCamp.width, baseCamp.height);

            _pathfinderController.SetCurrentPointGraph();
            _pathfinderController.SetInitialGrid(data, _roomController.SectorDimensions);
            _pathfinderController.Show(data);

            Complete();
        }
    }
}
