/*
 * Drops a poison cloud on the nearest target in the targeted room. Setup reads size, duration,
 * total damage, cycle count and preparation time. Perform finds targets and takes a pooled poison
 * object at once. It then runs a DOTween sequence: lock the caster, wait the preparation time,
 * configure the object's damage area and place it at the nearest target, then after the remaining
 * time unlock the caster and stop the particles. The object goes back to the pool through the
 * damage area's finish callback, not through the sequence. Initialize must run first; it caches
 * components and initializes the pool.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Gameplay.AreaOfEffect;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class ZombieBikerSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject] private SkillSystem _skillSystem;
        private AIEntityController _aiEntityController;
        private float _duration;
        private float _size;
        private float _totalDamage;
        private float _numberOfCycles;
        private float _preparationDuration;

        private ObjectPool _poisonPool;
        private CharacterView _casterView;
        private Animator _animator;

        public void Initialize()
        {
            _aiEntityController = GetComponent<AIEntityController>();
            _poisonPool = GetComponent<ObjectPool>();
            _casterView = GetComponent<CharacterView>();
            _animator = GetComponentInChildren<Animator>();
            _poisonPool.Initialize();
        }

        public void Perform()
        {
            // A missing pool is logged, and the skill is abandoned before the caster is locked.
            if (_poisonPool == null)
            {
                Debug.LogError("Zombie biker skill performer is missing an object pool.");
                return;
            }

            var targets = FindTargets();
            // No target means no sequence, so the caster stays free.
            if (targets.Count == 0) return;

            var sequence = DOTween.Sequence();
            sequence.AppendCallback(() =>
            {
                _casterView.AiController.CanAttack = false;
                _animator.SetBool("SkillToggle", true);
                _casterView.MovementController.ToggleMovementLogic(false, false);
            });
            sequence.AppendInterval(_preparationDuration);

            // Taken when Perform runs, so all the closures below share this one object.
            var poisonObject = _poisonPool.Provide();
            var damageArea = poisonObject.GetComponent<DamageAreaOfEffect>();
            var particlesArea = poisonObject.GetComponent<ParticleSystem>();
            sequence.AppendCallback(() =>
            {
                // The cloud is placed only if the object has both a particle system and a damage
                // area.
                if (particlesArea == null || damageArea == null) return;

                SetDamageAreaOfEffect(damageArea, particlesArea);
                // targets[0] is the nearest entry after sorting. Its position is read when this
                // callback runs, after the preparation wait.
                poisonObject.transform.position = targets[0].Position;
                particlesArea.Play();
                damageArea.Play();
            });
            // Example: a duration of 4 gives 2.5 s. Any duration below 2 is clamped to 0.5 s.
            sequence.AppendInterval(Mathf.Max(_duration - 1.5f, 0.5f));
            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);
                _casterView.AiController.CanAttack = true;
                _casterView.MovementController.ToggleMovementLogic(true, false);
                if (particlesArea == null || damageArea == null) return;
                // This only stops the particles; the pool object is freed by the damage area's
                // finish callback.
                particlesArea.Stop();
            });
            sequence.Play();
        }

        private void SetDamageAreaOfEffect(DamageAreaOfEffect area, ParticleSystem particles)
        {
            if (area == null) return;
            area.Initialize();
            area.Owner = _casterView;
            // Total damage is truncated to an int and used for both bounds, so damage does not
            // vary: 12.9 becomes 12 for min and max.
            area.MinDamage = (int)_totalDamage;
            area.MaxDamage = (int)_totalDamage;
            area.Cycles = (int)_numberOfCycles;
            area.Duration = _duration;
            // A straight 0-to-1 curve over the area's run.
            area.DamageSpeed = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            area.SetOnStartCallback(() =>
            {
                if (particles != null)
                {
                    particles.Play();
                }
            });
            area.SetOnFinishCallback(() =>
            {
                if (particles != null)
                {
                    // The particles came from the poison object, so this frees that same pooled
                    // object.
                    _poisonPool.Free(particles.gameObject);
                }
            });
        }

        /// <summary>
        /// Skill values by index: 0 size, 1 duration, 2 total damage, 3 cycles, 4 preparation
        /// delay.
        /// </summary>
        public void Setup(Model.Skills.Skill skill)
        {
            _size = skill.GetFinalValue(0);
            _duration = skill.GetFinalValue(1);
            _totalDamage = skill.GetFinalValue(2);
            _numberOfCycles = skill.GetFinalValue(3);
            _preparationDuration = skill.GetFinalValue(4);
        }

        private List<ITargeteable> FindTargets()
        {
            var targets = new List<ITargeteable>();
            targets.AddRange(_skillSystem.FindCharactersInRoom(_casterView.Model.Skill.TargettedRoom));
            // Defenses are added only when the room has no character, so characters always take
            // priority.
            if (targets.Count == 0)
            {
                targets.AddRange(_skillSystem.FindDefensesInRoom(_casterView.Model.Skill.TargettedRoom));
            }

            targets = SortByDistance(targets);
            return targets;
        }

        private List<ITargeteable> SortByDistance(List<ITargeteable> targets)
        {
            // Sorts in place, with nulls last and ties left in an unspecified order.
            targets.Sort((a, b) =>
            {
                if (a == null && b == null) return 0;
                if (a == null) return 1;
                if (b == null) return -1;
                var distanceA = Vector3.Distance(a.Position, transform.position);
                var distanceB = Vector3.Distance(b.Position, transform.position);
                if (distanceA < distanceB) return -1;
                if (distanceB < distanceA) return 1;
                return 0;
            });
            return targets;
        }
    }
}
