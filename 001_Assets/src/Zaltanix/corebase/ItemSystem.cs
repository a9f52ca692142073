using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using zaltanix.corebase.calls.items;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel;
using Zenject;

namespace zaltanix.corebase
{
    public abstract class ItemSystem
    {
        [Inject] private IGameStaticModel _staticData;
        [Inject(Id = "localplayer")] private IGameDynamicModel _dynamicData;
        [Inject(Id = "localplayer")] private UserModel _user;
        [Inject] private IWarehouse<Item> _itemModels;
        [Inject] private IWarehouse<Inventory> _inventoryModels;
        [Inject] private CallFactory _callFactory;
        [Inject] private DiContainer _container;
        [Inject(Optional = true)] private IMessageBusGlobalSubscriber _messageBus;

        public int Move(string fromInventoryId, int fromSlot, string toInventoryId, int toSlot)
        {
            Inventory from = _inventoryModels.Find(fromInventoryId);
            Inventory to = _inventoryModels.Find(toInventoryId);
            if (from == null || to == null)
            {
                return ErrorCodes.ItemsInventoryNotFound;
            }
            if (!IsSlot(from, fromSlot) || !IsSlot(to, toSlot))
            {
                return ErrorCodes.ItemsInvalidSlot;
            }
            string itemId = ItemIdAt(from, fromSlot);
            if (itemId == null)
            {
                return ErrorCodes.ItemsSlotEmpty;
            }
            if (ItemIdAt(to, toSlot) != null)
            {
                return ErrorCodes.ItemsSlotOccupied;
            }
            SetSlot(from, fromSlot, null);
            SetSlot(to, toSlot, itemId);

            CallItemMove call = _callFactory.Create<CallItemMove>();
            call.FromInventory = from.Id;
            call.FromSlot = fromSlot;
            call.ToInventory = to.Id;
            call.ToSlot = toSlot;
            Send(call, null);
            return ErrorCodes.ItemsNone;
        }

        public int Swap(string inventoryId, int slotA, int slotB)
        {
            Inventory inventory = _inventoryModels.Find(inventoryId);
            if (inventory == null)
            {
                return ErrorCodes.ItemsInventoryNotFound;
            }
            if (!IsSlot(inventory, slotA) || !IsSlot(inventory, slotB) || slotA == slotB)
            {
                return ErrorCodes.ItemsInvalidSlot;
            }
            string itemA = ItemIdAt(inventory, slotA);
            string itemB = ItemIdAt(inventory, slotB);
            if (itemA == null && itemB == null)
            {
                return ErrorCodes.ItemsSlotEmpty;
            }
            SetSlot(inventory, slotA, itemB);
            SetSlot(inventory, slotB, itemA);

            CallItemSwap call = _callFactory.Create<CallItemSwap>();
            call.Inventory = inventory.Id;
            call.SlotA = slotA;
            call.SlotB = slotB;
            Send(call, null);
            return ErrorCodes.ItemsNone;
        }

        public int Remove(string inventoryId, int slot, int quantity)
        {
            Inventory inventory = _inventoryModels.Find(inventoryId);
            if (inventory == null)
            {
                return ErrorCodes.ItemsInventoryNotFound;
            }
            if (!IsSlot(inventory, slot))
            {
                return ErrorCodes.ItemsInvalidSlot;
            }
            Item item = inventory.GetItemBySlotPosition(slot);
            if (item == null)
            {
                return ErrorCodes.ItemsSlotEmpty;
            }
            if (quantity <= 0 || quantity > item.Quantity)
            {
                return ErrorCodes.ItemsInvalidQuantity;
            }
            item.Quantity -= quantity;
            if (item.Quantity == 0)
            {
                SetSlot(inventory, slot, null);
                _dynamicData.RemoveItem(item.Id);
                _itemModels.Unregister(item.Id);
            }

            CallItemRemove call = _callFactory.Create<CallItemRemove>();
            call.Inventory = inventory.Id;
            call.Slot = slot;
            call.Quantity = quantity;
            Send(call, null);
            return ErrorCodes.ItemsNone;
        }

        public int ImproveItem(string itemId, Inventory inventory, Action<bool> onServerResponse)
        {
            Item item = _itemModels.Find(itemId);
            if (item == null || inventory == null || SlotOf(inventory, itemId) < 0)
            {
                return ErrorCodes.ItemsNotFound;
            }
            Dictionary<string, int>[] costs = item.Template == null ? null : item.Template.improve_cost;
            int level = item.Level + 1;
            if (costs == null || level >= costs.Length)
            {
                return ErrorCodes.ItemsMaxLevel;
            }
            if (!CanPay(costs[level], 1))
            {
                return ErrorCodes.ItemsNotEnoughResources;
            }
            Pay(costs[level], 1);
            item.Level = level;

            CallItemImprove call = _callFactory.Create<CallItemImprove>();
            call.ItemId = item.Id;
            call.Inventory = inventory.Id;
            Send(call, onServerResponse);
            return ErrorCodes.ItemsNone;
        }

        public int CraftItem(string templateId, Inventory inventory, Action<bool> onServerResponse, int quantity)
        {
            if (inventory == null)
            {
                return ErrorCodes.ItemsInventoryNotFound;
            }
            ItemStaticModel template = _staticData.GetItem(templateId);
            if (template == null)
            {
                return ErrorCodes.ItemsTemplateNotFound;
            }
            if (template.craft_cost == null || template.craft_cost.Count == 0)
            {
                return ErrorCodes.ItemsNotCraftable;
            }
            if (quantity <= 0)
            {
                return ErrorCodes.ItemsInvalidQuantity;
            }
            int slot = Enumerable.Range(0, Capacity(inventory)).Where(i => ItemIdAt(inventory, i) == null).DefaultIfEmpty(-1).First();
            if (slot < 0)
            {
                return ErrorCodes.ItemsInventoryFull;
            }
            if (!CanPay(template.craft_cost, quantity))
            {
                return ErrorCodes.ItemsNotEnoughResources;
            }
            Pay(template.craft_cost, quantity);

            CallItemCraft call = _callFactory.Create<CallItemCraft>();
            call.TemplateId = templateId;
            call.Inventory = inventory.Id;
            call.Slot = slot;
            call.Quantity = quantity;
            Send(call, onServerResponse);
            return ErrorCodes.ItemsNone;
        }

        private void Send(CallItemsBase call, Action<bool> onServerResponse)
        {
            call.Call(reply =>
            {
                Synchronize();
                onServerResponse?.Invoke(true);
            }, reply =>
            {
                onServerResponse?.Invoke(false);
                _messageBus?.Notify(new SyncErrorEvent());
            });
        }

        private void Synchronize()
        {
            foreach (string id in _dynamicData.Items.ToList())
            {
                ItemDynamicModel data = _dynamicData.GetItem(id);
                Item item = _itemModels.Find(id);
                if (data == null)
                {
                    continue;
                }
                if (item == null)
                {
                    ItemStaticModel template = _staticData.GetItem(data.templateId);
                    if (template == null)
                    {
                        continue;
                    }
                    item = _container.Resolve<Item>();
                    item.Init(template, data);
                    _itemModels.RegisterAndResolve(id, item);
                }
                else if (!ReferenceEquals(item.Data, data))
                {
                    item.Init(item.Template, data);
                }
            }
            foreach (string id in _dynamicData.Inventories.ToList())
            {
                InventoryDynamicModel data = _dynamicData.GetInventory(id);
                Inventory inventory = _inventoryModels.Find(id);
                if (data != null && inventory != null && !ReferenceEquals(inventory.Data, data))
                {
                    inventory.Init(inventory.Template, data, _itemModels, _dynamicData);
                }
            }
        }

        private bool CanPay(Dictionary<string, int> cost, int times)
        {
            foreach (KeyValuePair<string, int> price in cost)
            {
                ReactiveProperty<int> balance;
                if (price.Value * times > 0 && (!_user.resources.TryGetValue(price.Key, out balance) || balance.Value < price.Value * times))
                {
                    return false;
                }
            }
            return true;
        }

        private void Pay(Dictionary<string, int> cost, int times)
        {
            foreach (KeyValuePair<string, int> price in cost)
            {
                ReactiveProperty<int> balance;
                if (_user.resources.TryGetValue(price.Key, out balance))
                {
                    balance.Value -= price.Value * times;
                }
            }
        }

        private static int Capacity(Inventory inventory)
        {
            return inventory.Template != null ? inventory.Template.size : inventory.Data.slots.Length;
        }

        private static bool IsSlot(Inventory inventory, int slot)
        {
            return slot >= 0 && slot < Capacity(inventory);
        }

        private static int SlotOf(Inventory inventory, string itemId)
        {
            for (int i = 0; i < Capacity(inventory); i++)
            {
                if (ItemIdAt(inventory, i) == itemId)
                {
                    return i;
                }
            }
            return -1;
        }

        private static string ItemIdAt(Inventory inventory, int slot)
        {
            InventorySlot[] slots = inventory.Data.slots;
            string itemId = slots != null && slot < slots.Length && slots[slot] != null ? slots[slot].itemId : null;
            return string.IsNullOrEmpty(itemId) ? null : itemId;
        }

        private static void SetSlot(Inventory inventory, int slot, string itemId)
        {
            InventorySlot[] slots = inventory.Data.slots ?? new InventorySlot[0];
            if (slots.Length <= slot)
            {
                Array.Resize(ref slots, Capacity(inventory));
                inventory.Data.slots = slots;
            }
            slots[slot] = new InventorySlot {itemId = itemId};
        }
    }
}
