/*
 * Tutorial action that tears down the tutorial state when its FSM state is entered. It restores
 * input, hides the tutorial UI, clears the tutorial flags on the user, base camp and characters,
 * gives the camera back, restores guard sight, records completion and finally calls an optional
 * callback. The teardown lives in a public method, so it can also be run directly, with the
 * callback set beforehand through SetFinishCallback.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    [Tooltip("Completa el tutorial")]
    public class FinishTutorial : FsmStateAction {
        public delegate void OnTutorialFinished();
        /// <summary>
        /// Stays null unless SetFinishCallback is called; when set, it runs as the very last
        /// teardown step.
        /// </summary>
        private OnTutorialFinished _finishCallback;

        public void SetFinishCallback(OnTutorialFinished finishCallback) {
            _finishCallback = finishCallback;
        }

        public override void OnEnter() {
            // The state is finished before the teardown runs, so the callback at the end of
            // DoFinishTutorial fires after Finish.
            Finish();
            DoFinishTutorial();
        }

        public void DoFinishTutorial() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var inputModule = tutorialController.inputModule;
            UnfilterInput.Unfilter(inputModule);
            var arrow = tutorialController.TutorialArrowWidget;
            arrow.Hide(false);
            var dialogMenu = tutorialController.DialogMenu;
            dialogMenu.Hide(false);
            var tutorialTipMenu = tutorialController.TutorialTipMenu;
            tutorialTipMenu.Hide(false);

            var userModel = tutorialController.userModel;
            userModel.isTutorialRunning = false;
            userModel.currentTutorialId = null;

            var charactersController = tutorialController.charactersController;
            charactersController.isPlunderDisabled = false;

            var baseCampController = tutorialController.baseCampController;
            // Clears the single valid room and the all-rooms-invalid flag, so room choice in the
            // base camp is no longer limited.
            baseCampController.validRoom = null;
            baseCampController.areAllRoomsInvalid = false;

            // Movement and zoom are both switched back on through the static helper shared with
            // ToggleGameCamera.
            ToggleGameCamera.ToggleCamera(tutorialController.gameCamera, true, true);

            var gameModel = tutorialController.gameDynamicModel;
            var characterWarehouse = tutorialController.characterWarehouse;
            foreach (var characterId in gameModel.Characters) {
                var character = characterWarehouse.Find(characterId) as Model.Characters.Character;
                if (character == null) {
                    continue;
                }
                if (character.Role == Model.Characters.CharacterStaticModel.ERole.Guard) {
                    var view = charactersController.FindView(character);
                    if (view != null) {
                        // Guards get their sight range back from their model value;
                        // StartTutorialBattle had set it to 1.
                        view.SightLogic.SetRangeOfSight(view.Model.RangeOfSight, 0.5f);
                    }
                }
            }

            tutorialController.TrackTutorialCompletion();
            // Called last, so the callback sees every tutorial flag already cleared and completion
            // already tracked.
            if (_finishCallback != null) {
                _finishCallback();
            }
        }
    }
}
