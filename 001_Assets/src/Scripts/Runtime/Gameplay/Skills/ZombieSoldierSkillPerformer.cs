/*
 * Lobs an acid projectile effect at the first defense in the caster's targeted room. When it
 * lands, the caster's AI controller performs an attack on that defense with a multiplier.
 * Initialize caches the caster view and animator, and Setup copies the multiplier, wind-up time
 * and projectile speed; both must run before Perform. The flight time is computed up front from
 * distance and speed, and the sequence waits exactly that long after launch, so the explosion and
 * attack line up with the end of the jump. Only defenses are ever targeted; with none, the skill
 * does nothing.
 */
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Defenses;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Behaviours;
using static Zaltanix.Zombies.Utils.Behaviours.Health;
using Zaltanix.Zombies.Systems;
using DG.Tweening;
using Zaltanix.Zombies.Behaviours;
using System.Collections.Generic;
using Zaltanix.Zombies.Views.Characters;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class ZombieSoldierSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject] private SkillSystem _skillSystem;

        [Inject] private AudioSystem _audioSystem;

        [SerializeField] private ParticleSystem _acidProyectile;
        [SerializeField] private ParticleSystem _acidExplosion;
        /// <summary>
        /// Name passed to the audio system when the projectile is launched.
        /// </summary>
        [SerializeField] private string _soundSkillName;
        private AIEntityController _aiEntityController;
        private CharacterView _casterView;
        private Animator _animator;

        private float _damageMultiplier;
        private float _preparationDuration;
        private float _projectileSpeed;

        public void Initialize()
        {
            _aiEntityController = GetComponent<AIEntityController>();
            _casterView = GetComponent<CharacterView>();
            _animator = GetComponentInChildren<Animator>();
        }

        public void Perform()
        {
            // Both particle systems are serialized references; if either is missing the cast stops
            // before any state changes.
            if (_acidProyectile == null || _acidExplosion == null)
            {
                Debug.LogError("Zombie biker skill performer is missing an object pool.");
                return;
            }

            var targets = FindTargets();

            // No defenses means an early return before the caster's attack or movement flags are
            // touched.
            if (targets.Count == 0) return;

            var finalSequence = DOTween.Sequence();

            finalSequence.AppendCallback(() =>
            {
                _casterView.AiController.CanAttack = false;

                _animator.SetBool("SkillToggle", true);

                _casterView.MovementController.ToggleMovementLogic(false);
            });

            finalSequence.AppendInterval(_preparationDuration);

            // Computed when Perform runs, from the caster's position before the wind-up. 6 units
            // at speed 3 gives a 2 second flight, and a speed of 0 gives an infinite time.
            var proyectileTime = Vector3.Distance(targets[0].Position, _casterView.Position) / _projectileSpeed;

            finalSequence.AppendCallback(() =>
            {
                _audioSystem.Play(_soundSkillName);

                var origin = _casterView.Position;
                // Launch point is 1.5 units above the caster's position.
                origin.y += 1.5f;
                _acidProyectile.transform.position = origin;

                var targetPoint = targets[0].Position;

			    // One jump with power 0.4 toward the target position read at launch, lasting the
			    // precomputed flight time.
			    _acidProyectile.transform.DOJump(targetPoint, 0.4f, 1, proyectileTime);
                _acidProyectile.Play();
            });

            // Waits exactly the flight time so the next step runs as the jump ends.
            finalSequence.AppendInterval(proyectileTime);

            finalSequence.AppendCallback(() =>
            {
                // The explosion is placed at the target's position at landing time.
                _acidExplosion.transform.position = targets[0].Position;

                _acidProyectile.Stop();
                _acidExplosion.Play();

                _animator.SetBool("SkillToggle", false);

                _casterView.AiController.CanAttack = true;

                _casterView.MovementController.ToggleMovementLogic(true);

                // The attack is applied last, after the caster's attack and movement have been
                // restored.
                _casterView.AiController.PerformAttackLegacy(targets[0].AiController, _damageMultiplier);
            });

            finalSequence.Play();
        }

        public void Setup(Skill skill)
        {
            // Final values are read by index: 0 damage multiplier, 1 wind-up seconds, 2 projectile
            // speed.
            _damageMultiplier = skill.GetFinalValue(0);
            _preparationDuration = skill.GetFinalValue(1);
            _projectileSpeed = skill.GetFinalValue(2);
        }

        private List<ITargeteable> FindTargets()
        {
            System.Collections.Generic.List<ITargeteable> targets = new System.Collections.Generic.List<ITargeteable>();
            var defenses = _skillSystem.FindDefensesInRoom(_casterView.Model.Skill.TargettedRoom);
            targets.AddRange(defenses);
            return targets;
        }
    }
}
