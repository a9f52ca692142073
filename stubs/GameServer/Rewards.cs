// Stand-in for the game server's reward rules (the Zaltanix game server is not available here): resources, items, character fragments and gacha draws granted to a player, reported as the prizes and the changed state the calls read.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Outcome
    {
        private readonly Player _player;
        private readonly List<string> _resources = new List<string>();
        private readonly List<string> _userFields = new List<string>();
        private readonly Dictionary<string, List<string>> _dynamic = new Dictionary<string, List<string>>();

        public Outcome(Player player)
        {
            _player = player;
            Prizes = new JArray();
        }

        public JArray Prizes { get; }

        public void Resource(string resource)
        {
            if (!_resources.Contains(resource))
            {
                _resources.Add(resource);
            }
        }

        public void UserField(string field)
        {
            if (!_userFields.Contains(field))
            {
                _userFields.Add(field);
            }
        }

        public void Dynamic(string section, string key)
        {
            List<string> keys;
            if (!_dynamic.TryGetValue(section, out keys))
            {
                keys = new List<string>();
                _dynamic[section] = keys;
            }
            if (!keys.Contains(key))
            {
                keys.Add(key);
            }
        }

        public JObject Reply()
        {
            JObject reply = new JObject();
            JObject user = new JObject();
            if (_resources.Count > 0)
            {
                user["resources"] = new JObject(_resources.Select(r => new JProperty(r, _player.GetResource(r))));
            }
            foreach (string field in _userFields)
            {
                user[field] = _player.User[field] == null ? null : _player.User[field].DeepClone();
            }
            if (user.Count > 0)
            {
                reply["player"] = user;
            }
            JObject dynamicData = new JObject();
            foreach (KeyValuePair<string, List<string>> section in _dynamic)
            {
                JObject entries = new JObject();
                foreach (string key in section.Value)
                {
                    JToken entry = _player.DynamicData[section.Key]?[key];
                    if (entry != null)
                    {
                        entries[key] = entry.DeepClone();
                    }
                }
                dynamicData[section.Key] = entries;
            }
            if (dynamicData.Count > 0)
            {
                reply["dynamicData"] = dynamicData;
            }
            return reply;
        }
    }

    public static class Rewards
    {
        private static readonly string[] Rarities = {"Common", "Rare", "Epic", "Legendary", "Undead", "Premium"};

        public static bool IsNone(string id)
        {
            return string.IsNullOrEmpty(id) || id == "-" || id == "none";
        }

        public static void GiveResource(Server server, Player player, Outcome outcome, string resource, int amount)
        {
            if (IsNone(resource) || amount == 0)
            {
                return;
            }
            if (server.StaticData["resources"]?[resource] == null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Unknown resource " + resource);
            }
            int previous = player.GetResource(resource);
            player.SetResource(resource, previous + amount);
            outcome.Resource(resource);
            outcome.Prizes.Add(new JObject {["type"] = "NORMAL", ["json"] = resource, ["value"] = previous + amount, ["previous_value"] = previous, ["is_new"] = false});
        }

        public static void GiveItem(Server server, Player player, Outcome outcome, string templateId, int amount, string prizeType = "ITEM")
        {
            if (IsNone(templateId) || amount <= 0)
            {
                return;
            }
            JToken template = server.StaticData["items"]?[templateId];
            if (template == null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Unknown item " + templateId);
            }
            JObject items = Player.Section(player.DynamicData, "items");
            JObject item = items.Properties().Select(p => p.Value).OfType<JObject>().FirstOrDefault(i => (string) i["templateId"] == templateId);
            bool isNew = item == null;
            int previous = 0;
            if (isNew)
            {
                string id = NewId(items, templateId + "-" + player.IdUser);
                item = new JObject {["id"] = id, ["templateId"] = templateId, ["level"] = 0, ["quantity"] = 0};
                items[id] = item;
            }
            else
            {
                previous = (int?) item["quantity"] ?? 0;
            }
            item["quantity"] = previous + amount;
            outcome.Dynamic("items", (string) item["id"]);
            JArray charactersCreated = new JArray();
            string character = (string) template["fragment_character"];
            if (!IsNone(character) && FindCharacter(player, character) == null)
            {
                charactersCreated.Add(CreateCharacter(server, player, outcome, character));
            }
            outcome.Prizes.Add(new JObject
            {
                ["type"] = prizeType,
                ["json"] = templateId,
                ["value"] = amount,
                ["previous_value"] = previous,
                ["is_new"] = isNew || charactersCreated.Count > 0,
                ["items_created"] = new JArray((string) item["id"]),
                ["characters_created"] = charactersCreated
            });
        }

        public static JObject FindCharacter(Player player, string templateId)
        {
            JObject characters = player.DynamicData["characters"] as JObject;
            return characters == null ? null : characters.Properties().Select(p => p.Value).OfType<JObject>().FirstOrDefault(c => (string) c["templateId"] == templateId);
        }

        private static string CreateCharacter(Server server, Player player, Outcome outcome, string templateId)
        {
            JToken template = server.StaticData["characters"]?[templateId];
            if (template == null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Unknown character " + templateId);
            }
            JObject characters = Player.Section(player.DynamicData, "characters");
            string id = NewId(characters, templateId + "-" + player.IdUser);
            JArray inventories = new JArray();
            JToken weaponInventory = server.StaticData["inventories"]?["WEAPON"];
            if (weaponInventory != null)
            {
                JArray slots = new JArray(Enumerable.Range(0, Math.Max(1, (int?) weaponInventory["size"] ?? 1)).Select(i => new JObject {["itemId"] = null}));
                string weapon = Strings(template["initial_items"]).FirstOrDefault(w => !IsNone(w) && server.StaticData["items"]?[w] != null);
                if (weapon != null)
                {
                    JObject items = Player.Section(player.DynamicData, "items");
                    string weaponId = NewId(items, weapon + "-" + player.IdUser);
                    items[weaponId] = new JObject {["id"] = weaponId, ["templateId"] = weapon, ["level"] = 0, ["quantity"] = 1};
                    slots[0]["itemId"] = weaponId;
                    outcome.Dynamic("items", weaponId);
                }
                string inventoryId = "WEAPON-" + id;
                Player.Section(player.DynamicData, "inventories")[inventoryId] = new JObject {["id"] = inventoryId, ["templateId"] = "WEAPON", ["slots"] = slots};
                outcome.Dynamic("inventories", inventoryId);
                inventories.Add(inventoryId);
            }
            int[] health = Ints(template["hp"]);
            characters[id] = new JObject
            {
                ["id"] = id,
                ["templateId"] = templateId,
                ["level"] = 0,
                ["xp"] = 0,
                ["inventories"] = inventories,
                ["equipped_items"] = new JArray(),
                ["current_health"] = health.Length > 0 ? health[0] : 0,
                ["assigned_room_id"] = string.Empty
            };
            outcome.Dynamic("characters", id);
            return id;
        }

        public static void GiveLoot(Server server, Player player, Outcome outcome, IEnumerable<JToken> loot)
        {
            foreach (JToken entry in loot)
            {
                string type = (string) entry["type"];
                if (type == "NORMAL")
                {
                    GiveResource(server, player, outcome, (string) entry["json"], (int) entry["value"]);
                }
                else
                {
                    GiveItem(server, player, outcome, (string) entry["json"], (int) entry["value"], type);
                }
            }
        }

        public static JObject FindSpin(Server server, string idOrGacha)
        {
            JObject spins = server.StaticData["spins"] as JObject;
            if (spins == null || IsNone(idOrGacha))
            {
                return null;
            }
            return spins[idOrGacha] as JObject ?? spins.Properties().Select(p => p.Value).OfType<JObject>().FirstOrDefault(s => (string) s["gacha"] == idOrGacha);
        }

        public static List<JObject> Draw(Server server, Player player, JObject spin)
        {
            List<JObject> loot = new List<JObject>();
            string[] resources = Strings(spin["guaranteed_resource"]);
            int[] amounts = Ints(spin["guaranteed_resource_amount"]);
            for (int i = 0; i < resources.Length && i < amounts.Length; i++)
            {
                if (!IsNone(resources[i]))
                {
                    loot.Add(new JObject {["type"] = "NORMAL", ["json"] = resources[i], ["value"] = amounts[i]});
                }
            }
            JToken gacha = server.StaticData["gachas"]?[(string) spin["gacha"] ?? string.Empty];
            int fragments = Math.Max(1, (int?) gacha?["fragments"] ?? 1);
            int drawn = 0;
            string[] rarities = Strings(spin["guaranteed_characters_rarity"]);
            int[] counts = Ints(spin["guaranteed_characters_amount"]);
            for (int i = 0; i < rarities.Length && i < counts.Length; i++)
            {
                for (int n = 0; n < counts[i]; n++, drawn++)
                {
                    AddCharacter(server, player, loot, Rarity(rarities[i]), fragments);
                }
            }
            string[] weightedRarities = Strings(gacha?["rarity"]);
            int[] weights = Ints(gacha?["weight"]);
            for (; drawn < ((int?) spin["characters_amount"] ?? 0); drawn++)
            {
                AddCharacter(server, player, loot, PickRarity(server, weightedRarities, weights), fragments);
            }
            return loot;
        }

        private static void AddCharacter(Server server, Player player, List<JObject> loot, int rarity, int fragments)
        {
            List<string> fragmentItems = FragmentItems(server, player, rarity);
            if (fragmentItems.Count == 0)
            {
                fragmentItems = FragmentItems(server, player, -1);
            }
            if (fragmentItems.Count > 0)
            {
                loot.Add(new JObject {["type"] = "CHARACTER", ["json"] = fragmentItems[server.Random.Next(fragmentItems.Count)], ["value"] = fragments});
            }
        }

        private static List<string> FragmentItems(Server server, Player player, int rarity)
        {
            string mainCharacter = (string) player.DynamicData["main_player"]?["templateId"];
            JObject items = server.StaticData["items"] as JObject;
            JObject characters = server.StaticData["characters"] as JObject;
            List<string> found = new List<string>();
            if (items == null || characters == null)
            {
                return found;
            }
            foreach (JProperty item in items.Properties())
            {
                string character = (string) item.Value["fragment_character"];
                JToken template = IsNone(character) ? null : characters[character];
                string role = (string) template?["role"];
                if (template != null && character != mainCharacter && role != "Zombie" && role != "2" && (rarity < 0 || Rarity((string) template["rarity"]) == rarity))
                {
                    found.Add(item.Name);
                }
            }
            return found;
        }

        private static int PickRarity(Server server, string[] rarities, int[] weights)
        {
            int total = weights.Take(rarities.Length).Sum();
            if (total <= 0)
            {
                return -1;
            }
            int roll = server.Random.Next(total);
            for (int i = 0; i < rarities.Length && i < weights.Length; i++)
            {
                roll -= weights[i];
                if (roll < 0)
                {
                    return Rarity(rarities[i]);
                }
            }
            return -1;
        }

        public static int Rarity(string rarity)
        {
            int value;
            if (int.TryParse(rarity, out value))
            {
                return value;
            }
            return Array.FindIndex(Rarities, r => string.Equals(r, rarity, StringComparison.OrdinalIgnoreCase));
        }

        public static string RandomItemOfRarity(Server server, string rarity)
        {
            JObject items = server.StaticData["items"] as JObject;
            int wanted = Rarity(rarity);
            List<string> found = items == null ? new List<string>() : items.Properties().Where(p => Rarity((string) p.Value["rarity"]) == wanted).Select(p => p.Name).ToList();
            return found.Count == 0 ? null : found[server.Random.Next(found.Count)];
        }

        public static string NewId(JObject section, string prefix)
        {
            int n = 1;
            while (section[prefix + "-" + n] != null)
            {
                n++;
            }
            return prefix + "-" + n;
        }

        public static string[] Strings(JToken values)
        {
            JArray array = values as JArray;
            return array == null ? new string[0] : array.Select(v => (string) v).ToArray();
        }

        public static int[] Ints(JToken values)
        {
            JArray array = values as JArray;
            return array == null ? new int[0] : array.Select(v => (int) v).ToArray();
        }
    }
}
