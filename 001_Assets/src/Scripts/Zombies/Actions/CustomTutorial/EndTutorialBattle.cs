/*
 * Tutorial action that returns the base camp from the tutorial battle to management. It hands the
 * camp, its rooms and its doors back to the player faction, removes zombie-role characters,
 * unassigns room fighters, switches the camp state and calms the guards. It mirrors what
 * StartTutorialBattle sets up.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.BaseCamps;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("CustomTutorial")]
    public class EndTutorialBattle : FsmStateAction {
        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var baseCampController = tutorialController.baseCampController;
            var baseCampView = baseCampController.View;
            baseCampView.Model.Faction = tutorialController.playerFaction;
            // Walks backwards so RemoveAt does not shift the indexes still to be visited.
            for (var i = baseCampView.Model.Characters.Count - 1; i >= 0; --i) {
                var character = baseCampView.Model.Characters[i];
                if (character.Role == CharacterStaticModel.ERole.Zombie) {
                    tutorialController.charactersController.FreeView(character);
                    baseCampView.Model.Characters.RemoveAt(i);
                }
            }
            foreach (var room in baseCampView.Model) {
                // The fighter count is read once before unassigning, so the loop covers every slot
                // from 0 up to the count at the start.
                for (int i = room.CharactersCount, j = 0; j < i; ++j) {
                    room.UnassignFighter(j);
                }
                room.Faction = tutorialController.playerFaction;
            }
            // The door refresh and the door faction change come after the room loop, once every
            // room belongs to the player again.
            baseCampController.RefreshDoorsInRooms(baseCampView.Model);
            var doors = baseCampController.BaseDoorsSystem;
            doors.SetFaction(tutorialController.playerFaction);
            baseCampView.StatesController.TransitionTo("Management");

            var gameModel = tutorialController.gameDynamicModel;
            var characterWarehouse = tutorialController.characterWarehouse;
            var charactersController = tutorialController.charactersController;
            foreach (var characterId in gameModel.Characters) {
                var character = characterWarehouse.Find(characterId) as Model.Characters.Character;
                if (character == null) {
                    continue;
                }
                if (character.Role == Model.Characters.CharacterStaticModel.ERole.Guard) {
                    var view = charactersController.FindView(character);
                    // Guards get their model sight range back, drop their current targets and stop
                    // attacking.
                    view.SightLogic.SetRangeOfSight(view.Model.RangeOfSight, 0.5f);
                    view.SightLogic.ResetTargets();
                    view.AiController.ToggleAttack(false);
                }
            }

            Finish();
        }
    }
}
