/*
 * Holds a character template read from JSON and turns it into stat values per level; GetStat picks
 * entries from per-level arrays and derives attack speed and damage per second from them.
 */
using zaltanix.core.audio;
using zaltanix.core.model.character;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Items;
using Newtonsoft.Json;

namespace Zaltanix.Zombies.Model.Characters
{
	public class CharacterStaticModel : zaltanix.core.model.character.CharacterStaticModel, Zaltanix.Zombies.Utils.Behaviours.IStatRelated
	{
		/// <summary>
		/// Guard shares value 0 with Fighter, so both names mean one role.
		/// </summary>
		public enum ERole
		{
			Fighter = 0,
			Worker,
			Zombie,
			Max,
			Guard = Fighter
		}

		public enum EMainTarget
		{
			NONE = 0,
			FIRST_ENEMY,
			FIRST_RANGED_ENEMY,
			FIRST_MELEE_ENEMY,
			FIRST_BUILDING,
			MAX
		}

		public string skill;
		public string[] allowed_items;
		public string type;
		public ERole role;
		public float[] production_boost_factor;
		public float[] range_sight;
		public float[] range_attack;
		public int[] ability_power;
		public string portrait;
		public string icon;
		public string weapon_type;
		public EMainTarget main_target_type;
		public string attack_type;
		public bool show_ui;
		public string level_up_item;
		public int[] level_up_quantity;
		public int[] experience_obtained;
		public float movement_speed;
		[JsonProperty("initial_items")] public string[] InitialItems;
		[JsonProperty("linked_item")] public string LinkedItem;

		/// <summary>
		/// level indexes each array with no bounds check, so an invalid level throws; movement
		/// speed ignores level, and any stat without a case returns 0.
		/// </summary>
		public float GetStat(CharacterStats.EStat stat, int level)
		{
			switch (stat)
			{
				case CharacterStats.EStat.Health:
					return HP[level];
				case CharacterStats.EStat.Damage:
					return Damage[level];
				case CharacterStats.EStat.AttackSpeed:
					return 1 / AttackDuration[level];
				case CharacterStats.EStat.AttackRange:
					return range_attack[level];
				case CharacterStats.EStat.AbilityPower:
					return ability_power[level];
				case CharacterStats.EStat.DamagePerSecond:
					// Built on the attack-speed case, which is the inverse of AttackDuration:
					// Damage 10 with AttackDuration 0.5 gives 10 * 2 = 20 per second.
					return Damage[level] * GetStat(CharacterStats.EStat.AttackSpeed, level);
				case CharacterStats.EStat.MovementSpeed:
					return movement_speed;
				case CharacterStats.EStat.Production:
					return production_boost_factor[level];
			}

			return 0;
		}
	}
}
