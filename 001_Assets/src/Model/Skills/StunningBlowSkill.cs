using System.Collections.Generic;
using Zaltanix.Core.Cache.Static;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Model.Skills.Effects;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Obstacles.Static;
using Zaltanix.Zombies.Views.Rooms;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Skills
{
    /// <summary>
    /// Attacks the target and stuns it
    /// </summary>
    public class StunningBlowSkill : Skill
    {
        /// <summary>
        /// Same targeting flow as StackeableAttackSkill, with one extra rule: targets that are not
        /// visible are never picked.
        /// </summary>
        public StunningBlowSkill(SkillStaticModel template) : base(template)
        {
            targets = new List<ITargeteable>();

            // Starts waiting. Once this is false, OnSightLogic returns at once on every later
            // call.
            IsSkillWaitingForTarget = true;
        }

        public override void OnSightLogic()
        {
            if (!IsSkillWaitingForTarget)
                return;

            if (!OwnerView.Health.IsAlive)
            {
                // Stop waiting when the owner is dead so it never acts again.
                IsSkillWaitingForTarget = false;
                return;
            }

            // If character is attacking already, return (wait for target to die)
            if (OwnerView.AiController.IsAttacking)
            {
                return;
            }
            // If character is not moving, set target position
            if (!OwnerView.AiController.IsAttacking && OwnerView.MovementController.Locomotion.State == AdvancedLocomotion.EState.Idle)
            {
                // Idle and not attacking: send the owner toward the target cell and return. The
                // later checks only run while it is moving.
                var gridX = OwnerView.AiController.Skill.GridTargetingX;
                var gridY = OwnerView.AiController.Skill.GridTargetingY;
                OwnerView.AiController.CharView.SquadController.MoveCharacterToPositionInGrid(OwnerView.AiController.CharView, gridX, gridY);
                return;
            }
            // the character is already on the other side of the door, so we will not iterate anymore
            if (OwnerView.transform.position.z >= OwnerView.CharacterController.ZAxisLimit)
                return;

            // Only the nearest single enemy is considered on each pass.
            var fightingTargets = OwnerView.SightLogic.GetNearestEnemies(1, Owner.Faction);

            // No targets found, search for them in the target room (where there's no doors)
            if (fightingTargets.Count < 1)
            {
                // Check if the char was already waiting to execute this skill
                var currentRoom = OwnerView.BaseCampController.View.GetRoomViewFromWorld(OwnerView.transform.position);
                // Character is in thr room where he should execute the skill
                if (currentRoom != null && currentRoom.Model.X == GridTargetingX && currentRoom.Model.Y == GridTargetingY)
                {
                    var targeteables = currentRoom.GetAliveTargeteablesFromRoom();

                    if (targeteables != null)
                    {
                        Debug.Log("Stunning Blow: executing in the current room!");

                        if (targeteables.Count > 0)
                        {
                            // Pick the closest living targeteable in the target room as the only
                            // target.
                            OwnerView.SightLogic.SortByDistance(targeteables);
                            targets.Clear();
                            targets.Add(targeteables[0]);
                            OwnerView.MovementController.FollowTarget(targeteables[0].Health.transform);
                        }

                        // Waiting ends even if the room had no living targeteables.
                        IsSkillWaitingForTarget = false;
                    }
                }

                return;
            }

            var firstTargeteable = fightingTargets[0];
            var firstTargeteableAsUpdatableView = firstTargeteable as IUpdatableView;
            // Doors also come back as targets. They are recognised by the DoorObstacleView
            // component.
            var door = firstTargeteableAsUpdatableView?.GameObject.GetComponent<DoorObstacleView>();
            if (door != null)
            {
                // This means the way was cleared -> No character in the room to attack
                var currentDoor = OwnerView.MovementController.GetNextDoorInPath();
                // No door remains in the path. Waiting only ends if the owner is already in the
                // target cell.
                if (currentDoor == null)
                {
                    var currentRoom = OwnerView.BaseCampController.View.GetRoomViewFromWorld(OwnerView.transform.position);
                    if (currentRoom != null && (currentRoom.Model.X == GridTargetingX && currentRoom.Model.Y == GridTargetingY))
                    {
                        Debug.LogWarning(Owner.Template.id + " has arrived to target room but no one is in there");
                        targets.Clear();
                        IsSkillWaitingForTarget = false;
                    }

                    return;
                }

                // Not the nearest door, we are still not at the right room
                if (currentDoor.Model.Id != door.Model.Id)
                    return;

                // Resume movement if stopped, before attacking the blocking door.
                if (!OwnerView.MovementController.IsOnMovement)
                    OwnerView.MovementController.ResumeAfterAttack();

                // Else the current door found is the nearest door in the path -> Attack the door, wont have an affect
                OwnerView.AiController.StartAttack(fightingTargets[0].AiController);

                return;
            }

            // If character is not visible, dont't stun!
            if (!fightingTargets[0].IsVisible)
                return;

            // Targeteable found, check if the it is in the target room
            if (fightingTargets[0].RoomGridX != GridTargetingX || fightingTargets[0].RoomGridY != GridTargetingY)
            {
                var enemyHealth = firstTargeteableAsUpdatableView.GameObject.GetComponent<Health>();

                // Enemy is dead, nothing to do
                if (!enemyHealth.IsAlive)
                    return;

                OwnerView.MovementController.FollowTarget(enemyHealth.transform);
                OwnerView.AiController.StartAttack(fightingTargets[0].AiController);
            }
            else
            {
                Debug.Log("StunningBlow: executing!");

                // Inside the target cell the enemy becomes the single target and the wait ends.
                targets.Clear();
                targets.Add(fightingTargets[0]);
                IsSkillWaitingForTarget = false;
            }
        }

        protected override SkillActionsSequence CreateActions(System.Action<bool> onExecutionSuccess)
        {
            if (!OwnerView.Health.IsAlive)
                return null;

            var actions = new SkillActionsSequence(Owner);

            // With no target there is nothing to stun, so no action sequence is returned.
            if (targets.Count < 1)
                return null;

            var stunDuration = GetFinalValue(StunDurationIndex);
            Debug.Log(OwnerView.name + ": Executing skill " + this + " on " + targets[0]);
            // Order matters: the hit on targets[0] comes first, then the skill is marked executed,
            // then the stun is applied for stunDuration.
            actions.Attack(targets[0]).SetAsExecuted(onExecutionSuccess).ApplyStatus(targets[0], StatusEffectLogic.EState.Stunned, stunDuration);

            return actions;
        }

        /// <summary>
        /// Index into the skill values that holds the stun duration.
        /// </summary>
        static readonly int StunDurationIndex = 0;
    }
}
