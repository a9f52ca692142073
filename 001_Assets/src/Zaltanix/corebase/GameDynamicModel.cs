using System.Collections.Generic;
using Newtonsoft.Json;
using zaltanix.buildings;
using zaltanix.json;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zenject;
using CharacterDynamicModel = zaltanix.core.model.character.CharacterDynamicModel;

namespace zaltanix.corebase
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class GameDynamicModel<TPlayer, TCharacter, TItem, TBuilding, TInventory, TProgress, TQuest, TQuestGroup, TStatistics, TInbox, TSale, TIncrementalSale, TFriend, TSuggestedFriends> : IGameDynamicModel
        where TPlayer : PlayerDynamicModel
        where TCharacter : CharacterDynamicModel
        where TItem : ItemDynamicModel
        where TBuilding : BuildingDynamicModel
        where TInventory : InventoryDynamicModel
        where TProgress : ProgressDynamicModel
        where TQuest : QuestDynamicModel
        where TQuestGroup : QuestGroupDynamicModel
        where TStatistics : StatisticsDynamicModel
        where TInbox : InBoxModel, new()
        where TSale : SaleDynamicModel
        where TIncrementalSale : IncrementalSaleDynamicModel
        where TSuggestedFriends : class
    {
        [Inject] private IJsonSystem _jsonSystem;

        protected readonly Dictionary<string, TPlayer> _players = new Dictionary<string, TPlayer>();
        protected readonly Dictionary<string, TCharacter> _characters = new Dictionary<string, TCharacter>();
        protected readonly Dictionary<string, TItem> _items = new Dictionary<string, TItem>();
        protected readonly Dictionary<string, TBuilding> _buildings = new Dictionary<string, TBuilding>();
        protected readonly Dictionary<string, TInventory> _inventories = new Dictionary<string, TInventory>();
        protected readonly Dictionary<string, TProgress> _progress = new Dictionary<string, TProgress>();
        protected readonly Dictionary<string, TQuest> _quests = new Dictionary<string, TQuest>();
        protected readonly Dictionary<string, TQuestGroup> _questGroups = new Dictionary<string, TQuestGroup>();
        protected readonly Dictionary<string, TStatistics> _statistics = new Dictionary<string, TStatistics>();
        protected readonly Dictionary<string, TSale> _sales = new Dictionary<string, TSale>();
        protected readonly Dictionary<string, TIncrementalSale> _incrementalSales = new Dictionary<string, TIncrementalSale>();
        protected readonly Dictionary<string, TFriend> _friends = new Dictionary<string, TFriend>();
        protected readonly Dictionary<string, ChestDynamicModel> _playerChests = new Dictionary<string, ChestDynamicModel>();
        protected readonly Dictionary<string, ChestDynamicModel> _freeChests = new Dictionary<string, ChestDynamicModel>();
        protected TInbox _inbox = new TInbox();

        [JsonProperty] public TCharacter main_player;
        [JsonProperty] public string main_player_id;
        public TSuggestedFriends suggestedFriends;

        #region JSON

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TPlayer> players
        {
            get { return _players; }
            set { _jsonSystem.PopulateDictionary(_players, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TCharacter> characters
        {
            get { return _characters; }
            set { _jsonSystem.PopulateDictionary(_characters, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TItem> items
        {
            get { return _items; }
            set { _jsonSystem.PopulateDictionary(_items, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TBuilding> buildings
        {
            get { return _buildings; }
            set { _jsonSystem.PopulateDictionary(_buildings, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TInventory> inventories
        {
            get { return _inventories; }
            set { _jsonSystem.PopulateDictionary(_inventories, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TProgress> progress
        {
            get { return _progress; }
            set { _jsonSystem.PopulateDictionary(_progress, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TQuest> quests
        {
            get { return _quests; }
            set { _jsonSystem.PopulateDictionary(_quests, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TQuestGroup> questGroups
        {
            get { return _questGroups; }
            set { _jsonSystem.PopulateDictionary(_questGroups, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TStatistics> statistics
        {
            get { return _statistics; }
            set { _jsonSystem.PopulateDictionary(_statistics, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TSale> sales
        {
            get { return _sales; }
            set { _jsonSystem.PopulateDictionary(_sales, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TIncrementalSale> incrementalSales
        {
            get { return _incrementalSales; }
            set { _jsonSystem.PopulateDictionary(_incrementalSales, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TFriend> friends
        {
            get { return _friends; }
            set { _jsonSystem.PopulateDictionary(_friends, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ChestDynamicModel> playerChests
        {
            get { return _playerChests; }
            set { _jsonSystem.PopulateDictionary(_playerChests, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ChestDynamicModel> freeChests
        {
            get { return _freeChests; }
            set { _jsonSystem.PopulateDictionary(_freeChests, value); }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public TInbox inbox
        {
            get { return _inbox; }
            set { _jsonSystem.PopulateDictionary(_inbox.messages, value == null ? null : value.messages); }
        }

        #endregion

        public IEnumerable<string> Players
        {
            get { return _players.Keys; }
        }

        public IEnumerable<string> Characters
        {
            get { return _characters.Keys; }
        }

        public IEnumerable<string> Items
        {
            get { return _items.Keys; }
        }

        public IEnumerable<string> Buildings
        {
            get { return _buildings.Keys; }
        }

        public IEnumerable<string> Inventories
        {
            get { return _inventories.Keys; }
        }

        public IEnumerable<string> Progress
        {
            get { return _progress.Keys; }
        }

        public IEnumerable<string> Quests
        {
            get { return _quests.Keys; }
        }

        public IEnumerable<string> QuestsGroups
        {
            get { return _questGroups.Keys; }
        }

        public IEnumerable<string> Sales
        {
            get { return _sales.Keys; }
        }

        public IEnumerable<string> IncrementalSales
        {
            get { return _incrementalSales.Keys; }
        }

        public IEnumerable<string> PlayerChests
        {
            get { return _playerChests.Keys; }
        }

        public IEnumerable<string> FreeChests
        {
            get { return _freeChests.Keys; }
        }

        public TPlayer GetPlayer(string id)
        {
            return Find(_players, id);
        }

        public TCharacter GetCharacter(string id)
        {
            return Find(_characters, id);
        }

        public void SetCharacter(string id, CharacterDynamicModel character)
        {
            _characters[id] = (TCharacter) character;
        }

        public TCharacter GetMainCharacter()
        {
            return main_player;
        }

        public TItem GetItem(string id)
        {
            return Find(_items, id);
        }

        public void RemoveItem(string id)
        {
            if (id != null)
            {
                _items.Remove(id);
            }
        }

        public TBuilding GetBuilding(string id)
        {
            return Find(_buildings, id);
        }

        public void SetBuilding(string id, TBuilding building)
        {
            _buildings[id] = building;
        }

        public TInventory GetInventory(string id)
        {
            return Find(_inventories, id);
        }

        public TInventory GetInventoryByTemplateId(string templateId)
        {
            foreach (TInventory inventory in _inventories.Values)
            {
                if (inventory.templateId == templateId)
                {
                    return inventory;
                }
            }
            return null;
        }

        public TProgress GetProgressByTemplateId(string templateId)
        {
            TProgress model = Find(_progress, templateId);
            if (model != null)
            {
                return model;
            }
            foreach (TProgress candidate in _progress.Values)
            {
                if (candidate.id == templateId)
                {
                    return candidate;
                }
            }
            return null;
        }

        public TQuest GetQuest(string id)
        {
            return Find(_quests, id);
        }

        public TQuestGroup GetQuestGroup(string id)
        {
            return Find(_questGroups, id);
        }

        public TInbox GetInbox()
        {
            return _inbox;
        }

        public TSale GetSale(string id)
        {
            return Find(_sales, id);
        }

        public TIncrementalSale GetIncrementalSale(string id)
        {
            return Find(_incrementalSales, id);
        }

        public ChestDynamicModel GetPlayerChest(string id)
        {
            return Find(_playerChests, id);
        }

        public ChestDynamicModel GetFreeChest(string id)
        {
            return Find(_freeChests, id);
        }

        public virtual void Clear()
        {
            _players.Clear();
            _characters.Clear();
            _items.Clear();
            _buildings.Clear();
            _inventories.Clear();
            _progress.Clear();
            _quests.Clear();
            _questGroups.Clear();
            _statistics.Clear();
            _sales.Clear();
            _incrementalSales.Clear();
            _friends.Clear();
            _playerChests.Clear();
            _freeChests.Clear();
            _inbox.messages.Clear();
            main_player = null;
            main_player_id = null;
            suggestedFriends = null;
        }

        private static TValue Find<TValue>(Dictionary<string, TValue> models, string id) where TValue : class
        {
            TValue model;
            return id != null && models.TryGetValue(id, out model) ? model : null;
        }

        PlayerDynamicModel IGameDynamicModel.GetPlayer(string id)
        {
            return GetPlayer(id);
        }

        CharacterDynamicModel IGameDynamicModel.GetCharacter(string id)
        {
            return GetCharacter(id);
        }

        CharacterDynamicModel IGameDynamicModel.GetMainCharacter()
        {
            return GetMainCharacter();
        }

        ItemDynamicModel IGameDynamicModel.GetItem(string id)
        {
            return GetItem(id);
        }

        BuildingDynamicModel IGameDynamicModel.GetBuilding(string id)
        {
            return GetBuilding(id);
        }

        InventoryDynamicModel IGameDynamicModel.GetInventory(string id)
        {
            return GetInventory(id);
        }

        InventoryDynamicModel IGameDynamicModel.GetInventoryByTemplateId(string templateId)
        {
            return GetInventoryByTemplateId(templateId);
        }

        QuestDynamicModel IGameDynamicModel.GetQuest(string id)
        {
            return GetQuest(id);
        }

        QuestGroupDynamicModel IGameDynamicModel.GetQuestGroup(string id)
        {
            return GetQuestGroup(id);
        }

        InBoxModel IGameDynamicModel.GetInbox()
        {
            return GetInbox();
        }

        SaleDynamicModel IGameDynamicModel.GetSale(string id)
        {
            return GetSale(id);
        }

        IncrementalSaleDynamicModel IGameDynamicModel.GetIncrementalSale(string id)
        {
            return GetIncrementalSale(id);
        }
    }
}
