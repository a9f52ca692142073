/*
 * Tutorial action that waits until the fighter in slot 0 of the room at a grid position has taken
 * damage.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("CustomTutorial")]
    public class WaitUntilGuardAttacked : FsmStateAction {
        public FsmInt gridX;
        public FsmInt gridY;
        private Character _enemy;

        public override void Reset() {
            _enemy = null;
        }

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var room = tutorialController.baseCampController.View.Model.GetRoom(gridX.Value, gridY.Value);
            // The fighter is looked up once on entry and then checked on every update.
            _enemy = room.GetFighter(0) as Character;
        }

        public override void OnUpdate() {
            // Any damage ends the wait; with a capacity of 100, dropping to 99 hit points finishes
            // the action.
            if (_enemy.HealthPoints < _enemy.HealthPointsCapacity) {
                Finish();
            }
        }

        public override void OnExit() {
            // Cleared on exit so that a later entry looks the fighter up again.
            _enemy = null;
        }
    }
}
