/*
 * Throws the caster's first weapon at the nearest valid enemy in the skill's targeted room, opens
 * a stun area where it lands, then returns it to the caster's first weapon pivot. Initialize
 * caches the CharacterView and animator, and Setup stores a preparation time and an effect
 * duration. Perform builds a DOTween sequence: freeze the caster for the preparation time, throw
 * and stun if a target exists, then reattach the weapon and release the caster. FindTargets
 * filters and sorts candidates nearest first, and SelectTarget picks from that list.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Gameplay.AreaOfEffect;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using DG.Tweening;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class RedneckSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject] private SkillSystem _skillSystem;
        [Inject] private FactionsSystem _factionsSystem;

        /// <summary>
        /// _preparationDuration is skill value 0 and _duration is value 1. _duration sets both the
        /// stun area's length and the pause after the throw.
        /// </summary>
        private float _preparationDuration;
        private float _duration;

        private CharacterView _casterView;
        private Animator _animator;
        
        public void Initialize()
        {
            _casterView = GetComponent<CharacterView>();
            _animator = GetComponentInChildren<Animator>();
        }

        public void Perform()
        {
            Sequence sequence = DOTween.Sequence();

            sequence.AppendCallback(() =>
            {
                _casterView.MovementController.ToggleMovementLogic(false);
                _casterView.AiController.CanAttack = false;
                _animator.SetBool("SkillToggle", true);
            });
            sequence.AppendInterval(_preparationDuration);

            // These lookups and the unparenting run as soon as Perform is called, not inside the
            // sequence. The weapon leaves the pivot hierarchy before the preparation starts and
            // stays at its world position. The caster needs at least one weapon view.
            WeaponView weaponView = _casterView.WeaponViews[0];
            StatusAreaOfEffect areaOfEffect = weaponView.GetComponentInChildren<StatusAreaOfEffect>();

            weaponView.transform.SetParent(null);

            // Targets are gathered now, so the list reflects the room at call time, while the pick
            // happens when the preparation ends. With no targets, the throw and its pause are
            // skipped and the release step follows the preparation directly.
            List<ITargeteable> targets = FindTargets();
            if (targets.Count > 0)
            {
                sequence.AppendCallback(() =>
                {
                    ITargeteable target = SelectTarget(targets);
                    
                    // direction points from the target back toward the caster. For example, caster
                    // (0,0,0) and target (4,0,0) give direction (-1,0,0) and offset (0.5,1,0), so
                    // the weapon lands at (4.5,1,0).
                    Vector3 direction = (transform.position - target.Position).normalized;

                    Vector3 offset = direction + Vector3.right * 1.5f + Vector3.up;
                    
                    // Rotation and movement each take 0.5 s and run beside the sequence rather
                    // than inside it. The following _duration pause therefore starts at the throw,
                    // not at the landing.
                    weaponView.transform.DORotate(Vector3.right * 90, 0.5f);
                    
                    weaponView.transform.DOMove(target.Position + offset, 0.5f).OnComplete(() =>
                    {
                        // Without a StatusAreaOfEffect under the weapon, it still flies and
                        // returns, but no stun is applied.
                        if (areaOfEffect == null)
                        {
                            return;
                        }
                        
                        areaOfEffect.Duration = _duration;
                        areaOfEffect.state = StatusEffectLogic.EState.Stunned;
                        // The area is set up on each use as one Stunned cycle lasting _duration,
                        // and only then initialized and played.
                        areaOfEffect.Cycles = 1;
                        areaOfEffect.Initialize();                    
                        areaOfEffect.Play();
                    });
                });
                
                sequence.AppendInterval(_duration);
            }
            
            sequence.AppendCallback(() =>
            {
                // Reattaching to the first pivot and zeroing the local transform undoes both the
                // unparenting and the throw's move and rotation.
                weaponView.transform.SetParent(_casterView.WeaponPivots[0]);
                weaponView.transform.localPosition = Vector3.zero;
                weaponView.transform.localRotation = Quaternion.identity;
                
                _animator.SetBool("SkillToggle", false);
                _casterView.AiController.CanAttack = true;
                _casterView.MovementController.ToggleMovementLogic(true);
            });

            sequence.Play();
        }

        public void Setup(Model.Skills.Skill skill)
        {
            _preparationDuration = skill.GetFinalValue(0);
            _duration = skill.GetFinalValue(1);
        }

        private ITargeteable SelectTarget(List<ITargeteable> targets)
        {
            // Targets arrive sorted nearest first, so this returns the closest one. The caller
            // checks that the list is not empty.
            return targets[0];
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
        /// Rejects dead targets, traps, barbed wire and anything in a faction friendly to the
        /// caster.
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
            
            return true;
        }
        
        private List<ITargeteable> SortByDistance(List<ITargeteable> targets)
        {
            // Sorts in place by ascending distance from this performer and pushes nulls to the
            // end.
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
