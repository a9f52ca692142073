/*
 * Tutorial action that places, shows and orients an arrow widget over a target, then finishes. The
 * target position comes from the first source that is filled: a GameObject, a GameObject found by
 * name, or a room picked by template id; when none is set, it stays at the origin. World targets
 * are converted into UI space and applied as a local position, and other targets are applied as a
 * plain position. Afterwards the widget is initialized, shown, shifted by localOffset and rotated
 * to angle.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Warehouses;
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    [Tooltip("Muestra una flecha de tutorial señalando al GameObject indicado")]
    public class ShowArrow : FsmStateAction {
        [Tooltip("Widget de flecha usado, si es null se usará TutorialArrowWidget")]
        public ArrowWidget arrowWidget;
        [Tooltip("GameObject objetivo al que apunta la flecha (rellena solo target o targetName)")]
        public FsmGameObject target;
        [Tooltip("Nombre del GameObject objetivo al que apunta la flecha (rellena solo target o targetName)")]
        public FsmString targetName;
        [Tooltip("Angulo en grados con el que se muestra la flecha")]
        public FsmFloat angle;
        public FsmVector3 localOffset;
        public FsmString targetRoomTemplateId;
        public FsmBool isWorldTarget;

        public override void Reset() {
            arrowWidget = null;
            target = null;
            targetName = null;
            angle = 0;
        }

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            // Falls back to the controller's shared tutorial arrow when no widget is assigned.
            var widget = arrowWidget != null ? arrowWidget : tutorialController.TutorialArrowWidget;
            var useWorldTarget = isWorldTarget.Value;
            var targetPosition = Vector3.zero;
            if (target.Value != null) {
                var targetObject = target.Value;
                targetPosition = targetObject.transform.position;
            } else if ((targetName != null) && (targetName.Value != string.Empty)) {
                var targetObject = GameObject.Find(targetName.Value);
                if (targetObject == null) {
                    // If the named object is not in the scene, the action logs and returns before
                    // positioning, showing or finishing the arrow.
                    Debug.LogError("Failed to find object " + targetName.Value);
                    return;
                }
                targetPosition = targetObject.transform.position;
            } else if (targetRoomTemplateId != null && targetRoomTemplateId.Value != string.Empty) {
                var gameModel = tutorialController.gameDynamicModel;
                var roomWarehouse = tutorialController.roomWarehouse;
                RoomModel testRoom = null;
                // Uses the first room in the game model with the matching template id, then the
                // position of that room view's transform.
                foreach (var roomId in gameModel.Rooms) {
                    var auxRoom = roomWarehouse.Find(roomId);
                    if (auxRoom.Template.id == targetRoomTemplateId.Value) {
                        testRoom = auxRoom;
                        break;
                    }
                }
                var roomView = tutorialController.roomsController.FindView(testRoom).gameObject;
                targetPosition = roomView.transform.position;
                // A room position is a world position, so the world-to-UI conversion is forced
                // whatever isWorldTarget says.
                useWorldTarget = true;
            }
            if (useWorldTarget) {
                targetPosition = tutorialController.baseCampController.View.mouseToUi.ConvertFromWorldToUI(targetPosition);
                widget.SetLocalPosition(targetPosition);
            } else {
                widget.SetPosition(targetPosition);
            }
            targetPosition.z = 0;
            // Initialize and Show run after the position is set, and localOffset is added only
            // afterwards, so the offset shifts the arrow already placed on the target.
            widget.Initialize();
            widget.Show();
            widget.AddToLocalPosition(localOffset.Value);
            widget.SetAngle(angle.Value);
            Finish();
        }
    }
}
