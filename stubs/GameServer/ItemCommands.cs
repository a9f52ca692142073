// Stand-in for the game server's item service (the Zaltanix game server is not available here): item level-up and the inventory slot operations (move, swap, remove, improve, craft), with the client's rules, answered from the player's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class ItemCommands
    {
        public static void Install(Server server)
        {
            server.Register("/Item/LevelUp", (player, form) => LevelUp(server, player, form));
            server.Register("/Item/Move", (player, form) => Move(server, player, form));
            server.Register("/Item/Swap", (player, form) => Swap(server, player, form));
            server.Register("/Item/Remove", (player, form) => Remove(server, player, form));
            server.Register("/Item/Improve", (player, form) => Improve(server, player, form));
            server.Register("/Item/Craft", (player, form) => Craft(server, player, form));
        }

        private static JObject LevelUp(Server server, Player player, IDictionary<string, string> form)
        {
            JObject item = Item(player, Server.Parameter(form, "dynamicId"));
            JObject template = Template(server, (string) item["templateId"]);
            int[] fragments = Rewards.Ints(template["levelup_item_amount"]);
            string[] resources = Rewards.Strings(template["levelup_resource"]);
            int[] amounts = Rewards.Ints(template["levelup_resource_amount"]);
            int level = (int?) item["level"] ?? 0;
            int maxLevel = Math.Min(fragments.Length, Math.Min(resources.Length, amounts.Length)) - 1;
            if (level >= maxLevel)
            {
                throw new CommandException(CombatErrors.ItemsMaxLevel, "Item " + item["id"] + " is at its max level " + maxLevel);
            }
            string resource = resources[level + 1];
            string fragment = (string) template["levelup_item"];
            Outcome outcome = new Outcome(player);
            if (player.GetResource(resource) < amounts[level + 1] || (fragments[level + 1] > 0 && Quantity(player, fragment) < fragments[level + 1]))
            {
                throw new CommandException(CombatErrors.ItemsNotEnoughResources, "Item " + item["id"] + " needs " + amounts[level + 1] + " " + resource + " and " + fragments[level + 1] + " " + fragment);
            }
            Pay(player, outcome, resource, amounts[level + 1]);
            Consume(player, outcome, fragment, fragments[level + 1]);
            item["level"] = level + 1;
            outcome.Dynamic("items", (string) item["id"]);
            return outcome.Reply();
        }

        private static JObject Move(Server server, Player player, IDictionary<string, string> form)
        {
            JObject from = Inventory(player, Server.Parameter(form, "inventory"));
            JObject to = Inventory(player, Server.Parameter(form, "toInventory"));
            int fromSlot = Slot(server, from, Server.IntParameter(form, "slot"));
            int toSlot = Slot(server, to, Server.IntParameter(form, "toSlot"));
            string itemId = ItemIdAt(from, fromSlot);
            if (itemId == null)
            {
                throw new CommandException(CombatErrors.ItemsSlotEmpty, "Slot " + fromSlot + " of " + from["id"] + " is empty");
            }
            if (ItemIdAt(to, toSlot) != null)
            {
                throw new CommandException(CombatErrors.ItemsSlotOccupied, "Slot " + toSlot + " of " + to["id"] + " is taken");
            }
            SetSlot(server, from, fromSlot, null);
            SetSlot(server, to, toSlot, itemId);
            Outcome outcome = new Outcome(player);
            outcome.Dynamic("inventories", (string) from["id"]);
            outcome.Dynamic("inventories", (string) to["id"]);
            return outcome.Reply();
        }

        private static JObject Swap(Server server, Player player, IDictionary<string, string> form)
        {
            JObject inventory = Inventory(player, Server.Parameter(form, "inventory"));
            int slotA = Slot(server, inventory, Server.IntParameter(form, "slotA"));
            int slotB = Slot(server, inventory, Server.IntParameter(form, "slotB"));
            if (slotA == slotB)
            {
                throw new CommandException(CombatErrors.ItemsInvalidSlot, "A slot is not swapped with itself");
            }
            string itemA = ItemIdAt(inventory, slotA);
            string itemB = ItemIdAt(inventory, slotB);
            if (itemA == null && itemB == null)
            {
                throw new CommandException(CombatErrors.ItemsSlotEmpty, "Slots " + slotA + " and " + slotB + " of " + inventory["id"] + " are empty");
            }
            SetSlot(server, inventory, slotA, itemB);
            SetSlot(server, inventory, slotB, itemA);
            Outcome outcome = new Outcome(player);
            outcome.Dynamic("inventories", (string) inventory["id"]);
            return outcome.Reply();
        }

        private static JObject Remove(Server server, Player player, IDictionary<string, string> form)
        {
            JObject inventory = Inventory(player, Server.Parameter(form, "inventory"));
            int slot = Slot(server, inventory, Server.IntParameter(form, "slot"));
            int quantity = Server.IntParameter(form, "quantity");
            string itemId = ItemIdAt(inventory, slot);
            JObject item = itemId == null ? null : Items(player)[itemId] as JObject;
            if (item == null)
            {
                throw new CommandException(CombatErrors.ItemsSlotEmpty, "Slot " + slot + " of " + inventory["id"] + " holds no item");
            }
            int owned = (int?) item["quantity"] ?? 0;
            if (quantity <= 0 || quantity > owned)
            {
                throw new CommandException(CombatErrors.ItemsInvalidQuantity, "Item " + itemId + " has " + owned + ", not " + quantity);
            }
            Outcome outcome = new Outcome(player);
            Take(player, outcome, item, quantity);
            outcome.Dynamic("inventories", (string) inventory["id"]);
            return outcome.Reply();
        }

        private static JObject Improve(Server server, Player player, IDictionary<string, string> form)
        {
            JObject item = Item(player, Server.Parameter(form, "dynamicId"));
            JObject inventory = Inventory(player, Server.Parameter(form, "inventory"));
            if (!Slots(inventory).OfType<JObject>().Any(s => (string) s["itemId"] == (string) item["id"]))
            {
                throw new CommandException(CombatErrors.ItemsNotFound, "Item " + item["id"] + " is not in " + inventory["id"]);
            }
            JArray costs = Template(server, (string) item["templateId"])["improve_cost"] as JArray;
            int level = ((int?) item["level"] ?? 0) + 1;
            if (costs == null || level >= costs.Count)
            {
                throw new CommandException(CombatErrors.ItemsMaxLevel, "Item " + item["id"] + " cannot be improved further");
            }
            Outcome outcome = new Outcome(player);
            PayAll(player, outcome, costs[level] as JObject, 1);
            item["level"] = level;
            outcome.Dynamic("items", (string) item["id"]);
            return outcome.Reply();
        }

        private static JObject Craft(Server server, Player player, IDictionary<string, string> form)
        {
            string templateId = Server.Parameter(form, "templateId");
            JObject inventory = Inventory(player, Server.Parameter(form, "inventory"));
            int slot = Slot(server, inventory, Server.IntParameter(form, "slot"));
            int quantity = Server.IntParameter(form, "quantity");
            JObject cost = Template(server, templateId)["craft_cost"] as JObject;
            if (cost == null || cost.Count == 0)
            {
                throw new CommandException(CombatErrors.ItemsNotCraftable, "Item " + templateId + " is not crafted");
            }
            if (quantity <= 0)
            {
                throw new CommandException(CombatErrors.ItemsInvalidQuantity, "Crafting needs a positive quantity");
            }
            if (ItemIdAt(inventory, slot) != null)
            {
                throw new CommandException(CombatErrors.ItemsSlotOccupied, "Slot " + slot + " of " + inventory["id"] + " is taken");
            }
            Outcome outcome = new Outcome(player);
            PayAll(player, outcome, cost, quantity);
            string id = NewItemId(player, templateId);
            Items(player)[id] = new JObject {["id"] = id, ["templateId"] = templateId, ["level"] = 0, ["quantity"] = quantity};
            SetSlot(server, inventory, slot, id);
            outcome.Dynamic("items", id);
            outcome.Dynamic("inventories", (string) inventory["id"]);
            return outcome.Reply();
        }

        public static JObject Items(Player player)
        {
            return Player.Section(player.DynamicData, "items");
        }

        public static int Quantity(Player player, string templateId)
        {
            return Items(player).Properties().Select(p => p.Value).OfType<JObject>().Where(i => (string) i["templateId"] == templateId).Sum(i => (int?) i["quantity"] ?? 0);
        }

        public static void Consume(Player player, Outcome outcome, string templateId, int amount)
        {
            foreach (JObject item in Items(player).Properties().Select(p => p.Value).OfType<JObject>().Where(i => (string) i["templateId"] == templateId).ToList())
            {
                if (amount <= 0)
                {
                    break;
                }
                int taken = Math.Min(amount, (int?) item["quantity"] ?? 0);
                Take(player, outcome, item, taken);
                amount -= taken;
            }
        }

        public static void Pay(Player player, Outcome outcome, string resource, int amount)
        {
            if (amount > 0)
            {
                ResourceCommands.Spend(player, resource, amount);
                outcome.Resource(resource);
            }
        }

        public static string NewItemId(Player player, string templateId)
        {
            return Rewards.NewId(Items(player), templateId + "-" + player.IdUser);
        }

        private static void PayAll(Player player, Outcome outcome, JObject cost, int times)
        {
            Dictionary<string, int> prices = cost == null ? new Dictionary<string, int>() : cost.Properties().ToDictionary(p => p.Name, p => (int) p.Value * times);
            KeyValuePair<string, int> missing = prices.FirstOrDefault(p => player.GetResource(p.Key) < p.Value);
            if (missing.Key != null)
            {
                throw new CommandException(CombatErrors.ItemsNotEnoughResources, "Not enough " + missing.Key + ": " + missing.Value + " needed");
            }
            foreach (KeyValuePair<string, int> price in prices)
            {
                Pay(player, outcome, price.Key, price.Value);
            }
        }

        private static void Take(Player player, Outcome outcome, JObject item, int amount)
        {
            string id = (string) item["id"];
            int left = ((int?) item["quantity"] ?? 0) - amount;
            if (left > 0)
            {
                item["quantity"] = left;
                outcome.Dynamic("items", id);
                return;
            }
            Items(player).Remove(id);
            foreach (JObject inventory in Player.Section(player.DynamicData, "inventories").Properties().Select(p => p.Value).OfType<JObject>())
            {
                foreach (JObject slot in Slots(inventory).OfType<JObject>().Where(s => (string) s["itemId"] == id))
                {
                    slot["itemId"] = null;
                    outcome.Dynamic("inventories", (string) inventory["id"]);
                }
            }
        }

        private static JObject Item(Player player, string id)
        {
            JObject item = string.IsNullOrEmpty(id) ? null : Items(player)[id] as JObject;
            if (item == null)
            {
                throw new CommandException(CombatErrors.ItemsNotFound, "Unknown item " + id);
            }
            return item;
        }

        private static JObject Template(Server server, string templateId)
        {
            JObject template = string.IsNullOrEmpty(templateId) ? null : server.StaticData["items"]?[templateId] as JObject;
            if (template == null)
            {
                throw new CommandException(CombatErrors.ItemsTemplateNotFound, "Unknown item template " + templateId);
            }
            return template;
        }

        private static JObject Inventory(Player player, string id)
        {
            JObject inventory = string.IsNullOrEmpty(id) ? null : player.DynamicData["inventories"]?[id] as JObject;
            if (inventory == null)
            {
                throw new CommandException(CombatErrors.ItemsInventoryNotFound, "Unknown inventory " + id);
            }
            return inventory;
        }

        private static int Capacity(Server server, JObject inventory)
        {
            JToken size = server.StaticData["inventories"]?[(string) inventory["templateId"] ?? string.Empty]?["size"];
            return size == null ? Slots(inventory).Count : (int) size;
        }

        private static int Slot(Server server, JObject inventory, int slot)
        {
            if (slot < 0 || slot >= Capacity(server, inventory))
            {
                throw new CommandException(CombatErrors.ItemsInvalidSlot, "Inventory " + inventory["id"] + " has no slot " + slot);
            }
            return slot;
        }

        private static JArray Slots(JObject inventory)
        {
            JArray slots = inventory["slots"] as JArray;
            if (slots == null)
            {
                slots = new JArray();
                inventory["slots"] = slots;
            }
            return slots;
        }

        private static string ItemIdAt(JObject inventory, int slot)
        {
            JArray slots = Slots(inventory);
            string id = slot < slots.Count ? (string) (slots[slot] as JObject)?["itemId"] : null;
            return string.IsNullOrEmpty(id) ? null : id;
        }

        private static void SetSlot(Server server, JObject inventory, int slot, string itemId)
        {
            JArray slots = Slots(inventory);
            while (slots.Count < Capacity(server, inventory))
            {
                slots.Add(new JObject {["itemId"] = null});
            }
            slots[slot] = new JObject {["itemId"] = itemId};
        }
    }
}
