using System.Collections.Generic;
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.resources;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.Quests;

namespace zaltanix.corebase
{
    public interface IGameStaticModel
    {
        string LocalUserId { get; set; }

        IEnumerable<string> InApps { get; }

        IEnumerable<string> Buildings { get; }

        IEnumerable<string> GachaSpins { get; }

        IEnumerable<string> Bundles { get; }

        IEnumerable<string> Arenas { get; }

        InAppStaticModel GetInApp(string id);

        InGameStaticModel GetInGame(string id);

        ResourceStaticModel GetResource(string id);

        CharacterStaticModel GetCharacter(string id);

        Dictionary<string, LevelingStaticModel> GetLeveling();

        ItemStaticModel GetItem(string id);

        BuildingStaticModel GetBuilding(string id);

        InventoryStaticModel GetInventory(string id);

        ConfigurationStaticModel GetConfiguration();

        GachaSpinStaticModel GetGachaSpin(string id);

        BundleModel GetBundleModel(string name);

        ArenaStaticModel GetArena(string id);

        QuestStaticModel GetQuest(string id);

        QuestGroupStaticModel GetQuestGroup(string id);

        ChestStaticModel GetChest(string id);
    }
}
