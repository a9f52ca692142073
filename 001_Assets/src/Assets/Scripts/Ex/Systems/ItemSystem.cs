/*
 * Keeps a warehouse of item objects in step with the local player's dynamic model and answers
 * lookups over it by id, template, base item or fragment relation, along with quantity counts. New
 * entries are built from a static definition plus a dynamic instance. Removal takes an item out of
 * both the warehouse and the dynamic model. Levelling up checks the costs, spends resources and
 * fragments locally, rebuilds the warehouse, queues a server call and raises the level at once.
 * The server's answer later triggers another refresh and analytics, or a failure report and a
 * possible sync-error event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Calls;
using Zaltanix.Zombies.Calls.Items;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Controllers.Resources.Enums;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.UI;
using zaltanix.corebase;
using Zenject;
using Item = Zaltanix.Zombies.Model.Items.Item;
using ItemStaticModel = Zaltanix.Zombies.Model.Items.ItemStaticModel;
using ConfigurationStaticModel = Zaltanix.Zombies.Model.Config.ConfigurationStaticModel;

namespace Zaltanix.Zombies.Systems
{
    /// <summary>
    /// Enumerating this system enumerates the warehouse directly, so callers see the same entries
    /// that the find methods scan.
    /// </summary>
    public class ItemSystem : zaltanix.corebase.ItemSystem, IEnumerable<zaltanix.corebase.Item>
    {
        private readonly IGameStaticModel _gameStaticModel;
        private readonly IGameDynamicModel _gameDynamicModel;
        /// <summary>
        /// Holds registered items keyed by item id. Only RefreshWarehouse registers entries;
        /// RefreshWarehouse and RemoveItem both unregister them.
        /// </summary>
        private readonly IWarehouse<zaltanix.corebase.Item> _itemsWarehouse;
        private readonly ResourcesController _resources;
        private readonly IAnalyticsProvider _analytics;
        private readonly CallItemLevelUp.Factory _levelUpFactory;
        private readonly IMessageBus _messageBus;
        private readonly Item.Factory _itemFactory;
        private readonly ServerCallsQueue<CallBaseZombies> _callsQueue;

        public ItemSystem(
            IGameStaticModel gameStaticModel,
            [Inject(Id = "localplayer")] IGameDynamicModel gameDynamicModel,
            IWarehouse<zaltanix.corebase.Item> itemsWarehouse,
            ResourcesController resourcesController,
            IAnalyticsProvider analytics,
            CallItemLevelUp.Factory levelUpFactory,
            IMessageBus messageBus,
            Item.Factory itemFactory,
            UIController uiController)
        {
            _gameStaticModel = gameStaticModel;
            _gameDynamicModel = gameDynamicModel;
            _itemsWarehouse = itemsWarehouse;
            _resources = resourcesController;
            _analytics = analytics;
            _levelUpFactory = levelUpFactory;
            _messageBus = messageBus;
            _itemFactory = itemFactory;
            // The queue is built here rather than injected, so each ItemSystem sends its level-up
            // calls through its own queue.
            _callsQueue = new ServerCallsQueue<CallBaseZombies>(uiController);
        }

        /// <summary>
        /// Runs in three steps. It adds the missing entries, drops the stale ones, and then
        /// resolves references against the final set.
        /// </summary>
        public void RefreshWarehouse()
        {
            // An id with no dynamic instance or no static definition is skipped, so it never gets
            // a warehouse entry.
            foreach (var itemId in _gameDynamicModel.Items)
            {
                var itemInstance = FindItemInstance(itemId);
                if (itemInstance == null)
                    continue;

                var itemDefinition = FindItemDefinition(itemInstance.templateId);
                if (itemDefinition == null)
                    continue;

                // An id that is already registered keeps its existing object; Init runs only for
                // entries created here.
                Item item = _itemsWarehouse.Find(itemId) as Item;
                if (item != null)
                    continue;

                item = _itemFactory.Create();
                item.Init(itemDefinition, itemInstance);

                _itemsWarehouse.Register(itemId, item);
            }

            // Stale entries are collected first, because unregistering inside the loop would
            // change the collection being enumerated.
            var itemsIdsToRemove = new List<zaltanix.corebase.Item>();
            foreach (zaltanix.corebase.Item item in _itemsWarehouse)
            {
                ItemDynamicModel itemInstance = _gameDynamicModel.GetItem(item.Id);
                if (itemInstance != null)
                    continue;

                itemsIdsToRemove.Add(item);
            }

            foreach (zaltanix.corebase.Item itemRemove in itemsIdsToRemove)
            {
                _itemsWarehouse.Unregister(itemRemove.Id);
            }

            _itemsWarehouse.ResolveAllReferences();
        }

        public bool RemoveItem(string id)
        {
            Item item = FindItem(id);
            return RemoveItem(item);
        }

        public bool RemoveItem(Item item)
        {
            if (item == null)
                return false;

            _itemsWarehouse.Unregister(item.Id);
            _gameDynamicModel.RemoveItem(item.Id);

            return true;
        }
        /// <summary>
        /// Subtracts from the stack, and removes the item from both stores once the stack reaches
        /// zero or below. The reduced value is still returned: for example, Quantity 5 minus 7
        /// unregisters the item and returns -2. A negative quantity changes nothing and returns 0.
        /// </summary>
        public int RemoveItem(Item item, int quantity)
        {
            if (item == null)
                return 0;
            
            if (quantity < 0)
                return 0;

            item.Quantity -= quantity;
            if (item.Quantity <= 0)
            {
                RemoveItem(item);
            }
            return item.Quantity;
        }
        public int RemoveItem(ItemStaticModel itemTemplate, int quantity)
        {
            if (itemTemplate == null)
                return 0;
            
            if (quantity < 0)
                return 0;
            
            // Only the first matching item in warehouse order is reduced; any other stacks of the
            // same template are left untouched.
            Item item = FindItemByType(itemTemplate);
            
            return RemoveItem(item, quantity);
            
        }
        
        public int RemoveItem(string itemTemplateId, int quantity)
        {
            ItemStaticModel itemTemplate = FindItemDefinition(itemTemplateId);
            
            if (itemTemplate == null)
                return 0;
            
            return RemoveItem(itemTemplate, quantity);
        }
        
        public int RemoveItemsByType(string templateId, int amount)
        {
            ItemStaticModel itemTemplate = FindItemDefinition(templateId);
            return RemoveItemsByType(itemTemplate, amount);
        }
        public int RemoveItemsByType(Item item, int amount)
        {
            if (item == null)
                return 0;

            return RemoveItemsByType(item.Template, amount);
        }

        /// <summary>
        /// Removes whole items, one per unit of amount, and then returns how many items of the
        /// template remain. For example, three items and an amount of 2 leave 1. A negative amount
        /// never reaches zero, so every matching item is removed.
        /// </summary>
        public int RemoveItemsByType(ItemStaticModel itemTemplate, int amount)
        {
            if (itemTemplate == null)
                return 0;

            // This is a fresh list, so unregistering items inside the loop does not disturb its
            // enumeration.
            var itemsToRemove = FindItemsByType(itemTemplate);
            foreach (Item item in itemsToRemove)
            {
                if (amount == 0)
                    break;

                RemoveItem(item);
                amount--;
            }

            return CalculateItemQuantityByType(itemTemplate);
        }

        public Item FindItem(string id)
        {
            return _itemsWarehouse.Find(id) as Item;
        }

        /// <summary>
        /// Matches on template id and returns the first hit in warehouse order. The result is null
        /// if that entry is not an Item.
        /// </summary>
        public Item FindItemByType(string templateId)
        {
            foreach (var item in _itemsWarehouse)
            {
                if (item == null)
                    continue;

                if (item.Template.id != templateId)
                    continue;

                return item as Item;
            }

            return null;
        }

        public Item FindItemByType(ItemStaticModel template)
        {
            if (template == null)
                return null;

            return FindItemByType(template.id);
        }

        public Item FindItemByBaseItem(ItemStaticModel baseItem)
        {
            return FindItemByBaseItem(baseItem.id);
        }

        public Item FindItemByBaseItem(string baseItem)
        {
            foreach (var item in _itemsWarehouse)
            {
                Item zombiesItem = item as Item;
                if (zombiesItem == null)
                    continue;

                if (zombiesItem.BaseItem != baseItem)
                    continue;

                return zombiesItem;
            }

            return null;
        }

        /// <summary>
        /// Returns null, not an empty list, for an empty id or an unknown template, so every caller
        /// must check for null.
        /// </summary>
        public IEnumerable<Item> FindItemsByType(string templateId)
        {
            if (string.IsNullOrEmpty(templateId))
                return null;

            ItemStaticModel template = FindItemDefinition(templateId);
            if (template == null)
                return null;

            return FindItemsByType(template);
        }

        /// <summary>
        /// Compares templates by reference, unlike the string overloads, which compare ids. A match
        /// that is not an Item is added as null; the counting methods skip null entries.
        /// </summary>
        public IEnumerable<Item> FindItemsByType(ItemStaticModel template)
        {
            if (template == null)
                return null;

            var items = new List<Item>();

            foreach (var itemBase in _itemsWarehouse)
            {
                if (itemBase == null)
                    continue;

                if (itemBase.Template != template)
                    continue;

                items.Add(itemBase as Item);
            }

            return items;
        }

        public IEnumerable<Item> FindItemsByBaseItem(ItemStaticModel baseItem)
        {
            return FindItemsByBaseItem(baseItem.id);
        }

        /// <summary>
        /// An empty base id gives null; any other id gives a list, which may be empty.
        /// </summary>
        public IEnumerable<Item> FindItemsByBaseItem(string baseItem)
        {
            if (string.IsNullOrEmpty(baseItem))
                return null;

            List<Item> items = new List<Item>();

            foreach (var i in _itemsWarehouse)
            {
                Item item = i as Item;
                if (item == null)
                    continue;

                if (item.BaseItem != baseItem)
                    continue;

                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Only the first entry of InitialItems is looked up.
        /// </summary>
        public Item FindInitialItem(CharacterStaticModel characterDefinition)
        {
            if (characterDefinition == null)
                return null;

            if (characterDefinition.InitialItems == null)
                return null;

            if (characterDefinition.InitialItems.Length < 1)
                return null;

            Item item = FindItemByType((characterDefinition.InitialItems[0]));
            return item;
        }

        /// <summary>
        /// Looks only at the character's first inventory id, and returns the first non-null item in
        /// that inventory.
        /// </summary>
        public Item FindEquippedItem(Character character)
        {
            if (character == null)
                return null;
            
            if (character.inventories == null)
                return null;

            if (character.InventoriesIDs == null)
                return null;
            
            if (character.InventoriesIDs.Length < 1)
                return null;

            var inventoryID = character.InventoriesIDs[0];
            if (string.IsNullOrEmpty(inventoryID))
                return null;

            if (!character.inventories.TryGetValue(inventoryID, out var inventory))
                return null;

            var items = inventory.GetItems();
            foreach (zaltanix.corebase.Item item in items)
            {
                if (item == null)
                    continue;

                return (item as Item);
            }

            return null;
        }
        
        /// <summary>
        /// Sums each matching item's Quantity. For example, stacks of 3 and 4 give 7. The id check
        /// repeats the filtering that FindItemsByType has already done.
        /// </summary>
        public int CalculateItemQuantityByType(string templateId)
        {
            var items = FindItemsByType(templateId);
            
            if (items == null)
                return 0;
            
            int quantity = 0;
            foreach (var itemObj in items)
            {
                if (itemObj == null)
                    continue;

                if (itemObj.Template.id != templateId)
                    continue;

                quantity += itemObj.Quantity;
            }
            return quantity;
        }

        /// <summary>
        /// Counts items rather than summing Quantity, adding one per matching entry. The same
        /// stacks of 3 and 4 give 2 here. RemoveItemsByType reports remaining items with this
        /// count.
        /// </summary>
        public int CalculateItemQuantityByType(ItemStaticModel template)
        {
            var items = FindItemsByType(template);
            
            int quantity = 0;
            foreach (var itemObj in items)
            {
                if (itemObj == null)
                    continue;

                if (itemObj.Template != template)
                    continue;

                ++quantity;
            }

            return quantity;
        }

        public int CalculateFragmentsQuantity(Item item)
        {
            if (item == null)
                return 0;

            return CalculateFragmentsQuantity(item.Template);
        }     

        /// <summary>
        /// Fragments are the items whose template is this template's level-up item.
        /// </summary>
        public int CalculateFragmentsQuantity(ItemStaticModel itemTemplate)
        {
            int quantity = CalculateItemQuantityByType(itemTemplate.LevelUpItem);
            return quantity;
        }

        public int CalculateFragmentsQuantity(Character character)
        {
            return CalculateFragmentsQuantity(character.Template as CharacterStaticModel);
        }

        public int CalculateFragmentsQuantity(CharacterStaticModel characterTemplate)
        {
            int quantity = CalculateItemQuantityByType(characterTemplate.level_up_item);
            return quantity;
        }
        public ItemStaticModel FindItemDefinition(string id)
        {
            return _gameStaticModel.GetItem(id) as ItemStaticModel;
        }

        public ItemDynamicModel FindItemInstance(string id)
        {
            return _gameDynamicModel.GetItem(id);
        }

        /// <summary>
        /// Every IsFragmentOf overload is true only when the fragment's FragmentItem equals the
        /// target's template id. The overloads that take a static fragment treat an empty
        /// FragmentItem as "not a fragment", and the others rely on IsItemFragment instead.
        /// </summary>
        public bool IsFragmentOf(ItemStaticModel fragmentItem, ItemStaticModel item)
        {
            if (fragmentItem == null)
                return false;

            if (item == null)
                return false;

            if (string.IsNullOrEmpty(fragmentItem.FragmentItem))
                return false;

            if (fragmentItem.FragmentItem != item.id)
                return false;

            return true;
        }

        public bool IsFragmentOf(Item fragmentItem, zaltanix.corebase.Item item)
        {
            if (fragmentItem == null)
                return false;

            if (item == null)
                return false;

            if (!fragmentItem.IsItemFragment)
                return false;

            if (fragmentItem.FragmentItem != item.Template.id)
                return false;

            return true;
        }

        public bool IsFragmentOf(ItemStaticModel fragmentItem, zaltanix.corebase.Item item)
        {
            if (fragmentItem == null)
                return false;

            if (item == null)
                return false;

            if (string.IsNullOrEmpty(fragmentItem.FragmentItem))
                return false;

            if (fragmentItem.FragmentItem != item.Template.id)
                return false;

            return true;
        }

        public bool IsFragmentOf(Item fragmentItem, ItemStaticModel item)
        {
            if (fragmentItem == null)
                return false;

            if (item == null)
                return false;

            if (!fragmentItem.IsItemFragment)
                return false;

            if (fragmentItem.FragmentItem != item.id)
                return false;

            return true;
        }

        public bool IsBasedOn(Item item, ItemStaticModel baseItem)
        {
            return IsBasedOn(item.Template, baseItem.id);
        }

        public bool IsBasedOn(Item item, string baseItem)
        {
            return IsBasedOn(item.Template, baseItem);
        }

        public bool IsBasedOn(ItemStaticModel item, ItemStaticModel baseItem)
        {
            return IsBasedOn(item, baseItem.id);
        }

        /// <summary>
        /// True only when both base ids are non-empty and equal. The public overloads pass a base
        /// model's id, not the base model's own BaseItem.
        /// </summary>
        public bool IsBasedOn(ItemStaticModel item, string baseItem)
        {
            if (item == null)
                return false;

            if (string.IsNullOrEmpty(baseItem))
                return false;

            if (string.IsNullOrEmpty(item.BaseItem))
                return false;

            return item.BaseItem == baseItem;
        }

        /// <summary>
        /// Checks both directions, so each item's base must be non-empty and must match the
        /// other's.
        /// </summary>
        public bool IsSameBase(Item itemA, Item itemB)
        {
            return IsBasedOn(itemA, itemB.BaseItem) && IsBasedOn(itemB, itemA.BaseItem);
        }

        public bool IsSameBase(ItemStaticModel itemA, ItemStaticModel itemB)
        {
            return IsBasedOn(itemA, itemB.BaseItem) && IsBasedOn(itemB, itemA.BaseItem);
        }

        public bool CanLevelUp(string id)
        {
            Item item = _itemsWarehouse.Find(id) as Item;
            if (item == null)
                return false;

            return CanLevelUp(item);
        }

        /// <summary>
        /// Passes only when the item is below MaxLevel, the resource balance covers the cost, and,
        /// if fragments are required, enough fragments are held. For example, a cost of 100 against
        /// a balance of 80 fails before fragments are checked.
        /// </summary>
        public bool CanLevelUp(Item item)
        {
            if (item == null)
                return false;

            if (item.Level >= item.MaxLevel)
                return false;

            // Resources
            string levelUpResource = item.LevelUpResource;
            int levelUpResourceAmount = item.LevelUpResourceAmount;

            int balanceResource = _resources.Get(levelUpResource);
            if (balanceResource < levelUpResourceAmount)
                return false;


            // Items
            string levelUpItem = item.LevelUpItem;
            int levelUpItemAmount = item.LevelUpItemAmount;

            if (levelUpItemAmount > 0)
            {
                int fragmentsQuantity = CalculateFragmentsQuantity(item);
                if (fragmentsQuantity < levelUpItemAmount)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The order matters. The costs are spent first, then the refresh drops any consumed
        /// fragments from the warehouse, and only then is the server call queued. Returning true
        /// means the request was queued; the server's verdict arrives through onServerResponse.
        /// </summary>
        public bool LevelUp(Item item, Action<bool> onServerResponse = null)
        {
            if (item == null)
                return false;

            if (!CanLevelUp(item))
                return false;

            _resources.Spend(item.LevelUpResource, item.LevelUpResourceAmount);
            RemoveItem(item.LevelUpItem, item.LevelUpItemAmount);
            ItemDynamicModel itemInstance = FindItemInstance(item.Id);
            if (itemInstance == null)
                return false;

            this.RefreshWarehouse();
            
            CallItemLevelUp levelUpCall = this._levelUpFactory.Create();
            levelUpCall.Item = item;

            // The success callback refreshes again before sending analytics. The failure callback
            // tells the caller first and then may raise a sync error.
            this._callsQueue.Enqueue(levelUpCall, () =>
            {
                this.RefreshWarehouse();
                SendItemLevelUpAnalytics(item);
                if (onServerResponse != null)
                    onServerResponse.Invoke(true);
            }, () =>
            {
                if (onServerResponse != null)
                    onServerResponse.Invoke(false);
                this.SendSyncError();
            });

            // The level is raised locally right after queuing, without waiting for the server's
            // answer.
            itemInstance.level++;
            return true;
        }
        private void SendItemLevelUpAnalytics(Item item)
        {
            // Computes the cost of the step from Level - 1 to Level, which is the step just taken
            // once Level shows the raised value.
            int fragmentsRemoved = item.CalculateLevelUpResourceAmount(item.Level - 1, item.Level);

            //RESOURCE EVENT
            ResourceEvent resourceEvent = new ResourceEvent(ResourceEvent.EType.Sink, "Item",
                item.Template.id, fragmentsRemoved, item.LevelUpResource);
            // Recorded as a sink of the level-up resource, attributed to this item's template id.
            _analytics.SendEvent(resourceEvent);

            //DESIGN EVENT
            Dictionary<string, string> eventTags = new Dictionary<string, string>
            {
                {"item", item.Template.id},
                {"level", item.Level.ToString()}
            };
            string[] eventPath = {"Items", "LevelUp"};
            float level = (float) item.Level;

            // Logged under the path Items/LevelUp, with the new level as the event's numeric
            // value.
            DesignEvent designEvent =
                new DesignEvent(item.Template.id, eventTags, eventPath, level);
            _analytics.SendEvent(designEvent);
        }
        /// <summary>
        /// Raises the event only when the configuration exists and its flag is set; otherwise a
        /// failure reaches only the caller's callback.
        /// </summary>
        private void SendSyncError()
        {
            var configStaticModel = _gameStaticModel.GetConfiguration() as ConfigurationStaticModel;
            if (configStaticModel != null)
                if (configStaticModel.restart_on_sync_error)
                    _messageBus.Notify(new SyncErrorEvent());
        }
        
        public IEnumerator<zaltanix.corebase.Item> GetEnumerator()
        {
            return _itemsWarehouse.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
