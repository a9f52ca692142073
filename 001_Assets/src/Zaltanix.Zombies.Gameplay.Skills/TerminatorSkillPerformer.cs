/*
 * Runs a timed minigun skill for a character. Setup reads six skill values. Perform looks for a
 * hostile target in the skill's targeted room and, if it finds one, builds a DOTween sequence: the
 * caster stops and winds up, hits one target repeatedly with rising damage, winds down, and then
 * gets movement and attacks back. FindTargets gathers the characters and defenses in that room,
 * drops dead, trap, barbed-wire and friendly ones, and sorts the rest nearest first. Initialize
 * and Setup must both run before Perform, because the sequence uses the cached view and animator
 * and the configured timings.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Skills
{
	public class TerminatorSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
	{
		[Inject] private SkillSystem _skillSystem;
		[Inject] private FactionsSystem _factionsSystem;
        [Inject] private AudioSystem _audioSystem;
        [Inject] private OneShotFXSystem _oneShotFxSystem;

		/// <summary>
		/// Maps tick progress from 0 to 1 onto the blend weight between initial and final damage.
		/// </summary>
		[SerializeField] private AnimationCurve _damageCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		private float _preparationDuration;
		private float _duration;
		private float _initialDamage;
		private float _finalDamage;
		private int _intervals;
        private float _finishDuration;
		
		private CharacterView _casterView;
		private Animator _animator;

		public void Initialize()
		{
			_casterView = GetComponent<CharacterView>();
			_animator = GetComponentInChildren<Animator>();
		}

		public void Perform()
		{
			var targets = FindTargets();
			// With no valid target, no sequence is built, so the caster is never frozen.
			if (targets.Count == 0) return;
			
			var sequence = DOTween.Sequence();
			sequence.AppendCallback(() =>
			{
				_casterView.MovementController.ToggleMovementLogic(false, false);
				_casterView.AiController.CanAttack = false;
				_animator.SetBool("SkillToggle", true);
                _audioSystem.Play("MiniGun_Attack1", AudioSystem.ECategory.SFX, 1f, AudioSystem.EPlayMode.Once, AudioSystem.EPriority.High);

            });
			sequence.AppendInterval(_preparationDuration);
			sequence.AppendCallback(() =>
			{
				_animator.SetBool("SkillLoop", true);
                _audioSystem.Play("MiniGun_Attack2_loop", AudioSystem.ECategory.SFX, 1f, AudioSystem.EPlayMode.Loop, AudioSystem.EPriority.Low);
            });
			// The target is fixed when the sequence is built, so every tick hits this same target.
			var target = SelectTarget(targets);
			
			var intervalTime = _duration / _intervals;
			for(var i = 0; i < _intervals; i++)
			{
				// alpha and damage are declared inside the loop, so each callback captures its own
				// values. Progress is i / _intervals, so the last tick uses (n-1)/n and never 1.
				// For example, with 4 intervals, a linear curve and damage from 10 to 50, the
				// ticks deal 10, 20, 30 and 40, and the animator speed goes 0.5, 0.625, 0.75 and
				// 0.875.
				var alpha = (float)i / _intervals;
				alpha = _damageCurve.Evaluate(alpha);
				var damage = Mathf.Lerp(_initialDamage, _finalDamage, alpha);
				sequence.AppendCallback(() =>
				{
					_animator.speed = Mathf.Lerp(0.5f, 1f, alpha);
					Damage(target, Mathf.RoundToInt(damage));
				});
				sequence.AppendInterval(intervalTime);
			}

			sequence.AppendCallback(() =>
			{
				_animator.SetBool("SkillLoop", false);
				_animator.speed = 1f;
				_audioSystem.Stop("MiniGun_Attack2_loop");
                _audioSystem.Play("MiniGun_Attack3", AudioSystem.ECategory.SFX, 1f, AudioSystem.EPlayMode.Once, AudioSystem.EPriority.High);
            });
			sequence.AppendInterval(_finishDuration);
			sequence.AppendCallback(() =>
			{
				_animator.SetBool("SkillToggle", false);
			});
			// A fixed extra second passes after the skill animation ends before the caster can
			// move and attack again.
			sequence.AppendInterval(1f);
			sequence.AppendCallback(() =>
			{
				_casterView.AiController.CanAttack = true;
				_casterView.MovementController.ToggleMovementLogic(true, false);
			});
			sequence.Play();
		}

		public void Setup(Model.Skills.Skill skill)
		{
			// Slots 0 to 5 hold preparation time, loop duration, initial damage, final damage,
			// tick count and finish time. The tick count is floored, so 4.9 gives 4 ticks, and 0
			// skips the damage loop.
			_preparationDuration = skill.GetFinalValue(0);
			_duration = skill.GetFinalValue(1);
			_initialDamage = skill.GetFinalValue(2);
			_finalDamage = skill.GetFinalValue(3);
			_intervals = Mathf.FloorToInt(skill.GetFinalValue(4));
			_finishDuration = skill.GetFinalValue(5);
		}

		private void Damage(ITargeteable target, int damage)
		{
			target.Health.ApplyDamage(_casterView, damage);
		}

		private ITargeteable SelectTarget(System.Collections.Generic.List<ITargeteable> targets)
		{
			return targets[0];
		}

		private System.Collections.Generic.List<ITargeteable> FindTargets()
		{
			var targets = new System.Collections.Generic.List<ITargeteable>();
			targets.AddRange(_skillSystem.FindCharactersInRoom(_casterView.Model.Skill.TargettedRoom));
			targets.AddRange(_skillSystem.FindDefensesInRoom(_casterView.Model.Skill.TargettedRoom));
			// Invalid targets are collected first and removed in a second pass, because removing
			// from a list while enumerating it throws.
			var targetToRemove = new System.Collections.Generic.List<ITargeteable>();

			foreach (var target in targets)
			{
				if (IsValidTarget(target))
				{
					continue;
				}
				targetToRemove.Add(target);
			}
			foreach (var target in targetToRemove)
			{
				targets.Remove(target);
			}
			
			targets = SortByDistance(targets);
			return targets;
		}

		private bool IsValidTarget(ITargeteable target)
		{
			if (!target.Health.IsAlive) return false;
			if (target is TrapImprovementView) return false;
			if (target is BarbedWireImprovementView) return false;
			if (_factionsSystem.IsFriend(target.Faction, _casterView.Faction)) return false;
			return true;
		}

		private System.Collections.Generic.List<ITargeteable> SortByDistance(System.Collections.Generic.List<ITargeteable> targets)
		{
			// Nulls sort last, and the others are ordered by distance from this transform, nearest
			// first. List.Sort is not stable, so targets at equal distance may swap.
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
