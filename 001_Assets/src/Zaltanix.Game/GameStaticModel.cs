/*
 * Game-specific static template data, filled from JSON through Newtonsoft attributes. It extends
 * the generic core static model with concrete model types and adds dictionaries for base camps,
 * rooms, room improvements, skills, seasons, season rewards and horde event data. Each dictionary
 * is keyed by definition id: key properties enumerate ids, and Get methods look a definition up by
 * id. Most getters report an unknown id through SendMissingDefinitionError and return null, so
 * callers must handle null; GetBaseCamp indexes its dictionary directly instead. Rooms,
 * improvements and skills can also be added or replaced at runtime through their Set methods.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Seasons;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.inapp;
using Zaltanix.Zombies.Model.Arena;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Model.Gachas;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Model.Purchases;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Model.Skills;
using zaltanix.resources;
using Zaltanix.Core.Game.Base.Model.Quests;
using Newtonsoft.Json;
using ConfigurationStaticModel = Zaltanix.Zombies.Model.Config.ConfigurationStaticModel;
using GachaSpinStaticModel = Zaltanix.Zombies.Model.Gachas.GachaSpinStaticModel;

namespace Zaltanix.Game
{
  /// <summary>
  /// The type arguments fix which concrete class the base model uses for each kind of static data,
  /// for example this game's InAppStaticModel and CharacterStaticModel.
  /// </summary>
  public class GameStaticModel : zaltanix.corebase.GameStaticModel
    <
      Zaltanix.Zombies.Model.Purchases.InAppStaticModel,
      zaltanix.corebase.InGameStaticModel,
      ResourceStaticModel,
      Zaltanix.Zombies.Model.Characters.CharacterStaticModel,
      LevelingStaticModel,
      Zaltanix.Zombies.Model.Items.ItemStaticModel,
      BuildingStaticModel,
      InventoryStaticModel,
      ConfigurationStaticModel,
      GachaSpinStaticModel,
      BundleModel,
      ArenaStaticModel,
      QuestStaticModel,
      QuestGroupStaticModel
    >
  {
    /// <summary>
    /// The JSON key is named explicitly and differs from the field name; here baseCamps fills
    /// _baseCamps.
    /// </summary>
    [JsonProperty("baseCamps")]
    private Dictionary<string, BaseCampStaticModel> _baseCamps;

    /// <summary>
    /// With no name given, the JSON key is the field name arenaSeasonInfo; the private
    /// seasonRewards property below is a second JSON entry point onto this same dictionary.
    /// </summary>
    [JsonProperty]
    private IDictionary<string, SeasonRewardStaticModel> arenaSeasonInfo;

    [JsonProperty("rooms")]
    private Dictionary<string, RoomStaticModel> _rooms;

    [JsonProperty("skills")]
    private Dictionary<string, SkillStaticModel> _skills;

    [JsonProperty("improvements")]
    private Dictionary<string, RoomImprovementStaticModel> _improvements;

    [JsonProperty]
    private IDictionary<string, SeasonStaticModel> seasons;

    [JsonProperty("hordeEvents")]
    private Dictionary<string, HordeEventStaticModel> _hordeEvents;

    /// <summary>
    /// JSON uses eventLevels and eventWaves, not the horde-prefixed names that the fields and
    /// getters carry.
    /// </summary>
    [JsonProperty("eventLevels")]
    private Dictionary<string, HordeEventLevelStaticModel> _hordeEventLevels;

    [JsonProperty("eventWaves")]
    private Dictionary<string, HordeEventWaveStaticModel> _hordeEventWaves;

    [JsonProperty("hordeEventRewards")]
    private Dictionary<string, HordeEventRewardStaticModel> _hordeEventRewards;
	
    /// <summary>
    /// Every dictionary starts empty, so the key properties and getters work even when the JSON
    /// omits a section; a missing section yields no ids rather than a null reference.
    /// </summary>
    protected GameStaticModel()
    {
      _baseCamps = new Dictionary<string, BaseCampStaticModel>();
      arenaSeasonInfo = new Dictionary<string, SeasonRewardStaticModel>();
      _rooms = new Dictionary<string, RoomStaticModel>();
      _skills = new Dictionary<string, SkillStaticModel>();
      _improvements = new Dictionary<string, RoomImprovementStaticModel>();
      seasons = new Dictionary<string, SeasonStaticModel>();
      _hordeEvents = new Dictionary<string, HordeEventStaticModel>();
      _hordeEventLevels = new Dictionary<string, HordeEventLevelStaticModel>();
      _hordeEventWaves = new Dictionary<string, HordeEventWaveStaticModel>();
      _hordeEventRewards = new Dictionary<string, HordeEventRewardStaticModel>();
    }
    
    
    /// <summary>
    /// Key properties return the live key collections, so they reflect later Set calls, and calling
    /// a Set method while enumerating one throws InvalidOperationException.
    /// </summary>
    public IEnumerable<string> BaseCamps
    {
      get { return _baseCamps.Keys; }
    }

    public IEnumerable<string> Rooms
    {
      get { return _rooms.Keys; }
    }

    public IEnumerable<string> Improvements
    {
      get { return _improvements.Keys; }
    }

    public BaseCampStaticModel GetBaseCamp(string id)
    {
      // Unlike the other getters, an unknown id throws KeyNotFoundException here instead of being
      // reported and returning null.
      return _baseCamps[id];
    }

    public RoomStaticModel GetRoom(string id)
    {
      RoomStaticModel room = null;
      if (!_rooms.TryGetValue(id, out room))
      {
        // The label passed names which table missed; returning null leaves the decision to the
        // caller, and a null id still throws ArgumentNullException from TryGetValue.
        SendMissingDefinitionError("RoomStaticModel", id);
        return null;
      }
      return room;
    }

    public void SetRoom(string id, RoomStaticModel room)
    {
      // Indexer assignment adds a new id or silently replaces an existing definition.
      _rooms[id] = room;
    }

    public RoomImprovementStaticModel GetRoomImprovement(string id)
    {
      RoomImprovementStaticModel improvement;
      if (!_improvements.TryGetValue(id, out improvement))
      {
        SendMissingDefinitionError("ImprovementStaticModel", id);
        return null;
      }
      return improvement;
    }

    public void SetRoomImprovement(string id, RoomImprovementStaticModel roomImprovement)
    {
      _improvements[id] = roomImprovement;
    }

    public IEnumerable<string> Skills
    {
      get { return _skills.Keys; }
    }

    public SkillStaticModel GetSkill(string id)
    {
      SkillStaticModel skill;
      if (!_skills.TryGetValue(id, out skill))
      {
        SendMissingDefinitionError("SkillStaticModel", id);
        return null;
      }
      return skill;
    }

    public void SetSkill(string id, SkillStaticModel skill)
    {
      _skills[id] = skill;
    }

    /// <summary>
    /// Private alias of arenaSeasonInfo, so a JSON key named seasonRewards fills the same storage;
    /// SeasonRewards and GetSeasonReward read through it.
    /// </summary>
    [JsonProperty]
    private IDictionary<string, SeasonRewardStaticModel> seasonRewards
    {
      get { return arenaSeasonInfo; }
      set { arenaSeasonInfo = value; }
    }

    public IEnumerable<string> Seasons
    {
      get { return seasons.Keys; }
    }

    public IEnumerable<string> SeasonRewards
    {
      get { return seasonRewards.Keys; }
    }

    public SeasonStaticModel GetSeason(string id)
    {
      SeasonStaticModel model;
      if (!seasons.TryGetValue(id, out model))
      {
        SendMissingDefinitionError("SeasonStaticModel", id);
        return null;
      }
      return model;
    }

    public SeasonRewardStaticModel GetSeasonReward(string id)
    {
      SeasonRewardStaticModel model;
      // Reads through the alias, so it sees data loaded under either JSON key.
      if (!seasonRewards.TryGetValue(id, out model))
      {
        SendMissingDefinitionError("SeasonRewardStaticModel", id);
        return null;
      }
      return model;
    }

    public IEnumerable<string> HordeEvents
    {
      get { return _hordeEvents.Keys; }
    }

    public IEnumerable<string> HordeEventLevels
    {
      get { return _hordeEventLevels.Keys; }
    }

    public IEnumerable<string> HordeEventWaves
    {
      get { return _hordeEventWaves.Keys; }
    }

    public IEnumerable<string> HordeEventRewards
    {
      get { return _hordeEventRewards.Keys; }
    }
	
    public HordeEventStaticModel GetHordeEvent(string id)
    {
      HordeEventStaticModel hordeEvent;
      if(!_hordeEvents.TryGetValue(id, out hordeEvent))
      {
        SendMissingDefinitionError("HordeEventStaticModel", id);
        return null;
      }
      return hordeEvent;
    }

    public HordeEventLevelStaticModel GetHordeEventLevel(string id)
    {
	  HordeEventLevelStaticModel level;
      if(!_hordeEventLevels.TryGetValue(id, out level))
      {
        SendMissingDefinitionError("HordeEventLevelStaticModel", id);
        return null;
      }
      return level;
    }

    public HordeEventWaveStaticModel GetHordeEventWave(string id)
    {
	  HordeEventWaveStaticModel wave;	
      if(!_hordeEventWaves.TryGetValue(id, out wave))
      {
        SendMissingDefinitionError("HordeEventWaveStaticModel", id);
        return null;
      }
      return wave;
    }

    public HordeEventRewardStaticModel GetHordeEventReward(string id)
    {
	  HordeEventRewardStaticModel reward;	
      if(!_hordeEventRewards.TryGetValue(id, out reward))
      {
        SendMissingDefinitionError("HordeEventRewardStaticModel", id);
        return null;
      }
      return reward;
    }
  }
}
