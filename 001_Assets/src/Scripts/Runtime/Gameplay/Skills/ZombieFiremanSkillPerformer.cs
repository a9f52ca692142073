/*
 * Fires one pooled axe projectile at the first target found in the caster's targeted room, staged
 * over time with a DOTween sequence. Initialize must run before Perform so the caster view and
 * animator are cached. Setup must also run first, so that damage and wind-up time come from the
 * skill's final values. Perform turns off the caster's attacking and movement, waits out the
 * wind-up, launches the axe, then restores both after a fixed 0.3 second pause. Characters in the
 * room are chosen first, and defenses are only considered when no character is found.
 */
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class ZombieFiremanSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject] private SkillSystem _skillSystem;

        [Inject] private AudioSystem _audioSystem;

        /// <summary>
        /// Source of projectile instances, bound under the "bullets" id; LaunchAxe requests one by
        /// name on every cast.
        /// </summary>
        [Inject(Id = "bullets")]
        private PoolByType _bulletsPool;

        private AIEntityController _aiEntityController;
        private CharacterView _casterView;
        private Animator _animator;

        /// <summary>
        /// Key passed to the pool's Provide to select the axe projectile.
        /// </summary>
        private const string _bulletName = "axe";
        private float _finalDamage;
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
            // Checked before anything is scheduled, so a missing pool stops the cast without
            // locking the caster's attack or movement.
            if (_bulletsPool == null)
            {
                Debug.LogError("Zombie fireman skill performer is missing an object pool.");
                return;
            }

            var finalSequence = DOTween.Sequence();

            var targets = FindTargets();

            // With no targets the method returns before the sequence is played, so CanAttack and
            // movement are never switched off and need no restoring.
            if (targets.Count == 0)
            {
                Debug.LogError("Targets not found");
                return;
            }

            // The target is captured now, but its Position is only read when the launch callback
            // runs, so the axe aims at where the target stands after the wind-up.
            var target = targets[0];

            finalSequence.AppendCallback(() =>
            {
                _audioSystem.Play("Nemesis_Attack4");
                _casterView.AiController.CanAttack = false;
                _animator.SetBool("SkillToggle", true);
                _casterView.MovementController.ToggleMovementLogic(false);
            });

            finalSequence.AppendInterval(_preparationDuration);

            finalSequence.AppendCallback(() =>
            {
                LaunchAxe(target, _finalDamage);
            });

            // Fixed hold after the throw; the caster regains attack and movement 0.3 seconds after
            // the axe leaves, whatever the skill values are.
            finalSequence.AppendInterval(0.3f);

            finalSequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);
                _casterView.AiController.CanAttack = true;
                _casterView.MovementController.ToggleMovementLogic(true);
            });

            finalSequence.Play();
        }

        public void Setup(Skill skill)
        {
            // Final values are read by index, so the skill's value order must stay damage, wind-up
            // seconds, projectile speed.
            _finalDamage = skill.GetFinalValue(0);
            _preparationDuration = skill.GetFinalValue(1);
            _projectileSpeed = skill.GetFinalValue(2);
        }

        private System.Collections.Generic.List<ITargeteable> FindTargets()
        {
            System.Collections.Generic.List<ITargeteable> targets = new System.Collections.Generic.List<ITargeteable>();
            var targetableCharacters = _skillSystem.FindCharactersInRoom(_casterView.Model.Skill.TargettedRoom);
            targets.AddRange(targetableCharacters);
            // Defenses are queried only as a fallback: a room with one character and several
            // defenses yields a list holding just that character.
            if(targets.Count == 0)
            {
                var defenses = _skillSystem.FindDefensesInRoom(_casterView.Model.Skill.TargettedRoom);
                targets.AddRange(defenses);
            }
            return targets;
        }

        private void LaunchAxe(ITargeteable target, float damage)
        {
            var bullet = _bulletsPool.Provide(_bulletName);
            if (bullet == null)
            {
                Debug.LogError("Failed to find a bullet named axe in the bullets pool.");
                return;
            }

            // The pooled object must carry an IProjectile component; without it the cast ends with
            // an error log and no damage.
            var axeProyectile = bullet.GetComponent<IProjectile>();
            if (axeProyectile == null)
            {
                Debug.LogError("Object retrieved from the pool with type axe has no Bullet component attached.");
                return;
            }

            // The projectile is initialized on every launch, before FireInDirection is called.
            axeProyectile.Initialize();

            var origin = _casterView.transform.position;
            // The axe starts 1.5 units above the caster's pivot instead of at its feet.
            origin.y += 1.5f;
            var targetPosition = target.Position;
            // Only the horizontal side matters: with the caster at x 2, a target at x 5 gives
            // Vector3.right and a target at x -1 gives left; equal x also gives left because the
            // comparison is strict.
            axeProyectile.FireInDirection(_casterView, 
                origin, 
                Vector3.right * (origin.x < targetPosition.x ? 1 : -1), 
                damage);
        }
    }
}
