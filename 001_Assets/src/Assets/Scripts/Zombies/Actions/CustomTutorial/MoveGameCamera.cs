/*
 * Tutorial action that points the game camera at a target and finishes right after starting the
 * move. The target comes from the first source that is set: a scene Transform, then a room
 * template id resolved through the game model's rooms, then a fixed vector. Zoom and duration are
 * passed to FocusOnPoint together with that point.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Utils;
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    [Tooltip("Moves the game camera")]
    public class MoveGameCamera : FsmStateAction {
        public Transform targetTransform;
        public FsmVector3 targetPosition;
        public FsmFloat zoom;
        public FsmFloat duration;
        public FsmString targetRoomTemplateId;

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var camera = tutorialController.gameCamera;
            // This local hides the targetPosition field, which is why the fallback branch reads
            // the field through this.
            Vector3 targetPosition;
            if (targetTransform != null) {
                targetPosition = targetTransform.position;
            } else if (!string.IsNullOrEmpty(targetRoomTemplateId.Value)) {
                var gameModel = tutorialController.gameDynamicModel;
                var roomWarehouse = tutorialController.roomWarehouse;
                RoomModel testRoom = null;
                // Takes the first room in the game model whose template id matches.
                foreach (var roomId in gameModel.Rooms) {
                    var auxRoom = roomWarehouse.Find(roomId);
                    if (auxRoom.Template.id == targetRoomTemplateId.Value) {
                        testRoom = auxRoom;
                        break;
                    }
                }
                var gridCoords = testRoom.ReturnMiddleSectorCoordsInGrid();
                var baseCampView = tutorialController.baseCampController.View;
                targetPosition = baseCampView.mouseToGrid.ConvertToWorldPosition(gridCoords);
                // Lifts the focus point 2 units above the room's middle grid sector; a converted
                // point of (10, 0, 5) becomes (10, 2, 5).
                targetPosition.y += 2;
            } else {
                targetPosition = this.targetPosition.Value;
            }
            camera.FocusOnPoint(
                targetPosition, zoom.Value, duration.Value, false);
            // Finish is called after FocusOnPoint is started and does not wait for the camera to
            // arrive.
            Finish();
        }
    }
}
