/*
 * Tutorial action that turns the player's base camp into a scripted battle. It gives the camp,
 * rooms and doors to the rival faction, spawns the characters of the tutorial level, switches the
 * camp to its battle state, builds a squad of up to three guards placed at one transform, and
 * spawns one cinematic zombie per given transform. EndTutorialBattle and MoveCinematicZombie rely
 * on the faction switch and on the cinematic zombie ids built here.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Model.PvE;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.BaseCamps;
using Zaltanix.Zombies.Warehouses;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("CustomTutorial")]
    public class StartTutorialBattle : FsmStateAction {
        public Transform initialSquadTransform;
        public Transform[] cinematicZombieTransforms;

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var baseCampController = tutorialController.baseCampController;
            var baseCampView = baseCampController.View;
            // For the battle the camp belongs to the rival faction; EndTutorialBattle gives it
            // back to the player.
            baseCampView.Model.Faction = tutorialController.rivalFaction;

            var levelWarehouse = tutorialController.levelWarehouse;
            var level = levelWarehouse.Find("tutorial");
            // CreateCharacters belongs to the concrete LevelsWarehouse type, so the warehouse is
            // cast to it.
            var levelWarehouse2 = (LevelsWarehouse)levelWarehouse;
            levelWarehouse2.CreateCharacters(level.Template, baseCampView.Model);

            baseCampView.ShowAllCharacters();

            var baseCampStates = baseCampView.StatesController;
            baseCampStates.TransitionTo("Battle");

            var menuProvider = tutorialController.menuProvider;
            menuProvider.GetMenu<GameplayMenu>("UI_GameplayMenu", (menu) => {
                menu.DisableWidgets();
            });

            foreach (var room in baseCampView.Model) {
                room.Faction = tutorialController.rivalFaction;
                var roomView = tutorialController.roomsController.FindView(room);
                // Every room except the orchard shows its defenses, and the warehouse also has its
                // improvements deactivated.
                if (roomView.Model.Template.id != "orchard") {
                    roomView.SetDefensesAsVisible();
                }
                if (roomView.Model.Template.id == "warehouse") {
                    roomView.DeactiveImprovements();
                }
            }

            var doors = baseCampController.BaseDoorsSystem;
            doors.SetFaction(tutorialController.rivalFaction);

            // The tutorial squad always uses id "1"; it is stored in the game model, then wrapped
            // in a Squad and registered in the squad warehouse.
            var squadDynamicModel = new SquadDynamicModel();
            squadDynamicModel.id = "1";
            var squadCharacterIds = new System.Collections.Generic.List<string>();
            var characterWarehouse = tutorialController.characterWarehouse;
            var characterCounter = 0;
            var gameModel = tutorialController.gameDynamicModel;
            var charactersController = tutorialController.charactersController;
            foreach (var characterId in gameModel.Characters) {
                var character = characterWarehouse.Find(characterId) as Model.Characters.Character;
                // Each guard found gets a sight range of 1, joins the squad and is teleported to
                // the initial squad transform, so all of them start at one position.
                if (character.Role == Model.Characters.CharacterStaticModel.ERole.Guard) {
                    var characterView = charactersController.FindView(character);
                    characterView.SightLogic.SetRangeOfSight(1, 0.5f);

                    squadCharacterIds.Add(character.Id);

                    characterView.MovementController.Teleport(
                        initialSquadTransform.position, initialSquadTransform.rotation);

                    characterWarehouse.ResolveReferences(character);

                    characterCounter++;
                    // Stops after the third guard, so the squad holds at most three characters.
                    if (characterCounter == 3) {
                        break;
                    }
                }
            }
            squadDynamicModel.characterIds = squadCharacterIds.ToArray();
            gameModel.SetSquad(squadDynamicModel.id, squadDynamicModel);

            var squad = new Squad(squadDynamicModel);
            var squadWarehouse = tutorialController.squadWarehouse;
            squadWarehouse.Register(squad.Id, squad);
            squadWarehouse.ResolveReferences(squad);

            foreach (var characterId in gameModel.Characters) {
                var character = characterWarehouse.Find(characterId) as Model.Characters.Character;
                squad.AssignCharacter(character, 0);
            }

            // Makes one cinematic zombie per transform, with ids that end in the transform index,
            // e.g. camp_ZombieCinematic0 to camp_ZombieCinematic2 for three transforms;
            // MoveCinematicZombie finds them by that index.
            for (var i = 0; i < cinematicZombieTransforms.Length; ++i) {
                var transform = cinematicZombieTransforms[i];
                var id = baseCampView.Model.Id + "_ZombieCinematic" + i;
                var cinematicZombie = levelWarehouse2.CreateCharacter(id, "ZombieCinematic", baseCampView.Model);
                characterWarehouse.ResolveReferences(cinematicZombie);
                var cinematicZombieView = charactersController.Show(
                    cinematicZombie, baseCampView.charactersParent);
                cinematicZombieView.MovementController.Teleport(
                    transform.position, transform.localRotation);
            }

            var audioSystem = tutorialController.audioSystem;
            // Radio playback in the INGAME_RADIO category is stopped once the battle is set up.
            audioSystem.Stop(AudioSystem.ECategory.INGAME_RADIO);
            Finish();
        }
    }
}
