/*
 * Moves a character to a grid cell. The cell is converted to a world position, the character is
 * marked as waiting, and a path is requested from PathSystem. The resulting points are handed to
 * the character's movement controller when they arrive. Only the Vector2 overload checks the grid
 * limits.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Views.Characters;
using UnityEngine;

namespace Zaltanix.Zombies.Systems
{ 
    public class MovementSystem
    {
        private BaseCampController _baseCampController;

        private readonly PathSystem _pathSystem;
        private readonly MouseToGrid _grid;
        
        public MovementSystem(PathSystem pathSystem, MouseToGrid grid)
        {
            _pathSystem = pathSystem;
            _grid = grid;
        }

        public bool MoveTo(CharacterView characterView, Vector2 gridPosition)
        {
            if (characterView == null)
                return false;

            if (!_grid.IsInsideLimits(gridPosition))
                return false;

            // The casts truncate toward zero, so (3.7, 2.2) becomes cell (3, 2).
            return MoveTo(characterView, (int) gridPosition.x, (int) gridPosition.y);

        }

        public bool MoveTo(CharacterView characterView, int gridX, int gridY)
        {
            Vector3 characterPosition = characterView.transform.position;
            Vector3 targetPosition = this._grid.ConvertToWorldPosition(gridX, gridY, MouseToGrid.EPivotType.BottomMiddle);
            // The character is marked as waiting first, because the path arrives later through the
            // callback.
            characterView.MovementController.SetAsWaitingForPath();
            this._pathSystem.CalculatePath(characterPosition, targetPosition, path =>
            {
                characterView.MovementController.Move(path, false);
            });
            
            // True means the path request was started, not that a path was found.
            return true;
        }
    }
}
