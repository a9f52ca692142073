/*
 * Tutorial action that hides an arrow widget and finishes immediately, using the arrow assigned in
 * the inspector or, when none is assigned, the tutorial controller's shared arrow.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.UI.Widgets;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    [Tooltip("Oculta la flecha de tutorial")]
    public class HideArrow : FsmStateAction {
        [Tooltip("Widget de flecha usado, si es null se usará TutorialArrowWidget")]
        public ArrowWidget arrowWidget;
        [Tooltip("Si se deberia ocultar sin animacion")]
        public FsmBool disableNow;

        public override void Reset() {
            arrowWidget = null;
            disableNow = false;
        }

        public override void OnEnter() {
            var widget = arrowWidget;
            if (widget == null) {
                var tutorialController = Owner.GetComponent<TutorialController>();
                widget = tutorialController.TutorialArrowWidget;
            }
            // disableNow is passed straight to Hide; its tooltip says true hides the arrow without
            // the animation.
            widget.Hide(disableNow.Value);
            Finish();
        }
    }
}
