/*
 * Tutorial action that moves the first character with a matching template id to a cell of the
 * squad grid, then finishes.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Model.Characters;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("CustomTutorial")]
    public class MoveCharacter : FsmStateAction {
        public FsmString templateId;
        public FsmInt gridX;
        public FsmInt gridY;

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            // A missing controller, game model or warehouse makes the action return early without
            // calling Finish.
            if (tutorialController == null) {
                return;
            }

            var gameModel = tutorialController.gameDynamicModel;
            if (gameModel == null) {
                return;
            }

            var characterWarehouse = tutorialController.characterWarehouse;
            if (characterWarehouse == null) {
                return;
            }

            Character character = null;
            foreach(var characterId in gameModel.Characters) {
                var c = characterWarehouse.Find(characterId) as Character;
                // Ids that do not resolve to a Character are skipped, and the first match wins.
                if (c != null && c.TemplateId == templateId.Value) {
                    character = c;
                    break;
                }
            }

            // With no matching character nothing moves, but the action still finishes.
            if (character != null) {
                var charactersController = tutorialController.charactersController;
                var characterView = charactersController.FindView(character);

                var squadController = tutorialController.squadController;
                // The character's view and the two grid values are handed to the squad controller.
                squadController.MoveCharacterToPositionInGrid(characterView, gridX.Value, gridY.Value);
            }

            Finish();
        }
    }
}
