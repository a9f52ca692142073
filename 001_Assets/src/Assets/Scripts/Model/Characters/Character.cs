/*
 * Extends the core character with game-specific views over its static template: per-level arrays
 * for health, damage, attack duration, production boost and ranges, read through Get* methods that
 * clamp the level to each array's bounds, and properties that call those methods with the current
 * Level. GetStat sends a stat enum to the matching method, and GetTotalProduction adds the
 * production stat of each equipped item to the character's own. Leveling costs come from template
 * arrays indexed at Level or Level+1 and from a leveling curve scaled to MaxLevel. Room assignment
 * backs IsLeader, and level and experience subscriptions are kept in a list so they can be
 * disposed together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Activities;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Model.Levelings;
using Zaltanix.Zombies.Model.Notifications;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Skills.Values;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using UniRx;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Model.Missions;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using zaltanix.core.model.character;
using EType = Zaltanix.Zombies.Model.Combat.Damage.EType;
using EAttackType = Zaltanix.Zombies.Model.Combat.Damage.EAttackType;

namespace Zaltanix.Zombies.Model.Characters
{
    public class Character : zaltanix.core.model.character.Character, 
        IModel, IAttributeRelated, IEntity, IRarityRelated, IStatRelated, IFactionRelated
    {
        [Inject(Id = "localplayer")] GameDynamicModel _gameDynamicModel;  //for friend character models, this is null, as we dont need the fragments if the character is friend

        /// <summary>
        /// Filled by SubscribeLevel and SubscribeExperience and emptied by UnSubscribeLocal and
        /// UnSubscribeLocalAll.
        /// </summary>
        protected List<IDisposable> localSubscriptions = new List<IDisposable>();
        
        /// <summary>
        /// AttackType is parsed once from the template here, with NONE as the fallback passed to
        /// ToEnum.
        /// </summary>
        public Character(CharacterStaticModel template, CharacterDynamicModel data) : base(template, data)
        {
            AttackType = template.attack_type.ToEnum(EAttackType.NONE);
        }
        
        /// <summary>
        /// Passes the leveling tables and inventories to the base class;
        /// CalculateRequiredExpecience reads leveling by the template's exp_curve key.
        /// </summary>
        public Character(CharacterStaticModel template, CharacterDynamicModel data, Dictionary<string, zaltanix.corebase.LevelingStaticModel> leveling, Dictionary<string, zaltanix.corebase.Inventory> inventories) : base(template, data, leveling, inventories)
        {
            AttackType = template.attack_type.ToEnum(EAttackType.NONE);
        }

        public string Id
        {
            get { return Data.id; }
            set { Data.id = value; }
        }

        public LevelingProgress Progress { get; set; }

        #region LEVEL RELATED
        /// <summary>
        /// Data.level counts from zero, so level 0 is shown as 1.
        /// </summary>
        public int VisualLevel
        {
            get { return Data.level + 1; }
        }
        #endregion

        #region ITEM RELATED

        public string Type
        {
            get { return ((CharacterStaticModel) Template).type; }
        }

        /// <summary>
        /// Raw per-level template arrays; the Get* methods below clamp the level before indexing
        /// them.
        /// </summary>
        public int[] HealthPointsCapacities
        {
            get { return Template.HP; }
        }

        public string[] DamageTypes
        {
            get { return Template.DamageType; }
        }

        public float[] AttackDurations
        {
            get { return Template.AttackDuration; }
        }

        public int[] Damages
        {
            get { return Template.Damage; }
        }

        public bool ShowInUI
        {
            get { return ((CharacterStaticModel) Template).show_ui; }
        }

        public string Portrait
        {
            get { return ((CharacterStaticModel) Template).portrait; }
        }

        public string Icon
        {
            get { return ((CharacterStaticModel)Template).icon; }
        }
        
        #endregion

        #region HEALTH RELATED

        public float HealthPointsCapacity
        {
            get { return GetHealthPointsCapacity(Level); }
        }

        /// <summary>
        /// This subscription is not added to localSubscriptions, so UnSubscribeLocalAll does not
        /// dispose it.
        /// </summary>
        public IDisposable SubscribeToHealth(Action<float> action)
        {
            return Data.current_health.Subscribe(action);
        }

        #endregion

        #region DAMAGE RELATED

        public EType DamageType
        {
            get { return GetDamageType(Level); }
        }

        public float AttackDuration
        {
            get { return GetAttackDuration(Level); }
        }

        /// <summary>
        /// The inverse of AttackDuration, e.g. a 0.5 second attack gives 2 attacks per second.
        /// </summary>
        public float AttackSpeed
        {
            get { return GetAttackSpeed(Level); }
        }

        public Damage Damage
        {
            get { return GetDamage(Level); }
        }

        public int DamageAmount
        {
            get { return GetDamageAmount(Level); }
        }

        public float Dps
        {
            get { return GetDps(Level); }
        }

        #endregion

        #region MOVEMENT RELATED

        /// <summary>
        /// Not tied to level; GetMovementSpeed ignores its argument and returns this.
        /// </summary>
        public float MovementSpeed
        {
            get { return (Template as CharacterStaticModel).movement_speed; }
        }

        #endregion

        #region RELATED TO SKILLS

        public Skill Skill { get; set; }

        #endregion

        #region FIGHTERS RELATED

        #region ROLES

        public CharacterStaticModel.ERole Role
        {
            get { return ((CharacterStaticModel) Template).role; }
        }

        /// <summary>
        /// Set only through SetAssignedRoom; IsLeader depends on it.
        /// </summary>
        public RoomModel AssignedRoom { get; protected set; }

        #endregion

        #region PRODUCTION BOOST

        public float[] ProductionBoostFactorValues
        {
            get { return ((CharacterStaticModel) Template).production_boost_factor; }
        }

        public float ProductionBoostFactor
        {
            get { return GetProductionBoostFactor(Level); }
        }

        #endregion

        #region RANGE OF SIGHT

        public float[] RangeOfSightValues
        {
            get { return ((CharacterStaticModel) Template).range_sight; }
        }

        public float RangeOfSight
        {
            get { return GetRangeOfSight(Level); }
        }

        #endregion

        #region RANGE OF ATTACK

        public float[] RangeOfAttackValues
        {
            get { return ((CharacterStaticModel) Template).range_attack; }
        }

        public float RangeOfAttack
        {
            get { return GetRangeOfAttack(Level); }
        }

        #endregion

        public bool IsDead { get; set; }

        #endregion

        #region LEVEL UP RELATED

        public int ExperienceRequired
        {
            get { return CalculateRequiredExpecience(Level); }
        }

        public string LevelUpItem
        {
            get { return ((CharacterStaticModel) Template).level_up_item; }
        }

        public int Fragments
        {
            get { return _gameDynamicModel == null ? default(int) : _gameDynamicModel.GetItemQuantity(LevelUpItem); }
        }
        
        /// <summary>
        /// Reads the entry for the next level and caps it at the last index, e.g. with Level 4 and
        /// five entries, Min(5, 4) reads index 4.
        /// </summary>
        public int FragmentsRequired
        {
            get
            {
                int[] levelUpQuantities = ((CharacterStaticModel) Template).level_up_quantity;
                return levelUpQuantities[Mathf.Min(Level + 1, levelUpQuantities.Length - 1)];
            }
        }

        /// <summary>
        /// Uses the current Level rather than Level+1, capped at the last index.
        /// </summary>
        public int ExperienceObtained
        {
            get
            {
                int[] experienceObtained = ((CharacterStaticModel) Template).experience_obtained;
                return experienceObtained[Mathf.Min(Level, experienceObtained.Length - 1)];
            }
        }

        /// <summary>
        /// Indexed like ResourcesTypeRequired at Level+1, so the amount and the resource type come
        /// from the same capped index.
        /// </summary>
        public int ResourcesRequired
        {
            get
            {
                int[] evolutionAmounts = ((CharacterStaticModel) Template).EvolutionAmount;
                return evolutionAmounts[Mathf.Min(Level + 1, evolutionAmounts.Length - 1)];
            }
        }

        public string ResourcesTypeRequired
        {
            get
            {
                string[] evolutionTypes = ((CharacterStaticModel) Template).EvolutionResources;
                return evolutionTypes[Mathf.Min(Level + 1, evolutionTypes.Length - 1)];
            }
        }

        #endregion

        #region UI RELATED

        public string WeaponType
        {
            get { return ((CharacterStaticModel) Template).weapon_type; }
        }

        public CharacterStaticModel.EMainTarget MainTarget
        {
            get { return ((CharacterStaticModel)Template).main_target_type; }
        }

        #endregion

        /// <summary>
        /// Set only in the constructors; GetAttackType parses the template again on each call.
        /// </summary>
        public EAttackType AttackType { get; private set; }

        #region IFactionRelated implementation
        
        /// <summary>
        /// The faction this character belongs to.
        /// </summary>
        public Faction Faction { get; set; }
        
        #endregion

        /// <summary>
        /// Optional parameter to define if this is the leader of the faction.
        /// This character being the leader only matters when this character is assigned to a room (It must be the value at index 0 of the CharacterCache)
        /// </summary>
        public bool IsLeader
        {
            get
            {
                return AssignedRoom != null &&
                       AssignedRoom.IsMainBuilding &&
                       AssignedRoom.GetFighter(0) == this;
            }
        }

        public ItemStaticModel[] InitialItems { get; set; }

        public ItemStaticModel LinkedItem { get; set; }

        /// <summary>
        /// Same value as Rarity.
        /// </summary>
        public ERarity GameRarity
        {
            get { return Rarity; }
        }

        public void SetAssignedRoom(RoomModel room)
        {
            AssignedRoom = room;
        }

        #region METHODS

        /// <summary>
        /// A string that fails to parse falls back to SingleTarget, the default given to ToEnum.
        /// </summary>
        public EType GetDamageType(int level)
        {
            level = level.Clamp(0, DamageTypes.Length - 1);

            return DamageTypes[level].ToEnum<EType>(EType.SingleTarget);
        }

        public int GetDamageAmount(int level)
        {
            level = level.Clamp(0, Damages.Length - 1);

            return Damages[level];
        }

        public float GetMovementSpeed(int level)
        {
            return MovementSpeed;
        }

        /// <summary>
        /// The level is clamped against Damages, and GetDamageType clamps it again against
        /// DamageTypes, so arrays of different lengths are each capped on their own; the id looks
        /// like "hero_dmg_2".
        /// </summary>
        public Damage GetDamage(int level)
        {
            level = level.Clamp(0, Damages.Length - 1);

            var id = Id + "_dmg_" + level;
            return new Damage(id, GetDamageType(level), GetDamageAmount(level));
        }

        public float GetAttackDuration(int level)
        {
            level = level.Clamp(0, AttackDurations.Length - 1);

            return AttackDurations[level];
        }

        /// <summary>
        /// Divides by the duration, so a duration of 0 in the template gives an infinite speed
        /// under float division.
        /// </summary>
        public float GetAttackSpeed(int level)
        {
            return 1f / GetAttackDuration(level);
        }

        public int GetHealthPointsCapacity(int level)
        {
            level = level.Clamp(0, HealthPointsCapacities.Length - 1);

            return HealthPointsCapacities[level];
        }
        
        /// <summary>
        /// Return current ability power of the character
        /// </summary>
        public float GetAbilityPower(int level)
        {
            var template = Template as CharacterStaticModel;
            level = level.Clamp(0, template.ability_power.Length - 1);
            
            return template.ability_power[level];
        }

        public float GetProductionBoostFactor(int level)
        {
            level = level.Clamp(0, ProductionBoostFactorValues.Length - 1);

            return ProductionBoostFactorValues[level];
        }

        public float GetRangeOfSight(int level)
        {
            level = level.Clamp(0, RangeOfSightValues.Length - 1);

            return RangeOfSightValues[level];
        }

        public float GetRangeOfAttack(int level)
        {
            level = level.Clamp(0, RangeOfAttackValues.Length - 1);

            return RangeOfAttackValues[level];
        }

        /// <summary>
        /// Only computes the result: HP 50 hit for 80 gives -30, clamped to 0; the character's
        /// HealthPoints is not changed here.
        /// </summary>
        public float GetDamaged(Damage damage)
        {
            var newHp = HealthPoints - damage.Amount;

            newHp = newHp.Clamp(0, HealthPointsCapacity);

            return newHp;
        }

        /// <summary>
        /// Rarities not listed fail the assert and return white.
        /// </summary>
        public static Color GetRarityColor(ERarity rarity)
        {
            switch (rarity)
            {
                case ERarity.Common:
                    return new Color32(42, 65, 81, 255);
                case ERarity.Rare:
                    return new Color32(209, 99, 1, 255);
                case ERarity.Epic:
                    return new Color32(135, 5, 246, 255);
                case ERarity.Legendary:
                    return new Color32(229, 172, 0, 255);
                case ERarity.Undead:
                    return new Color32(236, 0, 0, 255);
                default:
                    Debug.Assert(false, "GetRarityColor in Character isn't defined for rarity " + rarity);
                    return Color.white;
            }
        }

        public EAttackType GetAttackType()
        {
            return ((CharacterStaticModel) Template).attack_type.ToEnum(EAttackType.NONE);
        }

        public float GetDps(int level)
        {
            // Damage per attack divided by seconds per attack, e.g. 30 damage with a 1.5 second
            // attack gives 20; GetStat's DamagePerSecond gives the same value through damage times
            // speed.
            return GetDamageAmount(level) / GetAttackDuration(level);
        }
        #endregion

        #region RXOBSERVABLE HANDLERS
        /**
         *  Subscriptions regarding the player's character section
         *  are methods that do a 'subscribe' on IObservables inside
         *  this Character Class, happening for a character that
         *  could be both allied or local.
         */
        public IDisposable SubscribeLevel(Action<int> lambda)
        {
            var d = Data.rxLevel.Subscribe(lambda);
            localSubscriptions.Add(d);
            return d;
        }

        public IDisposable SubscribeExperience(Action<int> lambda)
        {
            var d = Data.rxXp.Subscribe(lambda);
            localSubscriptions.Add(d);
            return d;
        }

        //Unsubscribe<Type> subscriptions (has References to avoid garbage collection!)
        public void UnSubscribeLocal(IDisposable subscription)
        {
            // The subscription is disposed even when it is not tracked in the list.
            if (localSubscriptions.Contains(subscription))
                localSubscriptions.Remove(subscription);
            subscription.Dispose();
        }

        public void UnSubscribeLocalAll()
        {
            // All tracked subscriptions are disposed first and the list is cleared after the loop,
            // since foreach cannot remove items while it runs.
            foreach (var disposable in localSubscriptions)
            {
                disposable.Dispose();
            }

            localSubscriptions.Clear();
        }
        
        //--end player character handlers

        #endregion

        #region INTERNAL IMPLEMENTATIONS

        private int CalculateRequiredExpecience(int level)
        {
            // Looks up the curve by the template's exp_curve key; ExperienceRequired supplies the
            // low and high endpoints at indexes 0 and 1.
            var curve = leveling[Template.exp_curve].Curve;
            var levelExp = ((CharacterStaticModel) Template).ExperienceRequired;
            
            // Integer division maps the level onto the curve, e.g. level 7, 10 points, MaxLevel 20
            // gives 70 / 20 = 3.
            var index = UnityEngine.Mathf.Clamp(level * curve.Length / MaxLevel, 0, curve.Length - 1);
            // Interpolates between the endpoints and rounds up, e.g. endpoints 100 and 1100 with
            // curve[3] = 0.25 gives 100 + 1000 * 0.25 = 350.
            int exp = (int) Math.Ceiling(levelExp[0] + (levelExp[1] - levelExp[0]) * curve[index]);
            return exp;
        }
        
        #endregion
        #region IAttributeRelated implementation

        public float GetAttribute(string name)
        {
            return 0;
        }

        #endregion

        #region IRarityRelated implementation

        public ERarity Rarity
        {
            get { return (ERarity) Template.rarity; }
        }

        #endregion

        #region IStatRelated implementation

        /// <summary>
        /// Stats without a case here return 0.
        /// </summary>
        public float GetStat(CharacterStats.EStat stat, int level)
        {
            switch (stat)
            {
                case CharacterStats.EStat.Health:
                    return GetHealthPointsCapacity(level);
                case CharacterStats.EStat.Damage:
                    return GetDamageAmount(level);
                case CharacterStats.EStat.AttackSpeed:
                    return GetAttackSpeed(level);
                case CharacterStats.EStat.MovementSpeed:
                    return GetMovementSpeed(level);
                case CharacterStats.EStat.AbilityPower:
                    return GetAbilityPower(level);
                case CharacterStats.EStat.AttackRange:
                    return GetRangeOfAttack(level);
                case CharacterStats.EStat.Production:
                    return GetProductionBoostFactor(level);
                case CharacterStats.EStat.DamagePerSecond:
                    return GetDamageAmount(level) * GetAttackSpeed(level);
                default:
                    return 0;
            }
        }

        #endregion
		
		/// <summary>
		/// Starts from the character's own production at its current Level, then adds the
		/// production stat of each equipped Item at that item's own level; entries that are not
		/// Item are skipped.
		/// </summary>
		public float GetTotalProduction()
        {
            var total = GetStat(CharacterStats.EStat.Production, Level);

            foreach (var item in equipedItems)
            {
                var stat_item = item as Item;
                if (stat_item == null)
                    continue;
                total += stat_item.GetStat(CharacterStats.EStat.Production, stat_item.Level);
            }

            return total;
        }

        #region IEntity implementation

        /// <summary>
        /// Explicit IEntity members pass straight through to the base Level and HealthPoints.
        /// </summary>
        int IEntity.Level
        {
            get { return Level; }
        }

        float IEntity.HealthPoints
        {
            get { return HealthPoints; }
            set { HealthPoints = value; }
        }
        
        #endregion
    }
}
