/*
 * Draws editor gizmos for the pathfinder data while the object is selected; Show does nothing. For
 * every grid cell it draws a small cube per point node, coloured by node type, and flat wire
 * squares for the movement pivots, magenta when used. Walkable cached middle nodes from the
 * controller are drawn in yellow. The controller reference must be set from code, because it is
 * hidden from the inspector and the gizmo code reads its sizes and cached nodes.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Model.Pathfinder;
using UnityEngine;
using Node = Pathfinding.GraphNode;

namespace Zaltanix.Zombies.Views
{
    public class PathfinderView : View<PathfinderData>
    {
        /// <summary>
        /// Must be assigned by code before the object is selected, since the gizmo code reads its
        /// node count, grid size and cached nodes.
        /// </summary>
        [HideInInspector]
        public PathfinderController PathfinderController;

        protected override void Show(PathfinderData model)
        {
        }

        private void OnDrawGizmosSelected()
        {
            if (Model == null)
            {
                return;
            }

            // Node cubes are a quarter unit wide and lifted a quarter unit so they sit above the
            // floor.
            Vector3 size = Vector3.one * 0.25f;
            Vector3 offset = new Vector3(0, 0.25f, 0);

            for (int x = 0; x < Model.Width; x++)
            {
                for (int y = 0; y < Model.Height; y++)
                {
                    // Draws the first NumberOfNodesPerSection point nodes of each cell.
                    for (int index = 0; index < PathfinderController.NumberOfNodesPerSection; index++)
                    {
                        // Red is locked, yellow rooftop, blue vertical, cyan vertical-down, and
                        // green any other type.
                        switch (Model.PointNodeGrid[x, y].PointNodes[index].NodeType)
                        {
                            case INodeType.Locked:
                                Gizmos.color = Color.red;
                                break;
                            case INodeType.Rooftop:
                                Gizmos.color = Color.yellow;
                                break;
                            case INodeType.Vertical:
                                Gizmos.color = Color.blue;
                                break;
                            case INodeType.VerticalDown:
                                Gizmos.color = Color.cyan;
                                break;
                            default:
                                Gizmos.color = Color.green;
                                break;
                        }

                        Gizmos.DrawCube(Model.PointNodeGrid[x, y].PointNodes[index].PointPosition + offset, size);
                    }

                    // Each pivot is outlined as a flat square one grid unit wide and 0.1 high.
                    Vector3 baseSize = new Vector3(
                        PathfinderController.UnitGridSize,
                        0.1f,
                        PathfinderController.UnitGridSize);
                    
                    for (int s = 0; s < Model.PointNodeGrid[x, y].MovementGridPivots.Count; s++)
                    {
                        // Magenta marks a pivot that is in use and yellow a free one.
                        Gizmos.color = Model.PointNodeGrid[x, y].MovementGridPivots[s].IsUsed
                            ? Color.magenta
                            : Color.yellow;

                        Gizmos.DrawWireCube(
                            Model.PointNodeGrid[x, y].MovementGridPivots[s].Position,
                            baseSize);
                    }
                }
            }

            Gizmos.color = Color.yellow;
            for (int i = 0; i < PathfinderController.CachedMiddleNodes.Count; i++)
            {
                Node node = PathfinderController.CachedMiddleNodes[i];

                // Unwalkable cached nodes are skipped; each remaining node's position is converted
                // to a Vector3 for drawing.
                if (node.Walkable == false)
                {
                    continue;
                }

                Gizmos.DrawCube((Vector3)node.position, size);
            }
        }
    }
}
