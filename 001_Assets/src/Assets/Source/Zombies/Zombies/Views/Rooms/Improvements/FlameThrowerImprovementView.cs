/*
 * Sets up the flame thrower's child splash attack from the improvement's damage stat and model
 * ranges, with cyclic attacks turned on.
 */
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Gameplay.Items.Weapons;
using Zaltanix.Zombies.Gameplay.Stats;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms.Improvements
{
	public class FlameThrowerImprovementView : RoomImprovementView
	{
		private SplashAreaAttackPerformer _attackPerformer;

		protected override void Show(RoomImprovement model)
		{
			if (!(model is FlameThrowerImprovement))
			{
				return;
			}

			base.Show(model);

			// This is set after base.Show here, so base.Show runs with whatever value the flag
			// held before.
			attackAsCycle = true;
			SetupAttackPerformer(model);
		}

		private void SetupAttackPerformer(RoomImprovement model)
		{
			_attackPerformer = GetComponentInChildren<SplashAreaAttackPerformer>();
			if (_attackPerformer == null)
			{
				Debug.LogError("Missing splash area attack performer in Flame Thrower");
				return;
			}

			var damage = (int) Stats.GetStatTotal(ImprovementStats.EStat.Damage);
			// Damage spreads from half to one and a half times the stat, floored: a stat of 7
			// gives 3 to 10.
			_attackPerformer.minDamage = Mathf.FloorToInt(damage * 0.5f);
			_attackPerformer.maxDamage = Mathf.FloorToInt(damage * 1.5f);
			_attackPerformer.damageIntervals = Mathf.FloorToInt(model.RangeOfSight);
			_attackPerformer.duration = model.AttackDuration;
			_attackPerformer.range = model.RangeOfAttack;

			_attackPerformer.Initialize();
		}
	}
}
