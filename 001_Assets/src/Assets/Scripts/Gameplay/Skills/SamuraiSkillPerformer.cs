/*
 * Runs a timed area-damage attack in which the caster plays a looping slash and is forced to
 * follow the farthest character or defense in the targeted room. Setup reads five skill values and
 * configures the serialized damage area. Initialize runs once and subscribes to the caster's death
 * event. Perform builds a DOTween sequence targeted at this component, so OnDeathEvent can
 * complete it through DOTween.Complete and stop the area and slash effect at once. References come
 * from the inspector rather than lookups.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Gameplay.AreaOfEffect;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    /// <summary>
    /// A skill performer for the SAMURAI, which will follow the farthest target in a room while dealing
    /// damage in an area over a number of intervals.
    /// On death, the SAMURAI will stop dealing damage.
    /// </summary>
    public class SamuraiSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject] private SkillSystem _skillSystem;
        [Inject] private FactionsSystem _factionsSystem;
        [Inject] private AudioSystem _audioSystem;

        private float _preparationDuration;
        private float _duration;
        private float _totalDamage;
        private int _intervals;
        private float _finishDuration;

        [SerializeField] private CharacterView _casterView;
        [SerializeField] private Animator _animator;
        [SerializeField] private DamageAreaOfEffect _damageArea;
        [SerializeField] private AnimationCurve _damageSpeed;

        [SerializeField]
        private ParticleSystem _fxSlash;
        
        /// <summary>
        /// Guards Initialize so the death handler is subscribed at most once.
        /// </summary>
        public bool IsInitialized { get; private set; }
        
        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }

            IsInitialized = true;

            _casterView.Health.MessageBus.Subscribe<Health.DeathEvent>(OnDeathEvent);
        }

        private void OnDeathEvent(IMessageBusEvent obj)
        {
            // Completes each tween whose target is this component. That includes the skill
            // sequence, because Perform tags it with SetTarget(this).
            DOTween.Complete(this);

            _damageArea.Stop();
            _fxSlash.Stop();
        }

        public void Perform()
        {
            // Candidates are not filtered by life or faction here. Every character and defense in
            // the room stays in the list, nearest first.
            List<ITargeteable> targets = FindTargets();
            targets = SortByDistance(targets);
            Sequence sequence = DOTween.Sequence();
            sequence.SetTarget(this);

            sequence.AppendCallback(() =>
            {
                _casterView.AiController.CanAttack = false;
                _animator.SetBool("SkillToggle", true);
            });
            sequence.AppendInterval(_preparationDuration);
            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillLoop", true);
                _damageArea.Play();
                _fxSlash.Play();

                // The last entry of the ascending sort is the farthest. In an empty room the area
                // and effect still play, without forced following.
                if (targets.Count > 0)
                {
                    _casterView.AiController.ForceFollowTarget(targets[targets.Count - 1].AiController);
                }
            });
            // Order of events: preparation, _duration of looping damage, _finishDuration,
            // animation toggled off, another _finishDuration, then attacks resume. For example,
            // with 1, 3 and 0.5 s, damage runs from 1 s to 4 s and attacks return at 5 s.
            sequence.AppendInterval(_duration);
            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillLoop", false);
                _damageArea.Stop();
                _fxSlash.Stop();
            });
            sequence.AppendInterval(_finishDuration);
            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);                
            });
            sequence.AppendInterval(_finishDuration);
            sequence.AppendCallback(() =>
            {
                _casterView.AiController.CanAttack = true;
            });
            
            sequence.Play();
        }

        public void Setup(Model.Skills.Skill skill)
        {
            _preparationDuration = skill.GetFinalValue(0);
            _duration = skill.GetFinalValue(1);
            _totalDamage = skill.GetFinalValue(2);
            // Value 3 is floored to whole cycles, so 4.8 gives 4.
            _intervals = Mathf.FloorToInt(skill.GetFinalValue(3));
            _finishDuration = skill.GetFinalValue(4);

            // Value 2 is truncated toward zero, so 12.9 becomes 12. It is set as both minimum and
            // maximum, so every cycle deals the same amount.
            int damagePerCycle = (int) _totalDamage;
            
            _damageArea.Initialize();
            _damageArea.MinDamage = damagePerCycle;
            _damageArea.MaxDamage = damagePerCycle;
            _damageArea.Cycles = _intervals;
            _damageArea.Duration = _duration;
            _damageArea.DamageSpeed = _damageSpeed;
        }

        /// <summary>
        /// Gathers characters, then defenses, from the caster's targeted room and sorts them
        /// nearest first.
        /// </summary>
        private List<ITargeteable> FindTargets()
        {
            List<ITargeteable> targets = new List<ITargeteable>();
            targets.AddRange(_skillSystem.FindCharactersInRoom(_casterView.Model.Skill.TargettedRoom));
            targets.AddRange(_skillSystem.FindDefensesInRoom(_casterView.Model.Skill.TargettedRoom));

            targets = SortByDistance(targets);

            return targets;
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
