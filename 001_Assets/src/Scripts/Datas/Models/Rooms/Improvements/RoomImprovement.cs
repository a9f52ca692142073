/*
 * Runtime model of one room improvement, joining a shared static template with its own saved
 * state. Most properties read per-level arrays from the template at the current Level, which is
 * stored in Data. The Get* helpers clamp any level into each array's bounds, so a level out of
 * range resolves to the first or last entry. Health is held in a UniRx reactive property that
 * views can subscribe to, and it is filled to the level's capacity when the object is built.
 */
using System;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Combat;
using static Zaltanix.Zombies.Model.Combat.Damage;
using Zaltanix.Zombies.Model.Quest;
using Zaltanix.Zombies.Model.Shared;
using Zaltanix.Zombies.Model.Summons;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Datas;
using UniRx;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class RoomImprovement : IModel, IEntity, IFactionRelated
  {
    public enum EType
    {
      Defense,
			Production,
			Walls,
			Upgrade,
			Built
    }

    public enum ETemplateId
    {
			walls
    }

    public enum EOrientation
    {
      Top, Right, Bottom, Left, None
    }

    public enum EPosition
    {
      None,
      Ground,
      Ceiling,
    }

    /// <summary>
    /// Zenject factory type that takes the template and the dynamic model, so improvements can be
    /// created through the container.
    /// </summary>
    public class Factory : Factory<RoomImprovementStaticModel, RoomImprovementDynamicModel, RoomImprovement> { }

    public RoomImprovement(RoomImprovementStaticModel template, RoomImprovementDynamicModel data)
    {
      Template = template;
      Data = data;

      // Template and Data must be set before this point, because HealthPointsCapacity reads Level
      // from Data and hp from Template. rxCurrentHp already exists here, since field initializers
      // run before the constructor body. NONE is the fallback passed to ToEnum for attack_type.
      AttackType = template.attack_type.ToEnum<EAttackType>(EAttackType.NONE);
			HealthPoints = HealthPointsCapacity;
    }

    public RoomImprovementStaticModel Template { get; private set; }

    public RoomImprovementDynamicModel Data { get; private set; }


    #region RoomImprovementDynamicModel props

    public string Id {
      get => Data.id;
      set => Data.id = value;
    }

    public string TemplateId {
      get => Template.id;
		}

    public EType Type {
      get => Template.type.ToEnum<EType>(EType.Defense);
    }

    public string Name {
      get => Template.name;
    }

    public string Description {
      get => Template.description;
    }

    public string RoomId { get => Data.roomId; set => Data.roomId = value; }

    public String Portrait { get => Template.portrait;}

    public int MaxLevel {
      // Levels are counted by build_cost entries: four costs give levels 0 to 3, so MaxLevel is 3.
      get => Template.build_cost.Length - 1;
    }

    public int CreateRoomLevelRequired {
      get => GetRoomLevelRequired(0);
    }

    public int CreateCost {
      get => GetBuildCost(0);
    }

    public string CreateResource {
      get => GetBuildResourceId(0);
    }

    /// <summary>
    /// The upgrade values read level Level + 1. At MaxLevel the clamp lands on the last entry: with
    /// build_cost [10, 20, 40] at level 2, the lookup asks for index 3 and gets 40 again.
    /// </summary>
    public int UpgradeRoomLevelRequired {
      get => GetRoomLevelRequired(Level + 1);
    }

    public int UpgradeCost {
      get => GetBuildCost(Level + 1);
    }

    public string UpgradeResource {
      get => GetBuildResourceId(Level + 1);
    }

    public int ProductionBoost {
      get => GetProductionBoost(Level);
    }


    public int HealthPointsCapacity {
      get => GetHealthPointsCapacity(Level);
    }

    /// <summary>
    /// ReactiveProperty sends its current value to a new subscriber straight away and then sends
    /// every change; dispose the returned handle to stop.
    /// </summary>
    public IDisposable SubscribeToHealth(Action<float> action) {
      return rxCurrentHp.Subscribe(action);
		}

    public Damage.EType DamageType {
      get => GetDamageType(Level);
    }

    public int DamageAmount {
      get => GetDamageAmount(Level);
    }

    public float Dps {
      get => GetDps(Level);
    }

    public Damage Damage {
      get => GetDamage(Level);
    }

    public float AttackDuration {
      get => GetAttackDuration(Level);
    }

    public float AttackSpeed {
      get => GetAttackSpeed(Level);
    }


    public int X { get => Data.x; set => Data.x = value; }

    public int Y { get => Data.y; set => Data.y = value; }

    /// <summary>
    /// Stored in Data as the enum name string; Top is the default handed to ToEnum when the value
    /// is read.
    /// </summary>
    public EOrientation Orientation {
      get => Data.orientation.ToEnum<EOrientation>(EOrientation.Top);
      set => Data.orientation = value.ToString();
    }

    public int Index { get => Data.index; set => Data.index = value; }

    public int Level { get => Data.level; set => Data.level = value; }
	
    public ReactiveProperty<float> rxCurrentHp = new ReactiveProperty<float>();

    public float HealthPoints {
      get=>rxCurrentHp.Value;
      set=>rxCurrentHp.Value=value;
    }

    /// <summary>
    /// IEntity expects a float capacity, so the int from the per-level hp array is widened here.
    /// </summary>
    float IEntity.HealthPointsCapacity => HealthPointsCapacity;

    /// <summary>
    /// The comparison is exact, so a health value below zero does not count as broken.
    /// </summary>
    public bool IsBroken => HealthPoints == 0;

    public EPosition Position {
      get {
        return Template.position.ToEnum<EPosition>(EPosition.None);
      }
      // Writes to Template, not Data, so every improvement that holds this same template object
      // sees the new position.
      set {
        Template.position = value.ToString();
      }

    }


    public float[] RangeOfSightValues {
      get {
        return Template.range_sight;
      }
    }

    public float RangeOfSight {
      get {
        return GetRangeOfSight(Level);
      }
    }

    public float[] RangeOfAttackValues {
      get {
        return Template.range_attack;
      }
    }

    public float RangeOfAttack {
      get {
        return GetRangeOfAttack(Level);
      }
    }

    #endregion

    #region IFactionRelated

    public Faction Faction { get; set; }

    public EAttackType AttackType { get; private set; }

    #endregion

    #region RoomImprovementStaticModel utils


    /// <summary>
    /// Clamps by hand: a negative level uses index 0 and a level past the end uses the last entry,
    /// so [1, 3, 5] with level 7 returns 5. An empty array gives index -1 and throws.
    /// </summary>
    public int GetRoomLevelRequired(int level)
    {
      if (level < 0) {
        level = 0;
      }
      if (level >= Template.room_level_required.Length) {
        level = Template.room_level_required.Length - 1;
      }
      return Template.room_level_required[level];
    }

    public int GetBuildCost(int level)
    {
      level = level.Clamp(0, Template.build_cost.Length - 1);
      return Template.build_cost[level];
    }

    public string GetBuildResourceId(int level)
    {
      level = level.Clamp(0, Template.build_resource.Length - 1);
      return Template.build_resource[level];
    }

    public int GetProductionBoost(int level)
    {
      level = level.Clamp(0, Template.production_boost.Length - 1);
      return Template.production_boost[level];
    }

    public int GetHealthPointsCapacity(int level)
    {
      level = level.Clamp(0, Template.hp.Length - 1);
      return Template.hp[level];
    }

    public Damage.EType GetDamageType(int level)
    {
      level = level.Clamp(0, Template.damage_type.Length - 1);
      return Template.damage_type[level].ToEnum<Damage.EType>(Damage.EType.SingleTarget);
    }

    public int GetDamageAmount(int level)
    {
      level = level.Clamp(0, Template.damage.Length - 1);
      return Template.damage[level];
    }

    /// <summary>
    /// Clamps against the damage array, so the id carries the clamped index: Id "c1" at level 5
    /// with three damage entries gives "c1_dmg_2". The type lookup clamps again against
    /// damage_type's own length.
    /// </summary>
    public Damage GetDamage(int level)
    {
      level = level.Clamp(0, Template.damage.Length - 1);
      string damageId = this.Id + "_dmg_" + level;
      return new Damage(damageId, GetDamageType(level), GetDamageAmount(level));
    }

    public float GetAttackDuration(int level)
    {
      level = level.Clamp(0, Template.attack_speed.Length - 1);
      return Template.attack_speed[level];
    }

    /// <summary>
    /// attack_speed holds a duration per attack, so the speed is its reciprocal: 0.5 gives 2. A
    /// zero or negative duration returns 0 instead of dividing.
    /// </summary>
    public float GetAttackSpeed(int level)
    {
      float attackDuration = GetAttackDuration(level);
      if (attackDuration <= 0) {
        return 0;
      }
      return 1.0f / GetAttackDuration(level);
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
    /// Damage per attack times attacks per unit of time: damage 10 with duration 0.5 gives 20, and
    /// a zero duration gives 0.
    /// </summary>
    public float GetDps(int level)
    {
      return (GetDamageAmount(level) * GetAttackSpeed(level));
    }

    #endregion
  }
}
