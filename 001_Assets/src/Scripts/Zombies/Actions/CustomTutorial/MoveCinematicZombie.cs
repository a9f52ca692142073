/*
 * Tutorial action that sends one of the cinematic zombies created by StartTutorialBattle moving
 * toward a target transform.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.BaseCamps;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("CustomTutorial")]
    public class MoveCinematicZombie : FsmStateAction {
        public FsmInt cinematicId;
        public Transform targetTransform;

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var baseCampController = tutorialController.baseCampController;
            var baseCampView = baseCampController.View;
            // Rebuilds the id StartTutorialBattle gives each cinematic zombie; for camp id "camp"
            // and cinematicId 1 it is "camp_ZombieCinematic1".
            var cinematicZombieId = baseCampView.Model.Id + "_ZombieCinematic" + cinematicId.Value;
            var characterWarehouse = tutorialController.characterWarehouse;
            var cinematicZombie = characterWarehouse.Find(cinematicZombieId) as Character;
            // If the zombie or its view is missing, the action returns without finishing.
            if (cinematicZombie == null) {
                return;
            }
            var charactersController = tutorialController.charactersController;
            var cinematicZombieView = charactersController.FindView(cinematicZombie);
            if (cinematicZombieView == null) {
                return;
            }
            cinematicZombieView.MovementController.Move(targetTransform.position);
            // Finish follows the Move call and does not wait for the zombie to arrive.
            Finish();
        }
    }
}
