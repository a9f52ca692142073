/*
 * Runs a barbed wire improvement as two area effects found among its child objects: one deals a
 * fixed damage per cycle and one applies a non-stackable BoostedMovement status. Show sets both up
 * and subscribes to the message bus. Battle start and finish events play and stop the areas.
 * Target enter and leave events from the damage area change a count that switches an animator flag
 * and a looping sound. Clean relies on Show having found both areas, and it stops them and removes
 * the subscriptions.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Gameplay.AreaOfEffect;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.States.Events;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Rooms.Improvements
{
	public class BarbedWireImprovementView : RoomImprovementView
	{
		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private GameObject _visibleObject;

		[Header("Sound")]
		[SerializeField]
		private string _effectSoundName;

		private DamageAreaOfEffect _damageAreaOfEffect;
		private StatusAreaOfEffect _statusAreaOfEffect;

		[Inject]
		private BaseCampController _baseCampController;

		[Inject]
		private IMessageBus _messageBus;

		[Inject]
		private AudioSystem _audioSystem;

		/// <summary>
		/// Keeps Show from subscribing twice when it runs again without a Clean in between.
		/// </summary>
		private bool _isSubscribed;
		/// <summary>
		/// Number of targets now inside the damage area; Show and Clean reset it to 0.
		/// </summary>
		private int _enemiesAffectedCount;

		protected override void Show(RoomImprovement model)
		{
			if (!(model is BarbedWireImprovement))
			{
				return;
			}

			_enemiesAffectedCount = 0;

			// Clean and the battle handlers call into these, so they depend on Show having run
			// with a barbed wire model.
			_damageAreaOfEffect = GetComponentInChildren<DamageAreaOfEffect>();
			_statusAreaOfEffect = GetComponentInChildren<StatusAreaOfEffect>();

			attackAsCycle = false;
			SubscribeToEvents();
			base.Show(model);
			SetupDamageAreaOfEffect(model, _damageAreaOfEffect);
			SetupStatusAreaOfEffect(model, _statusAreaOfEffect);
		}

		public override void Clean()
		{
			_enemiesAffectedCount = 0;

			_damageAreaOfEffect.Stop();
			_statusAreaOfEffect.Stop();
			UnSubscribeToEvents();
			base.Clean();
		}

		public override void MakeVisible()
		{
			base.MakeVisible();

			_visibleObject.SetActive(true);
		}

		public override void MakeInvisible()
		{
			base.MakeInvisible();

			_visibleObject.SetActive(false);
		}

		private void SubscribeToEvents()
		{
			if (_isSubscribed)
			{
				return;
			}

			_isSubscribed = true;

			_messageBus.Subscribe<BattleStartedEvent>(OnBattleStartedEvent);
			_messageBus.Subscribe<BattleFinishedEvent>(OnBattleFinishedEvent);
			_messageBus.Subscribe<AreaOfEffect.TargetEnters>(OnEnemyEntersEvent);
			_messageBus.Subscribe<AreaOfEffect.TargetLeaves>(OnEnemyLeavesEvent);
		}

		private void UnSubscribeToEvents()
		{
			if (!_isSubscribed)
			{
				return;
			}

			_isSubscribed = false;

			_messageBus.UnSubscribe<BattleStartedEvent>(OnBattleStartedEvent);
			_messageBus.UnSubscribe<BattleFinishedEvent>(OnBattleFinishedEvent);
			_messageBus.UnSubscribe<AreaOfEffect.TargetEnters>(OnEnemyEntersEvent);
			_messageBus.UnSubscribe<AreaOfEffect.TargetLeaves>(OnEnemyLeavesEvent);
		}

		private void OnEnemyEntersEvent(IMessageBusEvent eventData)
		{
			var data = eventData as AreaOfEffect.TargetEnters;
			if (data == null)
			{
				return;
			}

			// The bus delivers enter and leave events from every area effect, so only this view's
			// damage area is counted and status area events are ignored.
			if (data.Source != _damageAreaOfEffect)
			{
				return;
			}

			_enemiesAffectedCount++;

			if (_enemiesAffectedCount > 0)
			{
				_animator.SetBool("IsEnemyAffected", true);
			}

			// The loop sound starts only on the first target, so later entries do not restart it.
			if (_enemiesAffectedCount == 1)
			{
				_audioSystem.Play(_effectSoundName, AudioSystem.EPlayMode.Loop);
			}
		}

		private void OnEnemyLeavesEvent(IMessageBusEvent eventData)
		{
			var data = eventData as AreaOfEffect.TargetLeaves;
			if (data == null)
			{
				return;
			}

			if (data.Source != _damageAreaOfEffect)
			{
				return;
			}

			_enemiesAffectedCount--;

			// The test below 1 also holds when the count has gone below zero.
			if (_enemiesAffectedCount < 1)
			{
				_animator.SetBool("IsEnemyAffected", false);
				_audioSystem.Stop(_effectSoundName);
			}
		}

		private void OnBattleStartedEvent(IMessageBusEvent eventData)
		{
			var damage = Stats.GetStatTotal(ImprovementStats.EStat.Damage);
			// With no damage the damage area stays off, while the status area plays in every
			// battle.
			if (damage > 0)
			{
				_damageAreaOfEffect.Play();
			}

			_statusAreaOfEffect.Play();
		}

		private void OnBattleFinishedEvent(IMessageBusEvent eventData)
		{
			_damageAreaOfEffect.Stop();
			_statusAreaOfEffect.Stop();
		}

		private void SetupDamageAreaOfEffect(RoomImprovement improvement, DamageAreaOfEffect areaOfEffect)
		{
			var totalDamage = Stats.GetStatTotal(ImprovementStats.EStat.Damage);

			// Total damage spread over the attack duration, rounded up and at least 1: a total of
			// 10 over 4 gives 2.5, then 3, and a total of 0 still gives 1.
			var damagePerSecond = Mathf.CeilToInt(Mathf.Max(totalDamage / improvement.AttackDuration, 1f));
			areaOfEffect.Duration = 320f;
			// Cycles scale with AttackDuration; for example, a duration of 0.5 gives 160 cycles
			// over the fixed 320.
			areaOfEffect.Cycles = Mathf.RoundToInt(areaOfEffect.Duration * improvement.AttackDuration);
			areaOfEffect.DamageSpeed = AnimationCurve.Linear(0, 1f, 1, 1f);
			// MinDamage and MaxDamage are equal, so the damage range collapses to the one value.
			areaOfEffect.MinDamage = damagePerSecond;
			areaOfEffect.MaxDamage = damagePerSecond;

			areaOfEffect.Initialize();
		}

		private void SetupStatusAreaOfEffect(RoomImprovement improvement, StatusAreaOfEffect areaOfEffect)
		{
			// The status lasts 360, longer than the 320 area duration, and does not stack on a
			// target.
			areaOfEffect.statusEffectDuration = 360f;
			areaOfEffect.stackableEffect = false;
			areaOfEffect.Duration = 320f;
			areaOfEffect.Cycles = Mathf.RoundToInt(areaOfEffect.Duration * improvement.AttackDuration);
			areaOfEffect.state = global::Zaltanix.Zombies.Utils.Behaviours.StatusEffectLogic.EState.BoostedMovement;

			areaOfEffect.Initialize();
		}
	}
}
