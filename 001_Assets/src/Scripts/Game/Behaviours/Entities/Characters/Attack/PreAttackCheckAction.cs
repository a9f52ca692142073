/*
 * Behavior tree action that holds an entity in its pre-attack phase until the target is close
 * enough. It then switches the shared flags from pre-attacking to attacking and locks the target.
 * Each update may first retarget to the nearest non-obstacle enemy, at most once per half second,
 * and re-issues a follow order when the mover has gone idle. Success needs owner and target in the
 * same grid row and within AttackRange on the x axis. Both health transforms are cached in
 * OnStart, and the target's is refreshed when the target changes.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Obstacles;
using UnityEngine;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Attack
{
    public class PreAttackCheckAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public SharedAIEntityController TargeteableEntity;
        public SharedBool PreAttacking;
        public SharedBool Attacking;
        public SharedFloat AttackRange;
        public SharedBool DebugEnabled;

        /// <summary>
        /// Health transform of the current target; the row and range checks read it, so it must be
        /// updated whenever TargeteableEntity changes.
        /// </summary>
        private Transform _targetEntityTransform;
        private Transform _ownerEntityTransform;
        /// <summary>
        /// Null when the owner is not a CharacterView, in which case follow orders are skipped.
        /// </summary>
        private MovementController _movementController;
        private SightLogic _sightLogic;
        /// <summary>
        /// Minimum seconds between retarget attempts; the timer accumulates only while the current
        /// target is not an obstacle.
        /// </summary>
        private const float _reTargetDelay = 0.5f;
        private float _reTargetTimeElapsed;

        public override void OnStart()
        {
            _targetEntityTransform = TargeteableEntity.Value.OwnerTargeteable.Health.transform;
            _ownerEntityTransform = OwnerEntity.Value.OwnerTargeteable.Health.transform;
            Initialize(OwnerEntity.Value.OwnerTargeteable);
            base.OnStart();
        }

        /// <summary>
        /// Caches the owner's movement controller and sight logic and resets the retarget timer;
        /// OnStart calls it, so each run waits a full half second before it can retarget.
        /// </summary>
        public void Initialize(ITargeteable owner)
        {
            if (owner is CharacterView)
            {
                _movementController = (owner as CharacterView).MovementController;
            }
            else
            {
                _movementController = null;
            }

            _sightLogic = owner.AiController.EntitySight;
            _reTargetTimeElapsed = 0;
        }

        public override TaskStatus OnUpdate()
        {
            // An obstacle target is never swapped out here, so an entity facing an obstacle keeps
            // that target for the rest of this task.
            if (TargeteableEntity.Value.OwnerTargeteable.TargeteableType != ETargeteableType.Obstacle)
            {
                _reTargetTimeElapsed += Time.deltaTime;
                if (_reTargetTimeElapsed >= _reTargetDelay)
                {
                    Model.Combat.Faction faction = OwnerEntity.Value.OwnerTargeteable.Faction;
                    var list = _sightLogic.GetNearestEnemies(1, faction);
                    // Switches only when the nearest enemy is not an obstacle and differs from the
                    // current target. Otherwise the timer keeps its value, so retargeting is tried
                    // again next frame.
                    bool hasNewTarget = list.Count > 0 && list[0].TargeteableType != ETargeteableType.Obstacle && list[0] != TargeteableEntity.Value.OwnerTargeteable;
                    if (hasNewTarget)
                    {
                        if (DebugEnabled.Value)
                        {
                            Debug.Log(OwnerEntity.Value.OwnerTargeteable.AiController.name + " -> Updating to the closest target! " + list[0].AiController.name);
                        }
                        TargeteableEntity.Value = list[0].AiController;
                        if (_movementController != null)
                        {
                            _movementController.FollowTarget(TargeteableEntity.Value.transform);    
                        }
                        _targetEntityTransform = TargeteableEntity.Value.OwnerTargeteable.Health.transform;
                        _reTargetTimeElapsed = 0;
                        return TaskStatus.Running;
                    }
                }
            }
            
            // Hack: para evitar que pierda el follow target en el preattack
            if (_movementController != null && _movementController.Locomotion.State == Utils.Behaviours.AdvancedLocomotion.EState.Idle && _movementController.WaitingForSeeker == false)
            {
                if (DebugEnabled.Value)
                {
                    Debug.Log(OwnerEntity.Value.OwnerTargeteable.AiController.name + " -> Refollowing target in preattack! " + TargeteableEntity.Value.OwnerTargeteable.AiController.name);
                }
                _movementController.FollowTarget(TargeteableEntity.Value.transform);
                return TaskStatus.Running;
            }
            // Each position is converted to a cell on that entity's own grid. A row difference
            // under 1 counts as the same row; for example, y 2.0 and 2.6 match, but 2.0 and 3.0 do
            // not.
            Vector2 ownerGridPosition = OwnerEntity.Value.GridMovingThrough.ConvertToGridPosition(_ownerEntityTransform.position);
            Vector2 targetGridPosition = TargeteableEntity.Value.GridMovingThrough.ConvertToGridPosition(_targetEntityTransform.position);
            bool areInSameRow = System.Math.Abs(ownerGridPosition.y - targetGridPosition.y) < 1;
            if(!areInSameRow)
            {
                return TaskStatus.Running;
            }
            
            if (_targetEntityTransform.position.z > -1.5f)
            {
                if (_targetEntityTransform.position.z < -3.5f)
                {
                    return TaskStatus.Running;
                }
            }
            
            
            // Range is the x distance only; with AttackRange 2 and the owner at x 5, a target at x
            // 6.5 passes, while one at x 7.5 keeps the task Running.
            if (Mathf.Abs(_ownerEntityTransform.position.x - _targetEntityTransform.position.x) > AttackRange.Value)
            {
                return TaskStatus.Running;
            }
            
            if (DebugEnabled.Value)
            {
                Debug.Log(_ownerEntityTransform.name + ": fixing attack at " + _targetEntityTransform.name + " at distance " + Vector3.Distance(_ownerEntityTransform.position, _targetEntityTransform.position));
            }
	
            // The shared flags change only on this success path; every Running return leaves
            // PreAttacking and Attacking as they were.
            PreAttacking.Value = false;
            Attacking.Value = true;
            OwnerEntity.Value.SetTargetLocked(TargeteableEntity.Value);
            return TaskStatus.Success;
        }

        /// <summary>
        /// Returns the nearest of up to ten enemies that IsValidTarget accepts, or null when none
        /// qualifies.
        /// </summary>
        private ITargeteable FindClosestEnemy()
        {
            Model.Combat.Faction faction = OwnerEntity.Value.OwnerTargeteable.Faction;
            var list = _sightLogic.GetNearestEnemies(10, faction);

            foreach (var target in list)
            {
                if (IsValidTarget(target))
                {
                    return target;
                }
            }

            return null;
        }

        private bool IsValidTarget(ITargeteable target)
        {
            if (target == null)
            {
                return false;
            }

            if (target == TargeteableEntity.Value.OwnerTargeteable)
            {
                return false;
            }

            if (target is ObstacleView)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the retarget step in OnUpdate, this caches the AI controller's transform as the
        /// target transform, not the health transform.
        /// </summary>
        private void FocusOnTarget(ITargeteable target)
        {
            TargeteableEntity.Value = target.AiController;
            var aiControllerTransform = target.AiController.transform;
            _targetEntityTransform = aiControllerTransform;
                
            if (_movementController != null)
            {
                _movementController.FollowTarget(aiControllerTransform);    
            }
        }

        private void RefreshReTargetLogic()
        {
            _reTargetTimeElapsed += Time.deltaTime;
        }

        private bool CanReTarget()
        {
            return _reTargetTimeElapsed >= _reTargetDelay;
        }

        private void ResetReTargetLogic()
        {
            _reTargetTimeElapsed = 0;
        }
    }
}
