using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;

namespace zaltanix.corebase
{
    public class Inventory
    {
        private IWarehouse<Item> _itemsWarehouse;

        public InventoryStaticModel Template { get; private set; }

        public InventoryDynamicModel Data { get; private set; }

        public string Id
        {
            get { return Data.id; }
        }

        public void Init(InventoryStaticModel template, InventoryDynamicModel data, IWarehouse<Item> itemsWarehouse, IGameDynamicModel gameDynamicModel)
        {
            Template = template;
            Data = data;
            _itemsWarehouse = itemsWarehouse;
        }

        public Item GetItemBySlotPosition(int position)
        {
            if (Data.slots == null || position < 0 || position >= Data.slots.Length || Data.slots[position] == null)
            {
                return null;
            }
            string itemId = Data.slots[position].itemId;
            return string.IsNullOrEmpty(itemId) ? null : _itemsWarehouse.Find(itemId);
        }

        public IEnumerable<Item> GetItems()
        {
            List<Item> items = new List<Item>();
            for (int i = 0; Data.slots != null && i < Data.slots.Length; i++)
            {
                Item item = GetItemBySlotPosition(i);
                if (item != null)
                {
                    items.Add(item);
                }
            }
            return items;
        }
    }
}
