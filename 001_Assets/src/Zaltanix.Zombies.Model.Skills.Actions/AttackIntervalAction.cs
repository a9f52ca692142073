/*
 * Keeps attacking the nearest enemy for a time window of _interval seconds, counting the window by
 * adding Time.deltaTime. Each round takes the single nearest enemy of the owner's faction, skips
 * it if it is a door obstacle, raises both AI wait flags, follows the target and starts an attack.
 * The round then waits until the attack-cycle flag is cleared. If the projectile flag clears first
 * during that wait, the status effect is applied once. The routine stops early only when the owner
 * is found dead at the start of a round.
 */
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Obstacles.Static;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class AttackIntervalAction : SkillAction
    {
        private CharacterView _ownerView;
        private float _interval;
        /// <summary>
        /// The value Max means no status effect is applied.
        /// </summary>
        private StatusEffectLogic.EState _status;
        private float _statusDuration;
        /// <summary>
        /// Holds the last followed transform, so FollowTarget is only re-issued when the target
        /// changes.
        /// </summary>
        Transform _lastTransform;

        public AttackIntervalAction(Character source, SkillActionsSequence sequence, CharacterView ownerView, float interval, StatusEffectLogic.EState status, float statusDuration) : base(source, sequence)
        {
            _status = status;
            _interval = interval;
            _ownerView = ownerView;
            _statusDuration = statusDuration;
            _lastTransform = null;
        }

        protected override IEnumerator PerformRoutine()
        {
            float currentTime = 0;
            
            while (currentTime < _interval)
            {
                
                // The death check runs once per round and not during the inner attack wait.
                if (!_ownerView.Health.IsAlive)
                {
                    yield break;
                }
                
                List<ITargeteable> enemies =  _ownerView.SightLogic.GetNearestEnemies(1, _ownerView.Model.Faction);
                if (enemies.Count < 1)
                {
                    currentTime += Time.deltaTime;
                    yield return null;
                }
                else
                {
                    IUpdatableView view = enemies[0] as IUpdatableView;
                    DoorObstacleView obstacleView = view.GameObject.GetComponent<DoorObstacleView>();
                    // A door in sight uses up window time but is never attacked.
                    if(obstacleView != null)
                    {
                        currentTime += Time.deltaTime;
                        yield return null;
                        continue;
                    }
                    
                    bool waitingForProjectile = true;
                    _ownerView.AiController.isSkillWaitingForProjectile = true;
                    _ownerView.AiController.isSkillWaitingForAttackCycle = true;
                    
                    Health targetHealth = view.GameObject.GetComponent<Health>();

                    if (_lastTransform != targetHealth.transform)
                    {
                        _ownerView.MovementController.FollowTarget(targetHealth.transform);
                        _lastTransform = targetHealth.transform;
                    }
                    
                    _ownerView.AiController.StartAttack(enemies[0].AiController);

                    // Frames spent in the attack cycle count toward the window. An attack that
                    // starts near the end can therefore finish after _interval has passed.
                    while (_ownerView.AiController.isSkillWaitingForAttackCycle)
                    {
                        currentTime += Time.deltaTime;
                            
                        if (waitingForProjectile && !_ownerView.AiController.isSkillWaitingForProjectile)
                        {
                            // The status lands only if the projectile resolved inside the window.
                            // For example, with _interval 2, a hit at 2.1 seconds applies nothing.
                            if(currentTime <= _interval && _status != StatusEffectLogic.EState.Max)
                                enemies[0].StatusEffect.Apply(_status, _statusDuration);
                            waitingForProjectile = false;
                        }

                        yield return null;
                    } 
                    
                    // Time is added again after the cycle, so rounds whose inner loop never ran
                    // still move currentTime toward _interval.
                    currentTime += Time.deltaTime;
                }
            }

            Debug.Log($"{_ownerView.name}: AttackInterval ended at {currentTime}");
            yield return null;
        }
    }
}
