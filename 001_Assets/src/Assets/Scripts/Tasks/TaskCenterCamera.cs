/*
 * Moves the main camera onto the middle of the base camp board with its default zoom and completes
 * at once. The centre is taken in grid units, converted to world space, raised by 7 on y and kept
 * at the camera's own z.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Utils;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskCenterCamera : Task
    {
        [Inject]
        private BaseCampController _baseCampController;

        [Inject(Id = "mainCamera")]
        private CameraBoxedZoom _camera;

        protected override void DoStart()
        {
            //NOTE: find the true center of our base camp.
            var boardCenterGridCoords = new Vector2
            {
                x = _baseCampController.View.Model.Width / 2f,
                y = _baseCampController.View.Model.Height / 2f
            };

            var boardCenterWorldCoord = _baseCampController.View.mouseToGrid.ConvertToWorldPosition(boardCenterGridCoords);
            boardCenterWorldCoord.y += 7f;   // Camera Offset
            // Keeping the camera's current z means only x and y change.
            boardCenterWorldCoord.z = _camera.Camera.transform.position.z;

            var zoom = _baseCampController.CalculateDefaultCameraZoom(_baseCampController.View.Model);

            _camera.FocusOnPoint(boardCenterWorldCoord, zoom, 0f, savePosition: true);

            Complete();
        }

    }

}
