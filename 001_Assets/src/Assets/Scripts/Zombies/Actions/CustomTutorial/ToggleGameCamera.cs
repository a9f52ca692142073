/*
 * Tutorial action that switches the game camera's movement and zoom on or off from two flags;
 * FinishTutorial also uses the static helper to turn both back on.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Utils;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    [Tooltip("Toggles the game camera movement and zoom")]
    public class ToggleGameCamera : FsmStateAction {
        public FsmBool shouldEnableMovement;
        public FsmBool shouldEnableZoom;

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var camera = tutorialController.gameCamera;
            ToggleCamera(camera, shouldEnableMovement.Value, shouldEnableZoom.Value);
            Finish();
        }

        /// <summary>
        /// Movement changes through enable and disable calls while zoom is a plain property, so
        /// every call sets both.
        /// </summary>
        public static void ToggleCamera(CameraBoxedZoom camera, bool enableMovement, bool enableZoom) {
            if (enableMovement) {
                camera.EnableMovement();
            } else {
                camera.DisableMovement();
            }
            camera.CanZoom = enableZoom;
        }
    }
}
