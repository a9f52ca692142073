/*
 * Runs a dash attack for a character. While IsSkillWaitingForTarget is set, each sight update
 * steers the owner toward the skill's target grid cell and attacks doors or enemies that block the
 * way. The flag clears once the owner reaches that room. CreateActions then looks in the target
 * room, prefers a ranged character as the dash victim, and chains these steps: freeze movement,
 * dash, restore movement, mark the skill executed, attack. Both methods rewrite the targets list.
 */
using UnityEngine;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Model.Skills.Values;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Obstacles.Static;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Improvements;
namespace Zaltanix.Zombies.Model.Skills {
    public class DashAttackSkill : Skill {
        /// <summary>
        /// Starts with an empty target list and in the waiting state, so the first OnSightLogic
        /// call already steers the owner.
        /// </summary>
        public DashAttackSkill (SkillStaticModel template) : base (template) {
            targets = new List<ITargeteable> ();
            IsSkillWaitingForTarget = true;
        }
        public override void OnSightLogic () {
            // Branches below that end the search clear this flag, and from then on each call
            // returns here at once.
            if (!IsSkillWaitingForTarget) {
                return;
            }
            // A dead owner ends the search for good rather than pausing it.
            if (!OwnerView.Health.IsAlive) {
                IsSkillWaitingForTarget = false;
                return;
            }
            // During an attack nothing changes, and a later sight update checks again.
            if (OwnerView.AiController.IsAttacking) {
                return;
            }
            // An idle owner that isn't attacking is sent again toward the grid cell read through
            // its AI controller's Skill. Code past this block therefore only runs while the owner
            // is moving.
            if (!OwnerView.AiController.IsAttacking &&
                OwnerView.MovementController.Locomotion.State == AdvancedLocomotion.EState.Idle) {
                var gridTargetingX = OwnerView.AiController.Skill.GridTargetingX;
                var gridTargetingY = OwnerView.AiController.Skill.GridTargetingY;
                OwnerView.AiController.CharView.SquadController.MoveCharacterToPositionInGrid (
                    OwnerView.AiController.CharView, gridTargetingX, gridTargetingY, true, false);
                return;
            }
            // Movement Blocked!
            if (OwnerView.transform.position.z >= OwnerView.CharacterController.ZAxisLimit) {
                return;
            }
            var targeteables = OwnerView.SightLogic.GetNearestEnemies (1, Owner.Faction, ETargeteableType.Max);
            // With no enemy in sight, waiting ends only if the owner already stands in the target
            // grid room and that room's list isn't null. The nearest live target there, if any, is
            // locked in and followed.
            if (targeteables.Count < 1) {
                var targetRoomView = OwnerView.BaseCampController.View.GetRoomViewFromWorld (OwnerView.transform.position);
                if (targetRoomView != null) {
                    if (targetRoomView.Model.X == GridTargetingX && targetRoomView.Model.Y == GridTargetingY) {
                        var aliveTargets = targetRoomView.GetAliveTargeteablesFromRoom (true);
                        if (aliveTargets != null) {
                            Debug.Log ("Dash Attack: executing in the current room!");
                            if (aliveTargets.Count > 0) {
                                OwnerView.SightLogic.SortByDistance (aliveTargets);
                                targets.Clear ();
                                targets.Add (aliveTargets[0]);
                                OwnerView.MovementController.FollowTarget (aliveTargets[0].Health.transform);
                            }
                            IsSkillWaitingForTarget = false;
                        }
                    }
                }
                return;
            }
            var forwardTarget = (IUpdatableView) targeteables[0];
            // DOOR
            var doorObstacle = forwardTarget.GameObject.GetComponent<DoorObstacleView> ();
            if (doorObstacle != null) {
                var doorTarget = OwnerView.MovementController.GetNextDoorInPath (-1);
                // No door left on the path while standing in the target room means the room was
                // reached with nobody in it, so targets are cleared and waiting stops.
                if (doorTarget == null) {
                    var targetRoomView = OwnerView.BaseCampController.View.GetRoomViewFromWorld (OwnerView.transform.position);
                    if (targetRoomView != null) {
                        if (targetRoomView.Model.X == GridTargetingX && targetRoomView.Model.Y == GridTargetingY) {
                            Debug.LogWarning (Owner.Template.id + " has arrived to target room but no one is in there");
                            targets.Clear ();
                            IsSkillWaitingForTarget = false;
                        }
                    }
                    return;
                }
                if (doorTarget.Model.Id != doorObstacle.Model.Id) {
                    return;
                }
                // Movement resumes first if the owner had stopped, then the door is attacked.
                if (!OwnerView.MovementController.IsOnMovement) {
                    OwnerView.MovementController.ResumeAfterAttack ();
                }
                OwnerView.AiController.StartAttack (targeteables[0].AiController);
                return;
            }
            // UNIT
            if (!targeteables[0].IsVisible) {
                return;
            }
            // An enemy outside the target room is chased and attacked on the way. One inside it
            // ends the wait with an empty list, which leaves the choice of victim to
            // CreateActions.
            if (targeteables[0].RoomGridX != GridTargetingX || targeteables[0].RoomGridY != GridTargetingY) {
                var health = forwardTarget.GameObject.GetComponent<Health> ();
                if (health.IsAlive) {
                    OwnerView.MovementController.FollowTarget (health.transform);
                    OwnerView.AiController.StartAttack (targeteables[0].AiController);
                }
            } else {
                Debug.Log ("DashAttack: executing!");
                targets.Clear ();
                IsSkillWaitingForTarget = false;
            }
        }

        /// <summary>
        /// Returns null, so nothing runs, when the owner is dead, the target cell has no room view,
        /// or that room holds no live targets.
        /// </summary>
        protected override SkillActionsSequence CreateActions (System.Action<bool> onExecutionSuccess) {
            if (!OwnerView.Health.IsAlive) {
                return null;
            }
            var sequence = new SkillActionsSequence (Owner);
            var humanTargetsPresent = new List<ITargeteable> ();
            var roomView = OwnerView.BaseCampController.View.GetRoomViewFromGrid (GridTargetingX, GridTargetingY);
            if (roomView != null) {
                // The nearest live target becomes the only entry in targets and the owner follows
                // it, even when the dash below picks a different one.
                if (roomView.Model.X == GridTargetingX && roomView.Model.Y == GridTargetingY) {
                    humanTargetsPresent = roomView.GetAliveTargeteablesFromRoom (true);
                    if (humanTargetsPresent.Count > 0) {
                        OwnerView.SightLogic.SortByDistance (humanTargetsPresent);
                        targets.Clear ();
                        targets.Add (humanTargetsPresent[0]);
                        OwnerView.MovementController.FollowTarget (humanTargetsPresent[0].Health.transform);
                    }
                }
            } else {
                return null;
            }
            ITargeteable rangeTargeteable = null;
            if (humanTargetsPresent.Count == 0) {
                return null;
            }
            if (humanTargetsPresent.Count != 0) {
                // Takes the first ranged character in distance order and passes over
                // non-characters. Example: sorted [melee A, ranged B, ranged C] gives B, and
                // [melee A, melee D] falls back to A.
                foreach (var target in humanTargetsPresent) {
                    var forwardTarget = (IUpdatableView) target;
                    var charView = forwardTarget.GameObject.GetComponent<CharacterView> ();
                    if (charView == null) {
                        continue;
                    }
                    if (charView.Model.AttackType != Combat.Damage.EAttackType.RANGED) {
                        continue;
                    }
                    rangeTargeteable = target;
                    break;
                }
                if (rangeTargeteable == null) {
                    rangeTargeteable = humanTargetsPresent[0];
                }
            }
            // Value 0 of the skill is the dash speed.
            var dashSpeed = GetFinalValue (0);
            Debug.Log (OwnerView.name + ": Executing skill " + this + " on " + rangeTargeteable + ", dashSpeed" + dashSpeed);
            sequence.ToggleMovement (OwnerView, false).Dash (rangeTargeteable, OwnerView, dashSpeed).ToggleMovement (OwnerView, true).SetAsExecuted (onExecutionSuccess).Attack (rangeTargeteable);
            return sequence;
        }
    }

}
