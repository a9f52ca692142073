/*
 * Performs a rapid series of attacks spread over the enemies in the skill's targeted room, with
 * damage ramping up. FindTargets gathers characters and defences in that room, drops dead ones,
 * traps, barbed wire and friends, and sorts the rest nearest first. Perform builds one DOTween
 * sequence: a preparation wait, `_attacksCount` attack steps that cycle through the targets, and a
 * closing step that restores AI and movement and moves the caster into the targeted room. Setup
 * derives the attack count, spacing and animation speed from skill values. It reads `_animator`,
 * so Initialize must run first.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using DG.Tweening;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class LaraSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject] private SkillSystem _skillSystem;
        [Inject] private FactionsSystem _factionsSystem;
        [Inject] private SquadController _squadController;

        private CharacterView _casterView;

        private Animator _animator;

        private int _attacksCount;
        
        private int _attacksPerformed;
        
        private float _duration;
        
        private float _maxMultiplier;
        
        private int _targetIndex;

        private float _preparationTime;

        private float _timeBetweenAttacks;

        public void Initialize()
        {
            _casterView = GetComponent<CharacterView>();
            _animator = GetComponentInChildren<Animator>();
        }

        public void Perform()
        {
            var targets = FindTargets();
            if (targets.Count < 1)
                return;

            // Resetting both counters makes every cast start its damage ramp at 1x and its
            // targeting at the nearest enemy.
            _attacksPerformed = 0;
            _targetIndex = 0;
            var seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", true);
                _casterView.AiController.CanAttack = false;
                _casterView.MovementController.ToggleMovementLogic(false, false);
            });

            seq.AppendInterval(_preparationTime);

            // Targets are assigned while the sequence is built, round-robin over the sorted list.
            // For example, with 3 targets and 5 attacks the order is 0, 1, 2, 0, 1.
            for (int i = 0; i < _attacksCount; i++)
            {
                var target = SelectTarget(targets);
                if (target == null)
                    continue;

                _targetIndex = (_targetIndex + 1) % targets.Count;
                
                seq.AppendCallback(() =>
                {
                    _animator.SetTrigger("SkillAction");
                });
                // The damage lands 0.04s after the SkillAction trigger. The interval below
                // subtracts those 0.04s so each step lasts `_timeBetweenAttacks` in total.
                seq.AppendInterval(0.04f);
                seq.AppendCallback(() =>
                {
                    // `_attacksPerformed` is read when each callback fires, so the multiplier
                    // grows per hit. With 4 attacks and a max of 2, the hits deal 1, 1.25, 1.5 and
                    // 1.75 times damage, because the ratio only reaches 3/4 on the last hit.
                    var damageMultiplier = (float) _attacksPerformed / (float) _attacksCount;
                    var finalDamageMultiplier = Mathf.Lerp(1f, _maxMultiplier, damageMultiplier);
                    // `target` is declared inside the loop body, so each callback keeps the target
                    // chosen for its own step.
                    _casterView.AiController.PerformAttackLegacy(target.AiController, finalDamageMultiplier);
                    _attacksPerformed++; 
                });
                seq.AppendInterval(_timeBetweenAttacks - 0.04f);
            }

            seq.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);
                _casterView.AiController.CanAttack = true;
                _casterView.MovementController.ToggleMovementLogic(true, false);
                var skill = _casterView.Model.Skill;
                _squadController.MoveCharacterToPositionInGrid(_casterView, skill.TargettedRoom.X, skill.TargettedRoom.Y, forceMovement:true);
            });

            seq.Play();
        }

        public void Setup(Model.Skills.Skill skill)
        {
            // Fractional counts are floored, so a skill value of 3.7 gives 3 attacks.
            _attacksCount = Mathf.FloorToInt(skill.GetFinalValue(0));
            _duration = skill.GetFinalValue(1);
            _maxMultiplier = skill.GetFinalValue(2);
            _preparationTime = skill.GetFinalValue(3);

            // The total duration is split evenly; for example, 2 seconds over 4 attacks gives 0.5s
            // per attack.
            _timeBetweenAttacks = _duration / _attacksCount;
            
            var clips = _animator.runtimeAnimatorController.animationClips;
            foreach (var clip in clips)
            {
                if (clip.name != "Character_Lara@SkillAction")
                    continue;

                // Scales the action clip to fit one attack slot; for example, a 1s clip with 0.5s
                // spacing gets speed 2.
                var speed = clip.averageDuration / _timeBetweenAttacks;
                _animator.SetFloat("SkillActionSpeed", speed);
            }
        }

        private ITargeteable SelectTarget(List<ITargeteable> targets)
        {
            // `_targetIndex` stays in range because Perform wraps it modulo the target count after
            // each selection.
            return targets[_targetIndex];
        }
        
        private List<ITargeteable> FindTargets()
        {
            // Find all valid targets
            var targets = new List<ITargeteable>();
            targets.AddRange(_skillSystem.FindCharactersInRoom(_casterView.Model.Skill.TargettedRoom));
            targets.AddRange(_skillSystem.FindDefensesInRoom(_casterView.Model.Skill.TargettedRoom));

            // Invalid entries are collected first and removed afterwards, because removing from
            // `targets` inside its own foreach would throw.
            var invalidTargets = new List<ITargeteable>();
            foreach(var target in targets)
            {
                if(IsValidTarget(target))
                    continue;

                invalidTargets.Add(target);
            }

            foreach(var target in invalidTargets)
            {
                targets.Remove(target);
            }

            //Order targets by distance
            targets = SortByDistance(targets);

            return targets;
        }
        
        private bool IsValidTarget(ITargeteable target)
        {
            // Dead targets are rejected before the type and faction checks.
            if (!target.Health.IsAlive)
                return false;

            // Ignore traps
            if (target is TrapImprovementView)
                return false;

            // Ignore barbed wire
            if (target is BarbedWireImprovementView)
                return false;

            if (_factionsSystem.IsFriend(target.Faction, _casterView.Faction))
                return false;

            return true;
        }

        private List<ITargeteable> SortByDistance(List<ITargeteable> targets)
        {
            targets.Sort((a, b) =>
            {
                if (a == null && b == null)
                    return 0;

                if (a == null)
                    return 1;

                if (b == null)
                    return -1;

                // Distances are measured from this caster's transform, so the nearest enemy comes
                // first.
                var distanceA = Vector3.Distance(a.Position, transform.position);
                var distanceB = Vector3.Distance(b.Position, transform.position);
                if (distanceA < distanceB)
                    return -1;

                if (distanceB < distanceA)
                    return 1;

                return 0;
            });

            return targets;
        }
    }
}
