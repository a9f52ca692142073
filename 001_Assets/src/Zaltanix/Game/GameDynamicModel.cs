/*
 * Holds the game's mutable per-player state as keyed dictionaries of dynamic models, adding base
 * camps, rooms, improvements, squads, enemies, clans, combat log entries, rankings and horde
 * events to the generic base model. JSON fills these dictionaries, and most setters merge incoming
 * data into the existing instances rather than swapping them. StoreInWarehouses then pairs each
 * dynamic model with its static template from GameStaticModel, builds runtime objects and
 * registers them in injected warehouses under the same ids. RemoveFromWarehouses undoes that
 * registration, and Clear empties the dictionaries declared here before the base data.
 */
using System.Collections.Generic;
using zaltanix.buildings;
using zaltanix.configurations.data;
using zaltanix.corebase;
using zaltanix.coreserver.friends;
using zaltanix.json;
using Zaltanix.Core.Game.Base.Model.Events;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Core.Game.Base.Model.Warehouses;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.CombatLog;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Enemies;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Model.Sales;
using Zaltanix.Zombies.Model.Squads;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Zaltanix.Game
{
    /// <summary>
    /// Fills the base generic model with this game's concrete types and exposes clans and horde
    /// events through IClansContainer and IHordeEventsContainer.
    /// </summary>
    public class GameDynamicModel : GameDynamicModel<
        PlayerDynamicModel, CharacterDynamicModel, ItemDynamicModel,
        BuildingDynamicModel, InventoryDynamicModel, ProgressDynamicModel, 
        QuestDynamicModel, QuestGroupDynamicModel, 
        StatisticsDynamicModel, InBoxModel, SaleDynamicModel, IncrementalSaleDynamicModel,
        FriendModel, SuggestedFriendsModel>, IClansContainer, IHordeEventsContainer
    {
        /// <summary>
        /// Zenject injects this field after construction, yet the merging setters below dereference
        /// it, so injection must happen before JSON is populated into the instance.
        /// </summary>
        [Inject] private IJsonSystem _jsonSystem;
        [Inject] private RoomImprovement.Factory _roomImprovementFactory;
        [Inject] private RoomModel.Factory _roomFactory;
        [Inject] private RoomModel.CopyFactory _roomCopyFactory;
        [Inject] private BaseCamp.Factory _baseCampFactory;
        [Inject] private ClanFactory _clanFactory;

        /// <summary>
        /// These backing fields are serialized directly, and the public properties below map to
        /// them as well.
        /// </summary>
        [JsonProperty] private Dictionary<string, BaseCampDynamicModel> _baseCamps;
        [JsonProperty] private Dictionary<string, RoomDynamicModel> _rooms;
        [JsonProperty] private Dictionary<string, RoomImprovementDynamicModel> _improvements;
        [JsonProperty] private Dictionary<string, SquadDynamicModel> _squads;
        [JsonProperty] private Dictionary<string, EnemyDynamicModel> _enemies;
        [JsonProperty] private Dictionary<string, ClanDynamicModel> _clans;
        [JsonProperty] private Dictionary<string, CombatLogEntryDynamicModel> _combatLogEntries;
        /// <summary>
        /// Every dictionary is created up front, so the merging setters and Reuse deserialization
        /// always have an existing instance to fill, and the lookups never see null on a fresh
        /// model.
        /// </summary>
        public GameDynamicModel()
        {
            _rankings = new Dictionary<string, RankingController>();
            _baseCamps = new Dictionary<string, BaseCampDynamicModel>();
            _rooms = new Dictionary<string, RoomDynamicModel>();
            _improvements = new Dictionary<string, RoomImprovementDynamicModel>();
            _squads = new Dictionary<string, SquadDynamicModel>();
            _enemies = new Dictionary<string, EnemyDynamicModel>();
            _clans = new Dictionary<string, ClanDynamicModel>();
            _combatLogEntries = new Dictionary<string, CombatLogEntryDynamicModel>();
            hordeEvents = new Dictionary<string, HordeEventDynamicModel>();
        }

        /// <summary>
        /// Each of these returns the live Keys view of its dictionary, not a copy, so adding or
        /// removing entries while enumerating one throws.
        /// </summary>
        public IEnumerable<string> BaseCamps { get { return _baseCamps.Keys; } } 
        public IEnumerable<string> Rooms { get { return _rooms.Keys; } }
        public IEnumerable<string> Improvements { get { return _improvements.Keys; } }
        public IEnumerable<string> Squads { get { return _squads.Keys; } }
        public IEnumerable<string> Enemies { get { return _enemies.Keys;  } }
        public IEnumerable<string> Clans { get { return _clans.Keys; } }
        public IEnumerable<string> CombatLogEntries { get { return _combatLogEntries.Keys; } }
        
        /// <summary>
        /// With Reuse, Newtonsoft fills the existing dictionary. A whole assigned value goes to
        /// PopulateDictionary together with the current instance, so the field keeps the same
        /// reference.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, BaseCampDynamicModel> baseCamps
        {
            get { return _baseCamps; }
            set { _jsonSystem.PopulateDictionary(_baseCamps, value); }
        }
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, RoomDynamicModel> rooms
        {
            get { return _rooms; }
            set { _jsonSystem.PopulateDictionary(_rooms, value); }
        }
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, RoomImprovementDynamicModel> improvements
        {
            get { return _improvements; }
            set { _jsonSystem.PopulateDictionary(_improvements, value); }
        }
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, SquadDynamicModel> squads
        {
            get { return _squads; }
            set { _jsonSystem.PopulateDictionary(_squads, value); }
        }
        /// <summary>
        /// Unlike the merging setters, this one replaces the field, so any reference held to the
        /// previous enemies dictionary stops reflecting the model.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, EnemyDynamicModel> enemies
        {
            get { return _enemies; }
            set { _enemies = value; }
        }
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, ClanDynamicModel> clans
        {
            get { return _clans; }
            set { _jsonSystem.PopulateDictionary(_clans, value); }
        }
        /// <summary>
        /// Returns null when the id is absent, because TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        public ClanDynamicModel GetClan(string id)
        {
            ClanDynamicModel clan;
            _clans.TryGetValue(id, out clan);
            return clan;
        }
        /// <summary>
        /// Without Reuse, deserialization may assign a newly built dictionary, and the setter
        /// simply replaces the reference.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, CombatLogEntryDynamicModel> combatLogEntries
        {
            get { return _combatLogEntries; }
            set { _combatLogEntries = value; }
        }

        /// <summary>
        /// Rankings are serialized under the name "rankings" and exposed read-only. Clear below
        /// does not empty this dictionary or hordeEvents.
        /// </summary>
        [JsonProperty("rankings")]
        private Dictionary<string, RankingController> _rankings;
        public Dictionary<string, RankingController> rankings { get { return _rankings; } }
        [JsonProperty("hordeEvents")] public Dictionary<string, HordeEventDynamicModel> hordeEvents { get; private set; }

        public const string MAIN_SQUAD_ID = "1";
        [Inject] private GameStaticModel _gameStatic;
        [Inject] private IWarehouse<Player> _playersWarehouse;
        [Inject] private IWarehouse<Item> _itemsWarehouse;
        [Inject] private IWarehouse<Inventory> _inventoriesWarehouse;
        [Inject] private IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;
        [Inject] private IWarehouse<Building> _buildingsWarehouse;
        [Inject] private IWarehouse<Progress> _progressWarehouse;
        [Inject] private IWarehouse<BaseCamp> _baseCampWarehouse;
        [Inject] private IWarehouse<RoomModel> _roomsWarehouse;
        [Inject] private IWarehouse<RoomImprovement> _roomImprovementsWarehouse;
        [Inject] private IWarehouse<Squad> _squadsWarehouse;
        [Inject] private IWarehouse<Enemy> _enemiesWarehouse;
        [Inject] private IWarehouse<IClan> _clansWarehouse;
        [Inject] private BuildingsController _buildingsController;

        public IEnumerable<string> HordeEvents { get { return hordeEvents.Keys; } }

        /// <summary>
        /// Returns null for an unknown id instead of throwing, matching GetClan and
        /// GetCombatLogEntry.
        /// </summary>
        public HordeEventDynamicModel GetHordeEvent(string id)
        {
            HordeEventDynamicModel hordeEvent;
            if (!hordeEvents.TryGetValue(id, out hordeEvent))
            {
                return null;
            }

            return hordeEvent;
        }

        /// <summary>
        /// Uses the dictionary indexer, so an unknown id throws KeyNotFoundException. The same
        /// holds for the room, improvement, squad, enemy and progress getters below.
        /// </summary>
        public BaseCampDynamicModel GetBaseCamp(string id)
        {
            return baseCamps[id];
        }

        public RoomDynamicModel GetRoom(string id)
        {
            return rooms[id];
        }

        /// <summary>
        /// Adds the entry or overwrites an existing one under the same id. Only the dynamic model
        /// changes, and nothing is registered in a warehouse here.
        /// </summary>
        public void SetRoom(string id, RoomDynamicModel room)
        {
            rooms[id] = room;
        }

        public RoomImprovementDynamicModel GetRoomImprovement(string id)
        {
            return improvements[id];
        }
        
        public void SetRoomImprovement(string id, RoomImprovementDynamicModel roomImprovement)
        {
            improvements[id] = roomImprovement;
        }

        public SquadDynamicModel GetSquad(string id)
        {
            return squads[id];
        }
        
        public void SetSquad(string id, SquadDynamicModel squad)
        {
            squads[id] = squad;
        }

        /// <summary>
        /// The main squad is whichever squad is stored under the key "1". If no such squad exists,
        /// this throws like GetSquad.
        /// </summary>
        public SquadDynamicModel GetMainSquad()
        {
            return GetSquad(MAIN_SQUAD_ID);
        }

        public EnemyDynamicModel GetEnemy(string id)
        {
            return enemies[id];
        }

        public ProgressDynamicModel GetProgress(string id)
        {
            return this.progress[id];
        }
        
        /// <summary>
        /// Scans every item and returns the first whose templateId matches, or null when none does.
        /// With several stacks of one template, which stack comes first depends on dictionary
        /// enumeration order.
        /// </summary>
        public ItemDynamicModel GetItemByTemplateId(string templateId)
        {
            foreach (string itemId in this.Items)
            {
                ItemDynamicModel item = items[itemId];
                if (item.templateId == templateId)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Adds up the quantities of all items sharing the template. For example, stacks of 5 and 3
        /// give 8, and an unknown template gives 0.
        /// </summary>
        public int GetItemQuantity(string templateId)
        {
            int totalItemQuantity = 0;
            foreach (string itemId in this.Items)
            {
                ItemDynamicModel item = items[itemId];
                if (item.templateId == templateId)
                    totalItemQuantity += item.quantity;
            }
            return totalItemQuantity;
        }

        /// <summary>
        /// Returns -1 when the id is not a key in progress. Otherwise the level comes from the
        /// model that GetProgressByTemplateId returns for the same string.
        /// </summary>
        public int GetProgressLevel(string id)
        {
            if (progress.ContainsKey(id))
            {
                ProgressDynamicModel p = GetProgressByTemplateId(id);
                return p.currentLevel;
            }
            return -1;
        }
        public CombatLogEntryDynamicModel GetCombatLogEntry(string id)
        {
            CombatLogEntryDynamicModel combatLogEntry;
            _combatLogEntries.TryGetValue(id, out combatLogEntry);
            return combatLogEntry;
        }
        /// <summary>
        /// Empties the seven dictionaries declared in this class, then lets the base class clear
        /// its own collections.
        /// </summary>
        public override void Clear()
        {
            _rooms.Clear();
            _baseCamps.Clear();
            _improvements.Clear();
            _squads.Clear();
            _enemies.Clear();
            _clans.Clear();
            _combatLogEntries.Clear();
            base.Clear();
        }

        /// <summary>
        /// Walks every room and looks up its building through building_id. A room pointing at a
        /// missing building throws KeyNotFoundException.
        /// </summary>
        public void PrepareBuildingsForBattle()
        {
            foreach (var roommapItem in _rooms)
            {
                var building = _buildings[roommapItem.Value.building_id];
                // Only buildings flagged as under construction are touched. At level -1, the room
                // loses its improvements and main improvement. At any other level, such as 2, the
                // building stays and only its construction flag is reset to 0.
                if (building.bIsBuilding == 1)
                {
                    if (building.level == -1)
                    {
                        roommapItem.Value.improvements = new string[0];
                        roommapItem.Value.main_improvement = string.Empty;
                    }
                    else
                    {
                        building.bIsBuilding = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Registration order matters. Items go first because Inventory.Init receives the items
        /// warehouse. Inventories go next because characters look theirs up with Find. Each group
        /// that has one calls ResolvePending right after registering, and all twelve warehouses get
        /// ResolveFailed only at the very end.
        /// </summary>
        public void StoreInWarehouses()
        {
            foreach (var it in _players)
            {
                // Players need no static template, so every player entry is wrapped and
                // registered.
                var model = new Player(it.Value);
                _playersWarehouse.Register(it.Key, model);
            }

            foreach (var it in _items)
            {
                var template = _gameStatic.GetItem(it.Value.templateId);
                // Entries whose template is absent from the static model are skipped and never
                // reach the warehouse. The same rule applies to inventories, characters,
                // buildings, base camps, rooms and improvements.
                if (template == null)
                    continue;
                var model = new Item();
                model.Init(template, it.Value);
                _itemsWarehouse.Register(it.Key, model);
            }
            _itemsWarehouse.ResolvePending();
            
            foreach (var it in _inventories)
            {
                var template = _gameStatic.GetInventory(it.Value.templateId);
                if (template == null)
                    continue;
                var model = new Inventory();
                // The inventory receives the items warehouse and this model, so items must already
                // be registered at this point.
                model.Init(template, it.Value, _itemsWarehouse, this);
                _inventoriesWarehouse.Register(it.Key, model);
            }
            _inventoriesWarehouse.ResolvePending();

            // This is a direct cast, so a template of another type throws here, whereas the loop
            // over other characters uses as and skips such entries.
            var mainPlayerStatic = (CharacterStaticModel)_gameStatic.GetCharacter(main_player.templateId);
            var mainPlayerInventories = new Dictionary<string, Inventory>();
            // Inventory ids that the warehouse cannot find are left out, so the character is built
            // with only the inventories that resolved.
            foreach (var inventoryId in main_player.inventories)
            {
                var inventory = _inventoriesWarehouse.Find(inventoryId);
                if (inventory == null)
                    continue;
                mainPlayerInventories.Add(inventoryId, inventory);
            }
            var mainPlayer = new Character(mainPlayerStatic, main_player, _gameStatic.GetLeveling(), mainPlayerInventories);
            // The main player is registered under the character's own Id, while the other
            // characters below use their dictionary key.
            _charactersWarehouse.Register(mainPlayer.Id, mainPlayer);
            
            // The mainPlayerStatic and mainPlayerInventories variables are reused here for each
            // non-main character, with a new dictionary made on every pass.
            foreach (var it in _characters)
            {
                mainPlayerStatic = _gameStatic.GetCharacter(it.Value.templateId) as CharacterStaticModel;
                if (mainPlayerStatic == null)
                    continue;
                mainPlayerInventories = new Dictionary<string, Inventory>();
                foreach (var inventoryId in it.Value.inventories)
                {
                    var inventory = _inventoriesWarehouse.Find(inventoryId);
                    if (inventory == null)
                        continue;
                    mainPlayerInventories.Add(inventoryId, inventory);
                }
                var character = new Character(mainPlayerStatic, it.Value, _gameStatic.GetLeveling(), mainPlayerInventories);
                _charactersWarehouse.Register(it.Key, character);
            }
            _charactersWarehouse.ResolvePending();

            foreach (var it in _buildings)
            {
                var template = _gameStatic.GetBuilding(it.Value.templateId);
                if (template == null)
                    continue;
                var model = new Building(template, it.Value);
                _buildingsWarehouse.Register(it.Key, model);
            }
            _buildingsWarehouse.ResolvePending();
            
            foreach (var it in _progress)
            {
                var model = new Progress(it.Value);
                _progressWarehouse.Register(it.Key, model);
            }
            _progressWarehouse.ResolvePending();
            
            foreach (var it in _baseCamps)
            {
                var template = _gameStatic.GetBaseCamp(it.Value.templateId);
                if (template == null)
                    continue;
                // Base camps, rooms and improvements are built through Zenject factories, whereas
                // squads and enemies are constructed directly from their dynamic models.
                var model = _baseCampFactory.Create(template, it.Value);
                _baseCampWarehouse.Register(it.Key, model);
            }
            _baseCampWarehouse.ResolvePending();
            
            foreach (var it in _rooms)
            {
                var template = _gameStatic.GetRoom(it.Value.templateId);
                if (template == null)
                    continue;
                var model = _roomFactory.Create(template, it.Value);
                _roomsWarehouse.Register(it.Key, model);
            }
            _roomsWarehouse.ResolvePending();
            
            foreach (var it in _improvements)
            {
                var template = _gameStatic.GetRoomImprovement(it.Value.templateId);
                if (template == null)
                    continue;
                var model = _roomImprovementFactory.Create(template, it.Value);
                _roomImprovementsWarehouse.Register(it.Key, model);
            }
            _roomImprovementsWarehouse.ResolvePending();
            
            foreach (var it in _squads)
            {
                var model = new Squad(it.Value);
                _squadsWarehouse.Register(it.Key, model);
            }
            _squadsWarehouse.ResolvePending();
            
            foreach (var it in _enemies)
            {
                var model = new Enemy(it.Value);
                _enemiesWarehouse.Register(it.Key, model);
            }
            _enemiesWarehouse.ResolvePending();

            foreach (var it in _clans)
            {
                // A clan is created empty and then bound to its dynamic model through
                // AssociateWith, with no static template lookup.
                var model = _clanFactory.Create();
                model.AssociateWith(it.Value);
                _clansWarehouse.Register(it.Key, model);
            }
            _clansWarehouse.ResolvePending();

            // This runs only after every group has been registered and resolved, so each
            // warehouse's ResolveFailed sees the complete set of registrations.
            _playersWarehouse.ResolveFailed();
            _itemsWarehouse.ResolveFailed();
            _inventoriesWarehouse.ResolveFailed();
            _charactersWarehouse.ResolveFailed();
            _buildingsWarehouse.ResolveFailed();
            _progressWarehouse.ResolveFailed();
            _baseCampWarehouse.ResolveFailed();
            _roomsWarehouse.ResolveFailed();
            _roomImprovementsWarehouse.ResolveFailed();
            _squadsWarehouse.ResolveFailed();
            _enemiesWarehouse.ResolveFailed();
            _clansWarehouse.ResolveFailed();
        }

        /// <summary>
        /// Unregisters, by dictionary key, every entry of each collection from its matching
        /// warehouse. Clans are not part of this list. The dictionaries themselves are left intact,
        /// so call Clear separately to empty the data.
        /// </summary>
        public void RemoveFromWarehouses()
        {
            RemoveFromWarehouse(_players, _playersWarehouse);
            RemoveFromWarehouse(_characters, _charactersWarehouse);
            RemoveFromWarehouse(_items, _itemsWarehouse);
            RemoveFromWarehouse(_buildings, _buildingsWarehouse);
            RemoveFromWarehouse(_inventories, _inventoriesWarehouse);
            RemoveFromWarehouse(_progress, _progressWarehouse);
            RemoveFromWarehouse(_baseCamps, _baseCampWarehouse);
            RemoveFromWarehouse(_rooms, _roomsWarehouse);
            RemoveFromWarehouse(_improvements, _roomImprovementsWarehouse);
            RemoveFromWarehouse(_squads, _squadsWarehouse);
            RemoveFromWarehouse(_enemies, _enemiesWarehouse);
            // Buildings are also dropped from the buildings controller, keyed by each model's id
            // field rather than by the dictionary key.
            foreach (var it in _buildings)
            {
                _buildingsController.RemoveData(it.Value.id);
            }
        }
        /// <summary>
        /// The value types do not need to match: only the string keys are used, and each one is
        /// passed to Unregister.
        /// </summary>
        private void RemoveFromWarehouse<T, R>(
            IDictionary<string, T> collection, IWarehouse<R> warehouse)
        {
            foreach (var it in collection)
            {
                warehouse.Unregister(it.Key);
            }
        }
    }
}
