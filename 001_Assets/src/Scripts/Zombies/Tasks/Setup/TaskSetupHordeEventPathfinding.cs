/*
 * Prepares horde event pathfinding. It selects the current point graph, sizes MouseToGrid from its
 * own serialized columns and rows, and gives the pathfinder an initial horde_event grid of
 * matching size and cell dimensions before showing it.
 */
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Model.Pathfinder;
using Zaltanix.Zombies.Utils.Input;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskSetupHordeEventPathfinding : zaltanix.taskmanager.Task
    {
        [SerializeField]
        private MouseToGrid _mouseToGrid;

        [Inject]
        private PathfinderController _pathfinderController;

        protected override void DoStart()
        {
            _pathfinderController.SetCurrentPointGraph();
            // The grid data below reads the same Columns and Rows, so input mapping and the
            // pathfinding grid share one size.
            _mouseToGrid.Initialize(_mouseToGrid.Columns, _mouseToGrid.Rows);
            PathfinderData data = new PathfinderData("horde_event", _mouseToGrid.Columns, _mouseToGrid.Rows);
            Vector2 gridCellSize = new Vector2(_mouseToGrid.CellWidth, _mouseToGrid.CellHeight);

            _pathfinderController.SetInitialGrid(data, gridCellSize);
            _pathfinderController.Show(data);

            Complete();
        }
    }
}
