/*
 * Holds flat and percentage modifiers for a room improvement's four stats on top of level-based
 * base values from the RoomImprovement model. Show fills both dictionaries with zeros when they
 * hold fewer than four entries, so it must run before any modifier call; Clean empties them.
 * Unlike the character version, changes are only stored and are read back through GetStatTotal,
 * with no push to other components. The percentage also applies to the base value alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Zaltanix.Core.Analytics;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Gameplay.Stats
{
	public class ImprovementStats : View<RoomImprovement>, IEnumerable<ImprovementStats.EStat>, IStats<ImprovementStats.EStat>
	{
		public enum EStat
		{
			Health,
			Damage,
			AttackSpeed,
			Range,
		}

		[Inject] private IAnalyticsProvider _analytics = null;
		Dictionary<EStat, float> _flatModifiers;
		Dictionary<EStat, float> _percentageModifiers;

		protected override void Show(RoomImprovement model)
		{
			if(_flatModifiers == null)
			{
				_flatModifiers = new Dictionary<EStat, float>(4);
			}
			// A full set of four entries is kept across repeated Show calls. If any entry is
			// missing, all four are reset to zero, including ones that held modifiers.
			if(_flatModifiers.Count < 4)
			{
				_flatModifiers[EStat.Health] = 0.0f;
				_flatModifiers[EStat.Damage] = 0.0f;
				_flatModifiers[EStat.AttackSpeed] = 0.0f;
				_flatModifiers[EStat.Range] = 0.0f;
			}

			if(_percentageModifiers == null)
			{
				_percentageModifiers = new Dictionary<EStat, float>(4);
			}
			if(_percentageModifiers.Count < 4)
			{
				_percentageModifiers[EStat.Health] = 0.0f;
				_percentageModifiers[EStat.Damage] = 0.0f;
				_percentageModifiers[EStat.AttackSpeed] = 0.0f;
				_percentageModifiers[EStat.Range] = 0.0f;
			}
		}

		public override void Clean()
		{
			_flatModifiers.Clear();
			_percentageModifiers.Clear();
		}

		public float GetBase(EStat stat)
		{
			switch(stat)
			{
				case EStat.Health: return Model.GetHealthPointsCapacity(Model.Level);
				case EStat.Damage: return Model.GetDamageAmount(Model.Level);
				case EStat.AttackSpeed: return Model.GetAttackSpeed(Model.Level);
				case EStat.Range: return Model.GetRangeOfAttack(Model.Level);
			}
			// Reached only for values outside the four defined stats.
			return 0.0f;
		}

		public float GetFlatModifier(EStat stat)
		{
			// Indexes directly: after Clean, Get and Stack throw KeyNotFoundException, while Set
			// adds the key back.
			return _flatModifiers[stat];
		}

		public void SetFlatModifier(EStat stat, float value)
		{
			_flatModifiers[stat] = value;
		}

		public float StackFlatModifier(EStat stat, float value)
		{
			_flatModifiers[stat] += value;

			return _flatModifiers[stat];
		}

		public float UnstackFlatModifier(EStat stat, float value)
		{
			// A missing key is reported to analytics with the current stack trace, and the method
			// returns 0 instead of throwing.
			if(!_flatModifiers.ContainsKey(stat))
			{
				_analytics.SendEvent(new ErrorEvent("Stat not found", ErrorEvent.ESeverity.Error, $"Stat {stat} not found on improvement {Model.TemplateId} for flatModifiers dictionary.\n{Environment.StackTrace}"));
				return 0.0f;
			}

			_flatModifiers[stat] -= value;

			return _flatModifiers[stat];
		}

		public float GetPercentageModifier(EStat stat)
		{
			return _percentageModifiers[stat];
		}

		public float StackPercentageModifier(EStat stat, float value)
		{
			_percentageModifiers[stat] += value;

			return _percentageModifiers[stat];
		}

		public float UnstackPercentageModifier(EStat stat, float value)
		{
			if(!_percentageModifiers.ContainsKey(stat))
			{
				_analytics.SendEvent(new ErrorEvent("Stat not found", ErrorEvent.ESeverity.Error, $"Stat {stat} not found on improvement {Model.TemplateId} for percentageModifier dictionary.\n{Environment.StackTrace}"));
				return 0.0f;
			}

			_percentageModifiers[stat] -= value;

			return _percentageModifiers[stat];
		}

		public float GetStatTotal(EStat stat)
		{
			// The flat bonus is added after the percentage: base 10, percentage 0.5 and flat 2
			// give 10 × 1.5 + 2 = 17, where the character formula would give 18.
			return GetBase(stat) * ( 1 + GetPercentageModifier(stat) )  + GetFlatModifier(stat) ;
		}

		public IEnumerator<EStat> GetEnumerator()
		{
			// Yields the flat-modifier keys, which is all four stats after Show.
			return _flatModifiers.Keys.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
