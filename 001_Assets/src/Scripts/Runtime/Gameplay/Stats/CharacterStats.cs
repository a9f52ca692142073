/*
 * Tracks flat and percentage stat modifiers for one character on top of level-based base values
 * from the Character model. When MovementSpeed or Damage changes, it pushes the change to the
 * character's movement or attack. Initialize must run before any modifier call, because it fills
 * both dictionaries with zeros for every stat except DamagePerSecond. Clean empties them; after
 * that, flat calls quietly do nothing, while percentage getters and stacking index the dictionary
 * directly. Show caches the CharacterView that UpdateStat uses, so it must come before modifier
 * changes. A separate static helper sums character and item stat values for given levels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Profile;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Frameworks.Data;
using Zaltanix.Frameworks.Assertion;
using Zaltanix.Frameworks.Assertion.Systems;

namespace Zaltanix.Zombies.Gameplay.Stats
{
	public class CharacterStats : View<Character>, IInitializable, IEnumerable<CharacterStats.EStat>, IStats<CharacterStats.EStat>
	{
		public enum EStat
		{
			Health,
			Damage,
			AttackSpeed,
			MovementSpeed,
			AbilityPower,
			Production,
			AttackRange,
			/// <summary>
			/// Has no modifier entries and no base value here; it is only produced by the static
			/// GetStat.
			/// </summary>
			DamagePerSecond,
		}

		[Inject] private IAssertionSystem _assertion = null;
		Dictionary<EStat, float> _flatModifiers;
		Dictionary<EStat, float> _percentageModifiers;

		CharacterView _character;

		public void Initialize()
		{
			if(_flatModifiers == null)
			{
				_flatModifiers = new Dictionary<EStat, float>(4);
			}
			// Every call resets the entries to zero, so calling Initialize again wipes any stacked
			// modifiers.
			_flatModifiers[EStat.Health] = 0.0f;
			_flatModifiers[EStat.Damage] = 0.0f;
			_flatModifiers[EStat.AttackSpeed] = 0.0f;
			_flatModifiers[EStat.MovementSpeed] = 0.0f;
			_flatModifiers[EStat.AbilityPower] = 0.0f;
			_flatModifiers[EStat.Production] = 0.0f;
			_flatModifiers[EStat.AttackRange] = 0.0f;

			if(_percentageModifiers == null)
			{
				_percentageModifiers = new Dictionary<EStat, float>(4);
			}
			_percentageModifiers[EStat.Health] = 0.0f;
			_percentageModifiers[EStat.Damage] = 0.0f;
			_percentageModifiers[EStat.AttackSpeed] = 0.0f;
			_percentageModifiers[EStat.MovementSpeed] = 0.0f;
			_percentageModifiers[EStat.AbilityPower] = 0.0f;
			_percentageModifiers[EStat.Production] = 0.0f;
			_percentageModifiers[EStat.AttackRange] = 0.0f;
		}

		protected override void Show(Character model)
		{
			_character = GetComponent<CharacterView>();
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
				// Base values are recomputed from the model at its current level on each call;
				// Production and AttackRange fall through to 0.
				case EStat.Health: return Model.GetHealthPointsCapacity(Model.Level);
				case EStat.Damage: return Model.GetDamageAmount(Model.Level);
				case EStat.MovementSpeed: return Model.GetMovementSpeed(Model.Level);
				case EStat.AttackSpeed: return Model.GetAttackSpeed(Model.Level);
				case EStat.AbilityPower: return Model.GetAbilityPower(Model.Level);
			}
			return 0.0f;
		}

		public float GetFlatModifier(EStat stat)
		{
			// Missing keys are tolerated on the flat side: Get returns 0, Set is ignored and Stack
			// returns 0 without adding.
			if (!_flatModifiers.ContainsKey(stat))
			{
				return 0.0f;
			}

			return _flatModifiers[stat];
		}

		public void SetFlatModifier(EStat stat, float value)
		{
			if(!_flatModifiers.ContainsKey(stat))
			{
				return;
			}

			_flatModifiers[stat] = value;
			UpdateStat(stat);
		}

		public float StackFlatModifier(EStat stat, float value)
		{
			if(!_flatModifiers.ContainsKey(stat))
			{
				return 0.0f;
			}

			_flatModifiers[stat] += value;
			UpdateStat(stat);

			return _flatModifiers[stat];
		}

		public float UnstackFlatModifier(EStat stat, float value)
		{
			// When the assertion call returns true, the method returns 0 and leaves the modifier
			// untouched.
			var condition = _assertion.IsFalse(_flatModifiers.ContainsKey(stat), $"Missing stat {stat}from character {_character}", EErrorMode.ThrowError);
			if(condition)
			{
				return 0.0f;
			}

			_flatModifiers[stat] -= value;
			UpdateStat(stat);

			return _flatModifiers[stat];
		}

		public float GetPercentageModifier(EStat stat)
		{
			// Indexes directly, so a stat missing from the dictionary, as after Clean, throws
			// KeyNotFoundException.
			return _percentageModifiers[stat];
		}

		public float StackPercentageModifier(EStat stat, float value)
		{
			_percentageModifiers[stat] += value;
			UpdateStat(stat);

			return _percentageModifiers[stat];
		}

		public float UnstackPercentageModifier(EStat stat, float value)
		{
			var condition = _assertion.IsFalse(_percentageModifiers.ContainsKey(stat), $"Missing stat {stat} from character {_character}", EErrorMode.ThrowError);
			if(condition)
			{
				return 0.0f;
			}

			_percentageModifiers[stat] -= value;
			UpdateStat(stat);

			return _percentageModifiers[stat];
		}

		public float GetStatTotal(EStat stat)
		{
			// Percentages are fractions applied after the flat bonus: base 10, flat 2 and
			// percentage 0.5 give (10 + 2) × 1.5 = 18.
			return ( GetBase(stat) + GetFlatModifier(stat) ) * ( 1.0f + GetPercentageModifier(stat) );
		}

		private void UpdateStat(EStat stat)
		{
			// Only MovementSpeed and Damage push updates to the character; other stats take effect
			// only when GetStatTotal is read.
			switch(stat)
			{
				case EStat.MovementSpeed:
					var newMovementSpeed = GetStatTotal(EStat.MovementSpeed);
					// Relies on _character having been cached by Show.
					_character.MovementController.Locomotion.SetCurrentMovementSpeed(newMovementSpeed);
					break;
				case EStat.Damage:
					_character.RefreshAttackInitialization();
					break;
			}
		}

		public IEnumerator<EStat> GetEnumerator()
		{
			// Yields the flat-modifier keys: seven stats after Initialize, none after Clean.
			return _flatModifiers.Keys.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Adds the character's value for the stat first. For DamagePerSecond, the item contributes
		/// its Damage times the character's AttackSpeed, so item damage 20 with attack speed 1.5
		/// adds 30. With no character, the item adds nothing for that stat.
		/// </summary>
		public static float GetStat(EStat stat, IStatRelated character, int characterLevel, Item item, int itemLevel)
		{
			float value = 0.0f;
			if ( character != null )
			{
				value += character.GetStat(stat, characterLevel);
			}
			if ( item != null )
			{
				switch ( stat )
				{
					case EStat.DamagePerSecond:
						if ( character != null )
						{
							value += item.GetStat(EStat.Damage, itemLevel) * character.GetStat(EStat.AttackSpeed, characterLevel);
						}
						break;
					default:
						value += item.GetStat(stat, itemLevel);
						break;
				}
			}
			return value;
		}
	}
}
