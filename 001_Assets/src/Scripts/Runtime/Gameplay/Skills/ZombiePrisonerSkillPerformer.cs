/*
 * Runs a timed area attack. After a wind-up, the caster plays damage and stun areas plus a splash
 * effect for a set duration, and it is sent after the last target in its distance-sorted list. It
 * then winds down in two steps before it may attack again. Setup copies five skill values and
 * configures both areas, so it must run before Perform. Initialize subscribes once to the caster's
 * death event. The sequence is tagged with this component as its DOTween target, which lets the
 * death handler cut it short and stop the areas and effect.
 */
using UnityEngine;
using DG.Tweening;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Defenses;
using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using static Zaltanix.Zombies.Utils.Behaviours.Health;
using Zaltanix.Zombies.Views.Characters;
using System.Collections.Generic;
using Zaltanix.Zombies.Gameplay.AreaOfEffect;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class ZombiePrisonerSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject] private SkillSystem _skillSystem;

        [Inject] private FactionsSystem _factionsSystem;

        [Inject] private AudioSystem _audioSystem;

        [SerializeField] private CharacterView _casterView;
        [SerializeField] private Animator _animator;
        [SerializeField] private DamageAreaOfEffect _damageArea;
        [SerializeField] private StunAreaOfEffect _stunArea;
        /// <summary>
        /// Curve handed unchanged to the damage area in Setup.
        /// </summary>
        [SerializeField] private AnimationCurve _damageSpeed;
        [SerializeField] private ParticleSystem _fxSplash;

        private float _preparationDuration;
        private float _duration;
        private float _totalDamage;
        private int _intervals;
        private float _finishDuration;

        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            // Guards against subscribing to the death event twice when Initialize is called again.
            if (IsInitialized) return;
            IsInitialized = true;

            _casterView.Health.MessageBus.Subscribe<DeathEvent>(OnDeathEvent);
        }

        private void OnDeathEvent(IMessageBusEvent obj)
        {
            // Completes every tween tagged with this component without firing callbacks. The
            // sequence jumps to its end, and its remaining steps, including the ones that restore
            // attack and movement, do not run.
            DOTween.Complete(this, false);

            _damageArea.Stop();
            _stunArea.Stop();
            _fxSplash.Stop();
        }

        public void Perform()
        {
            // Targets are gathered once when Perform is called and sorted nearest first; later
            // steps reuse this same list.
            var targets = SortByDistance(FindTargets());
            // SetTarget(this) is what lets OnDeathEvent find and complete this sequence through
            // DOTween.Complete(this).
            var finalSequence = DOTween.Sequence().SetTarget(this);
            finalSequence.AppendCallback(() =>
            {
                _casterView.AiController.CanAttack = false;

                _animator.SetBool("SkillToggle", true);

                _casterView.MovementController.ToggleMovementLogic(false);
            });

            finalSequence.AppendInterval(_preparationDuration);

            finalSequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillLoop", true);

                _damageArea.Play();
                _stunArea.Play();
                _fxSplash.Play();

                // Movement is switched back on during the active phase so the caster can follow
                // its target while the areas run.
                _casterView.MovementController.ToggleMovementLogic(true);
                if (targets.Count > 0)
                    _casterView.AiController.ForceFollowTarget(targets[targets.Count -1].AiController);
            });

            finalSequence.AppendInterval(_duration);

            finalSequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillLoop", false);

                _damageArea.Stop();
                _stunArea.Stop();
                _fxSplash.Stop();
                if (targets.Count > 0)
                    _casterView.AiController.ForceFollowTarget(targets[targets.Count - 1].AiController);
            });

            // The finish duration is waited twice. With wind-up 1, duration 3 and finish 0.5, the
            // caster may attack again 5 seconds after Perform.
            finalSequence.AppendInterval(_finishDuration);

            finalSequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);
                // Movement is stopped again for the second finish interval and only restored in
                // the last step.
                _casterView.MovementController.ToggleMovementLogic(false);
            });

            finalSequence.AppendInterval(_finishDuration);

            finalSequence.AppendCallback(() =>
            {
                _casterView.AiController.CanAttack = true;

                _casterView.MovementController.ToggleMovementLogic(true);
            });

            finalSequence.Play();
        }

        public void Setup(Skill skill)
        {
            _preparationDuration = skill.GetFinalValue(0);
            _duration = skill.GetFinalValue(1);
            _totalDamage = skill.GetFinalValue(2);
            // The interval count is floored, so a final value of 2.9 gives 2 cycles.
            _intervals = Mathf.FloorToInt(skill.GetFinalValue(3));
            _finishDuration = skill.GetFinalValue(4);

            // The whole total damage, truncated to an int (12.7 gives 12), is written as both the
            // minimum and the maximum, so the area has a single damage value.
            var damagePerDuration = (int)_totalDamage;
            // Both areas are initialized before their settings are assigned; Setup has to run
            // again after a skill's values change.
            _damageArea.Initialize();
            _damageArea.MinDamage = damagePerDuration;
            _damageArea.MaxDamage = damagePerDuration;
            _damageArea.Cycles = _intervals;
            _damageArea.Duration = _duration;
            _damageArea.DamageSpeed = _damageSpeed;

            _stunArea.Initialize();
            _stunArea.Cycles = _intervals;
            _stunArea.Duration = _duration;
        }

        private List<ITargeteable> FindTargets()
        {
            System.Collections.Generic.List<ITargeteable> targets = new System.Collections.Generic.List<ITargeteable>();
            targets.AddRange(_skillSystem.FindCharactersInRoom(_casterView.Model.Skill.TargettedRoom));
            // Characters and defenses are combined here, unlike the fallback-only lookup in the
            // fireman skill.
            targets.AddRange(_skillSystem.FindDefensesInRoom(_casterView.Model.Skill.TargettedRoom));
            targets = SortByDistance(targets);
            return targets;
        }

        private List<ITargeteable> SortByDistance(List<ITargeteable> targets)
        {
            targets.Sort((a, b) =>
            {
                // Null entries sort to the end of the list. List.Sort is not stable, so targets at
                // equal distance may come out in any order.
                if (a == null && b == null)
                    return 0;
                if (a == null)
                    return 1;
                if (b == null)
                    return -1;
                // Distances are measured from this component's transform, read each time the
                // comparer runs.
                var distA = Vector3.Distance(a.Position, transform.position);
                var distB = Vector3.Distance(b.Position, transform.position);
                if (distA < distB)
                    return -1;
                if (distB < distA)
                    return 1;
                return 0;
            });
            return targets;
        }
    }
}
