/*
 * Game-side item that keeps its level-independent template and answers per-level questions by
 * indexing the template's arrays with a zero-based level. Per-level getters return 0 or an empty
 * string outside an array's range instead of throwing. Level-up costs sum array entries between
 * two levels. The stat properties evaluate those getters at the current `Level`. `Init` must run
 * before any member that reads `Template`.
 */
using System;
using zaltanix.corebase;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Model.Items
{
    public class Item : zaltanix.corebase.Item, IRarityRelated, IStatRelated
    {
        public Item()
        {
        }

        /// <summary>
        /// Set only by `Init` through an `as` cast, so it stays null when the given template is not
        /// this subclass.
        /// </summary>
        public ItemStaticModel Template { get; private set; }

        public override void Init(zaltanix.corebase.ItemStaticModel template, ItemDynamicModel data)
        {
            base.Init(template, data);

            this.Template = template as ItemStaticModel;
        }
        
        public string BaseItem { get { return Template.BaseItem; } }
        
        /// <summary>
        /// Falls back to `Common` when `Template` is null. Most other members dereference
        /// `Template` without a check.
        /// </summary>
        public ERarity Rarity
        {
            get
            {
                ItemStaticModel item = this.Template;
                if (item == null)
                {
                    return ERarity.Common;
                }

                return item.Rarity;
            }
        }

        /// <summary>
        /// Returns the smallest last index across the three level-up arrays. For example, lengths
        /// 5, 4 and 6 give min(4, 3, 5) = 3, and an empty array gives -1.
        /// </summary>
        public int MaxLevel
        {
            get
            {
                int level = Int32.MaxValue;
                level = Mathf.Min(level, Template.LevelUpItemAmount.Length - 1);
                level = Mathf.Min(level, Template.LevelUpResource.Length - 1);
                level = Mathf.Min(level, Template.LevelUpResourceAmount.Length - 1);

                return level;
            }
        }

        /// <summary>
        /// Adds 1 to the zero-based stored level for display, so level 0 shows as 1.
        /// </summary>
        public int VisualLevel { get { return Data.level + 1; } }
        public int VisualMaxLevel { get { return MaxLevel + 1; } }
        public bool IsCharacterFragment { get { return !string.IsNullOrEmpty(Template.FragmentCharacter); } }
        public bool IsItemFragment { get { return !string.IsNullOrEmpty(Template.FragmentItem); } }
        public string FragmentCharacter { get { return Template.FragmentCharacter; } }
        public string FragmentItem { get { return Template.FragmentItem; } }
        /// <summary>
        /// `GetLevelUpItem` ignores both level arguments and always returns the template's single
        /// level-up item id.
        /// </summary>
        public string LevelUpItem { get { return GetLevelUpItem(this.Level, this.Level + 1); } }
        public int LevelUpItemAmount { get { return CalculateLevelUpItemAmount(this.Level, this.Level + 1); } }
        /// <summary>
        /// Reads the resource id at the next level's index, not at the current one.
        /// </summary>
        public string LevelUpResource { get { return GetLevelUpResource(this.Level + 1); } }
        public int LevelUpResourceAmount { get { return CalculateLevelUpResourceAmount(this.Level, this.Level + 1); } }

        public string DamageType { get { return GetDamageType(this.Level); } }
        public int HealthPoints { get { return GetHealthPoints(this.Level); } }
        public int Damage { get { return GetDamage(this.Level); } }
        public float AttackSpeed { get { return GetAttackSpeed(this.Level); } }
        public float MovementSpeed { get { return GetMovementSpeed(this.Level); } }
        public float Production { get { return GetProduction(this.Level); } }
        public int AbilityPower { get { return GetAbilityPower(this.Level); } }
        public float AttackRange { get { return GetAttackRange(this.Level); } }
        public float SightRange { get { return GetSightRange(this.Level); } }

        public string GetLevelUpItem(int startingLevel, int targetLevel)
        {
            return Template.LevelUpItem;
        }
        
        /// <summary>
        /// Returns -1 for a reversed range, a negative level, or a level past the array. Otherwise
        /// it sums entries `startingLevel+1` through `targetLevel`, so index 0 is never counted.
        /// For example, amounts [0,10,20,40] from 1 to 3 give 20 + 40 = 60, and equal levels give
        /// 0.
        /// </summary>
        public int CalculateLevelUpItemAmount(int startingLevel, int targetLevel)
        {            
            if (targetLevel < startingLevel)
                return -1;

            if (targetLevel < 0)
                return -1;

            if (startingLevel < 0)
                return -1;

            if (targetLevel >= Template.LevelUpItemAmount.Length)
                return -1;

            if (startingLevel >= Template.LevelUpItemAmount.Length)
                return -1;

            int required = 0;
            for (int i = startingLevel + 1; i <= targetLevel; i++)
            {
                required += Template.LevelUpItemAmount[i];
            }

            return required;
        }
    
        /// <summary>
        /// Returns an empty string outside the array's range.
        /// </summary>
        public string GetLevelUpResource(int level)
        {
            if (level < 0)
            {
                return string.Empty;
            }

            if (level >= Template.LevelUpResource.Length)
            {
                return string.Empty;
            }

            return Template.LevelUpResource[level];
        }       

        /// <summary>
        /// Same range checks and exclusive-start summation as `CalculateLevelUpItemAmount`, applied
        /// to `LevelUpResourceAmount`.
        /// </summary>
        public int CalculateLevelUpResourceAmount(int startingLevel, int targetLevel)
        {
            if (targetLevel < startingLevel)
                return -1;

            if (targetLevel < 0)
                return -1;

            if (startingLevel < 0)
                return -1;

            if (targetLevel >= Template.LevelUpResourceAmount.Length)
                return -1;

            if (startingLevel >= Template.LevelUpResourceAmount.Length)
                return -1;

            int resource = 0;
            for (int i = startingLevel + 1; i <= targetLevel; i++)
            {
                resource += Template.LevelUpResourceAmount[i];
            }

            return resource;
        }

        /// <summary>
        /// This getter and the stat getters below share one pattern. A negative level or a level at
        /// or past the array length yields an empty string or 0, so stat arrays of different
        /// lengths are tolerated.
        /// </summary>
        public string GetDamageType(int level)
        {
            if (level < 0)
            {
                return string.Empty;
            }

            if (level >= Template.DamageType.Length)
            {
                return string.Empty;
            }

            return Template.DamageType[level];
        }

        public int GetHealthPoints(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.HealthPoints.Length)
            {
                return 0;
            }

            return Template.HealthPoints[level];
        }

        public int GetDamage(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.Damage.Length)
            {
                return 0;
            }

            return Template.Damage[level];
        }

        public float GetAttackSpeed(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.AttackSpeed.Length)
            {
                return 0;
            }

            return Template.AttackSpeed[level];
        }

        public float GetMovementSpeed(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.MovementSpeed.Length)
            {
                return 0;
            }

            return Template.MovementSpeed[level];
        }      

        public float GetProduction(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.Production.Length)
            {
                return 0;
            }

            return Template.Production[level];
        }

        public int GetAbilityPower(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.AbilityPower.Length)
            {
                return 0;
            }

            return Template.AbilityPower[level];
        }

        public float GetAttackRange(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.AttackRange.Length)
            {
                return 0;
            }

            return Template.AttackRange[level];
        }

        public float GetSightRange(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.SightRange.Length)
            {
                return 0;
            }

            return Template.SightRange[level];
        }

        /// <summary>
        /// Each case routes to its per-level getter, and int results widen to float. A stat with no
        /// case here returns 0. Sight range and damage type are reachable only through their own
        /// getters.
        /// </summary>
        public float GetStat(global::Zaltanix.Zombies.Gameplay.Stats.CharacterStats.EStat stat, int level)
        {
            switch (stat)
            {
                case Gameplay.Stats.CharacterStats.EStat.Health:
                    return GetHealthPoints(level);
                case Gameplay.Stats.CharacterStats.EStat.Damage:
                    return GetDamage(level);
                case Gameplay.Stats.CharacterStats.EStat.AttackSpeed:
                    return GetAttackSpeed(level);
                case Gameplay.Stats.CharacterStats.EStat.AttackRange:
                    return GetAttackRange(level);
                case Gameplay.Stats.CharacterStats.EStat.AbilityPower:
                    return GetAbilityPower(level);
                case Gameplay.Stats.CharacterStats.EStat.MovementSpeed:
                    return GetMovementSpeed(level);
                case Gameplay.Stats.CharacterStats.EStat.Production:
                    return GetProduction(level);
            }

            return 0;
        }

        /// <summary>
        /// Zenject factory creating an empty `Item`, to be filled by `Init`.
        /// </summary>
        public class Factory : Factory<Item>
        {

        }
    }
}
