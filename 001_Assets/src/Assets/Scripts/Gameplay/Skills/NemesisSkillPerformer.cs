/*
 * Fires a line of pooled explosions from the caster toward the nearest valid enemy in the room its
 * skill targets. Initialize gathers the animator, pool and owner, and Setup copies five skill
 * values into the tuning fields. Perform then builds one DOTween sequence: a wind-up that freezes
 * the caster, one explosion per step with a pause after each, a release step, and a delayed return
 * of every pooled explosion. FindTargets, IsValidTarget and SortByDistance give Perform its
 * candidates, nearest first.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Gameplay.Effects;
using Zaltanix.Zombies.Gameplay.Explosions;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using UnityEngine;
using DG.Tweening;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    /// <summary>
    /// A skill performer that throws explosions at enemies.
    /// </summary>
    public class NemesisSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        /// <summary>
        /// These inspector values hold only until Setup overwrites all five from the skill.
        /// </summary>
        [SerializeField] private float _explosionsTravelDistance;
        [SerializeField] private float _timeBetweenExplosions;
        [SerializeField] private int _numberOfExplosions;
        [SerializeField] private float _damagePerExplosion;
        [SerializeField] private float _stunDuration;

        [Inject] private SkillSystem _skillSystem;
        [Inject] private FactionsSystem _factionsSystem;
        [Inject(Id = "mainCamera")] private CameraBoxedZoom _camera;
        
        /// <summary>
        /// _owner comes from the parent hierarchy and is set on every explosion and applier so hits
        /// count as its own. _casterView is the same object cast, and is null when the owner is not
        /// a CharacterView. Perform and FindTargets dereference it.
        /// </summary>
        private ITargeteable _owner;
        private CharacterView _casterView;
        
        private ObjectPool _explosionsPool;
        private Animator _animator;

        public void Initialize()
        {
            _animator = GetComponentInChildren<Animator>();
            _explosionsPool = GetComponent<ObjectPool>();
            _owner = GetComponentInParent<ITargeteable>();
            _casterView = _owner as CharacterView;
            // The pool must be initialized here before Perform can call Provide on it.
            _explosionsPool.Initialize();
        }

        public void Perform()
        {
            // Before Initialize runs, the pool is unassigned, so Perform logs and returns.
            if (_explosionsPool == null)
            {
                Debug.LogError("Nemesis skill performer is missing an object pool.");
                return;
            }
            
            List<ITargeteable> targets = FindTargets();
            
            // With no candidates no sequence is built, so the caster is never frozen.
            if (targets == null || targets.Count == 0)    
            {
                return;
            }
            
            // The list is sorted nearest first, so index 0 is the closest valid target. Only its
            // direction is used, not its distance.
            ITargeteable target = targets[0];
            Transform targetTransform = target.AiController.transform;
            Vector3 direction = targetTransform.position - transform.position;

            direction = direction.normalized;
            
            // Spacing between explosions. For example, travel 10 over 5 explosions gives 2,
            // placing them at 0, 2, 4, 6 and 8 units along direction, so the last lands one step
            // short of the full distance. With zero explosions the quotient is infinite, but the
            // loop below never reads it.
            float travelDistancePerExplosion = _explosionsTravelDistance / _numberOfExplosions;
            
            Sequence sequence = DOTween.Sequence();

            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", true);
                _casterView.AiController.CanAttack = false;
                _casterView.MovementController.ToggleMovementLogic(false);
            });
            // The run lasts 0.5 s of wind-up, plus one _timeBetweenExplosions pause per explosion,
            // plus 2 s before the pool is freed. For example, 0.5 + 5 × 0.4 + 2 = 4.5 s.
            sequence.AppendInterval(0.5f);

            for (int i = 0; i < _numberOfExplosions; i++)
            {
                // position is declared inside the loop, so each callback captures its own value.
                // All positions are fixed from where the caster stands when Perform is called.
                Vector3 position = transform.position + direction * (i * travelDistancePerExplosion);
                
                sequence.AppendCallback(() =>
                {
                    GameObject explosionObject = _explosionsPool.Provide();
                    Explosion explosion = explosionObject.GetComponent<Explosion>();

                    if (explosion == null)
                    {
                        Debug.LogError($"Object in nemesis skill performer is missing the Explosion component");
                        return;
                    }
                    
                    explosion.Initialize();
                    // Detaching from the pool's hierarchy keeps the explosion at its world
                    // position even if the caster moves during the sequence.
                    explosion.transform.SetParent(null);
                    explosion.transform.position = position;

                    explosion.Owner = _owner;
                    explosion.affectSelf = false;
                    explosion.duration = 0.5f;
                    explosion.Range = 2f;

                    // Both appliers are optional. A missing one skips that part of the effect, and
                    // the explosion still plays.
                    DealDamageEffectApplier damageApplier = explosion.GetComponent<DealDamageEffectApplier>();

                    if (damageApplier != null)
                    {
                        damageApplier.Owner = _owner;
                        damageApplier.amount = _damagePerExplosion;
                    }

                    LegacyStatucEffectApplier effectApplier = explosion.GetComponent<LegacyStatucEffectApplier>();

                    if (effectApplier != null)
                    {
                        effectApplier.Owner = _owner;
                        effectApplier.Status = StatusEffectLogic.EState.Stunned;
                        effectApplier.Duration = _stunDuration;
                        effectApplier.Value = 0;
                    }

                    // The shake lasts as long as the gap to the next explosion.
                    _camera.transform.DOShakePosition(_timeBetweenExplosions, Vector3.one, 10, 90, false, true);
                    explosion.Play();
                });
                
                sequence.AppendInterval(_timeBetweenExplosions);
            }

            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);                
                _casterView.AiController.CanAttack = true;
                _casterView.MovementController.ToggleMovementLogic(true);
            });
            sequence.AppendInterval(2f);
            // Two seconds after release, FreeAll takes back the explosions this pool handed out,
            // which leaves the last 0.5 s explosion time to finish.
            sequence.AppendCallback(() => _explosionsPool.FreeAll());

            sequence.Play();
        }

        public void Setup(Model.Skills.Skill skill)
        {
            // Skill value indices in order: 0 damage, 1 stun duration, 2 count, 3 travel distance,
            // 4 gap between explosions. The count is floored, so 3.7 gives 3.
            _damagePerExplosion = skill.GetFinalValue(0);
            _stunDuration = skill.GetFinalValue(1);
            _numberOfExplosions = Mathf.FloorToInt(skill.GetFinalValue(2));
            _explosionsTravelDistance = skill.GetFinalValue(3);
            _timeBetweenExplosions = skill.GetFinalValue(4);
        }
        private void ShakeCamera(float duration)
        {
        }

        private List<ITargeteable> FindTargets()
        {
            List<ITargeteable> targets = new List<ITargeteable>();
            targets.AddRange(_skillSystem.FindCharactersInRoom(_casterView.Model.Skill.TargettedRoom));
            targets.AddRange(_skillSystem.FindDefensesInRoom(_casterView.Model.Skill.TargettedRoom));

            // Invalid entries are removed in a second pass because removing from a List while a
            // foreach enumerates it throws.
            List<ITargeteable> toRemove = new List<ITargeteable>();

            foreach (var target in targets)
            {
                if (IsValidTarget(target))
                {
                    continue;
                }

                toRemove.Add(target);
            }

            foreach (var target in toRemove)
            {
                targets.Remove(target);
            }

            targets = SortByDistance(targets);
            
            return targets;
        }
        
        /// <summary>
        /// Rejects dead targets, traps, barbed wire, anything in a faction friendly to the caster,
        /// and the owner itself.
        /// </summary>
        private bool IsValidTarget(ITargeteable target)
        {
            if (!target.Health.IsAlive)
            {
                return false;
            }
                
            if (target is TrapImprovementView)
            {
                return false;
            }
                
            if (target is BarbedWireImprovementView)
            {
                return false;
            }
                
            if (_factionsSystem.IsFriend(target.Faction, _casterView.Faction))
            {
                return false;
            }

            if (target == _owner)
            {
                return false;
            }

            return true;
        }
        
        private List<ITargeteable> SortByDistance(List<ITargeteable> targets)
        {
            // Sorts in place by ascending distance from this performer, pushes nulls to the end,
            // and returns the same list instance.
            targets.Sort((a, b) =>
            {
                if (a == null && b == null)
                {
                    return 0;
                }

                if (a == null)
                {
                    return 1;
                }

                if (b == null)
                {
                    return -1;
                }

                float distanceToA = Vector3.Distance(a.Position, transform.position);
                float distanceToB = Vector3.Distance(b.Position, transform.position);

                if (distanceToA < distanceToB)
                {
                    return -1;
                }

                if (distanceToB < distanceToA)
                {
                    return 1;
                }

                return 0;
            });

            return targets;
        }
    }
}
