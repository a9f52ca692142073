using System.Collections.Generic;
using zaltanix.buildings;
using zaltanix.core.model.character;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;

namespace zaltanix.corebase
{
    public interface IGameDynamicModel
    {
        IEnumerable<string> Players { get; }

        IEnumerable<string> Characters { get; }

        IEnumerable<string> Items { get; }

        IEnumerable<string> Buildings { get; }

        IEnumerable<string> Inventories { get; }

        IEnumerable<string> Sales { get; }

        IEnumerable<string> IncrementalSales { get; }

        IEnumerable<string> PlayerChests { get; }

        IEnumerable<string> FreeChests { get; }

        PlayerDynamicModel GetPlayer(string id);

        CharacterDynamicModel GetCharacter(string id);

        CharacterDynamicModel GetMainCharacter();

        ItemDynamicModel GetItem(string id);

        void RemoveItem(string id);

        BuildingDynamicModel GetBuilding(string id);

        InventoryDynamicModel GetInventory(string id);

        InventoryDynamicModel GetInventoryByTemplateId(string templateId);

        QuestDynamicModel GetQuest(string id);

        QuestGroupDynamicModel GetQuestGroup(string id);

        InBoxModel GetInbox();

        SaleDynamicModel GetSale(string id);

        IncrementalSaleDynamicModel GetIncrementalSale(string id);

        ChestDynamicModel GetPlayerChest(string id);

        ChestDynamicModel GetFreeChest(string id);
    }
}
