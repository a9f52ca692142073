using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using zaltanix.buildings;
using zaltanix.resources;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.Quests;
using CharacterStaticModel = zaltanix.core.model.character.CharacterStaticModel;

namespace zaltanix.corebase
{
    public abstract class GameStaticModel<TInApp, TInGame, TResource, TCharacter, TLeveling, TItem, TBuilding, TInventory, TConfiguration, TGachaSpin, TBundle, TArena, TQuest, TQuestGroup> : IGameStaticModel
        where TInApp : InAppStaticModel
        where TInGame : InGameStaticModel
        where TResource : ResourceStaticModel
        where TCharacter : CharacterStaticModel
        where TLeveling : LevelingStaticModel
        where TItem : ItemStaticModel
        where TBuilding : BuildingStaticModel
        where TInventory : InventoryStaticModel
        where TConfiguration : ConfigurationStaticModel, new()
        where TGachaSpin : GachaSpinStaticModel
        where TBundle : BundleModel
        where TArena : ArenaStaticModel
        where TQuest : QuestStaticModel
        where TQuestGroup : QuestGroupStaticModel
    {
        private const string LocalUserIdKey = "local_user_id";

        public Dictionary<string, TCharacter> characters = new Dictionary<string, TCharacter>();
        public Dictionary<string, TGachaSpin> spins = new Dictionary<string, TGachaSpin>();

        [JsonProperty] protected Dictionary<string, TInApp> inApps = new Dictionary<string, TInApp>();
        [JsonProperty] protected Dictionary<string, TInGame> inGames = new Dictionary<string, TInGame>();
        [JsonProperty] protected Dictionary<string, TResource> resources = new Dictionary<string, TResource>();
        [JsonProperty] protected Dictionary<string, TLeveling> leveling = new Dictionary<string, TLeveling>();
        [JsonProperty] protected Dictionary<string, TItem> items = new Dictionary<string, TItem>();
        [JsonProperty] protected Dictionary<string, TBuilding> buildings = new Dictionary<string, TBuilding>();
        [JsonProperty] protected Dictionary<string, TInventory> inventories = new Dictionary<string, TInventory>();
        [JsonProperty] protected TConfiguration configuration = new TConfiguration();
        [JsonProperty] protected Dictionary<string, TBundle> bundles = new Dictionary<string, TBundle>();
        [JsonProperty] protected Dictionary<string, TArena> arenas = new Dictionary<string, TArena>();
        [JsonProperty] protected Dictionary<string, TQuest> quests = new Dictionary<string, TQuest>();
        [JsonProperty] protected Dictionary<string, TQuestGroup> questGroups = new Dictionary<string, TQuestGroup>();
        [JsonProperty] protected Dictionary<string, ChestStaticModel> chests = new Dictionary<string, ChestStaticModel>();

        [JsonIgnore]
        public string LocalUserId
        {
            get { return PlayerPrefs.GetString(LocalUserIdKey, string.Empty); }
            set { PlayerPrefs.SetString(LocalUserIdKey, value ?? string.Empty); }
        }

        public IEnumerable<string> InApps
        {
            get { return inApps.Keys; }
        }

        public IEnumerable<string> InGames
        {
            get { return inGames.Keys; }
        }

        public IEnumerable<string> Buildings
        {
            get { return buildings.Keys; }
        }

        public IEnumerable<string> GachaSpins
        {
            get { return spins.Keys; }
        }

        public IEnumerable<string> Bundles
        {
            get { return bundles.Keys; }
        }

        public IEnumerable<string> Arenas
        {
            get { return arenas.Keys; }
        }

        public TInApp GetInApp(string id)
        {
            return Find(inApps, id, "InAppStaticModel");
        }

        public TInGame GetInGame(string id)
        {
            return Find(inGames, id, "InGameStaticModel");
        }

        public TResource GetResource(string id)
        {
            return Find(resources, id, "ResourceStaticModel");
        }

        public TResource[] GetResourcesArray()
        {
            return resources.Values.ToArray();
        }

        public TCharacter GetCharacter(string id)
        {
            return Find(characters, id, "CharacterStaticModel");
        }

        public Dictionary<string, LevelingStaticModel> GetLeveling()
        {
            return leveling.ToDictionary(pair => pair.Key, pair => (LevelingStaticModel) pair.Value);
        }

        public TItem GetItem(string id)
        {
            return Find(items, id, "ItemStaticModel");
        }

        public TBuilding GetBuilding(string id)
        {
            return Find(buildings, id, "BuildingStaticModel");
        }

        public TInventory GetInventory(string id)
        {
            return Find(inventories, id, "InventoryStaticModel");
        }

        public TConfiguration GetConfiguration()
        {
            return configuration;
        }

        public TGachaSpin GetGachaSpin(string id)
        {
            return Find(spins, id, "GachaSpinStaticModel");
        }

        public TBundle GetBundleModel(string name)
        {
            return Find(bundles, name, "BundleModel");
        }

        public TArena GetArena(string id)
        {
            return Find(arenas, id, "ArenaStaticModel");
        }

        public TQuest GetQuest(string id)
        {
            return Find(quests, id, "QuestStaticModel");
        }

        public TQuestGroup GetQuestGroup(string id)
        {
            return Find(questGroups, id, "QuestGroupStaticModel");
        }

        public ChestStaticModel GetChest(string id)
        {
            return Find(chests, id, "ChestStaticModel");
        }

        protected void SendMissingDefinitionError(string type, string id)
        {
            global::Debug.LogError("Missing definition of " + type + " with id '" + id + "' in the game data.");
        }

        private TValue Find<TValue>(IDictionary<string, TValue> models, string id, string type) where TValue : class
        {
            TValue model;
            if (id == null || !models.TryGetValue(id, out model))
            {
                SendMissingDefinitionError(type, id);
                return null;
            }
            return model;
        }

        InAppStaticModel IGameStaticModel.GetInApp(string id)
        {
            return GetInApp(id);
        }

        InGameStaticModel IGameStaticModel.GetInGame(string id)
        {
            return GetInGame(id);
        }

        ResourceStaticModel IGameStaticModel.GetResource(string id)
        {
            return GetResource(id);
        }

        CharacterStaticModel IGameStaticModel.GetCharacter(string id)
        {
            return GetCharacter(id);
        }

        ItemStaticModel IGameStaticModel.GetItem(string id)
        {
            return GetItem(id);
        }

        BuildingStaticModel IGameStaticModel.GetBuilding(string id)
        {
            return GetBuilding(id);
        }

        InventoryStaticModel IGameStaticModel.GetInventory(string id)
        {
            return GetInventory(id);
        }

        ConfigurationStaticModel IGameStaticModel.GetConfiguration()
        {
            return GetConfiguration();
        }

        GachaSpinStaticModel IGameStaticModel.GetGachaSpin(string id)
        {
            return GetGachaSpin(id);
        }

        BundleModel IGameStaticModel.GetBundleModel(string name)
        {
            return GetBundleModel(name);
        }

        ArenaStaticModel IGameStaticModel.GetArena(string id)
        {
            return GetArena(id);
        }

        QuestStaticModel IGameStaticModel.GetQuest(string id)
        {
            return GetQuest(id);
        }

        QuestGroupStaticModel IGameStaticModel.GetQuestGroup(string id)
        {
            return GetQuestGroup(id);
        }
    }
}
