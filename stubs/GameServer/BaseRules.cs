// Stand-in for the game server's base rules (the Zaltanix game server is not available here): building costs, timers, production, capacity, workers and the base layout, as zaltanix.buildings and BaseCampController apply them, on the player's JSON state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class BaseRules
    {
        public const string MainBuildingPrefix = "MAIN_BUILDING-";
        public const string TimeResource = "time";
        public const string ProductionRoom = "Production";
        private const string NoWorker = "none";
        private const string DefaultBaseCamp = "default_base_camp";
        private const int ClockTolerance = 10;
        private const int BoostFactor = 2;

        public static JObject Buildings(Player player)
        {
            return Player.Section(player.DynamicData, "buildings");
        }

        public static JObject Rooms(Player player)
        {
            return Player.Section(player.DynamicData, "rooms");
        }

        public static JObject Improvements(Player player)
        {
            return Player.Section(player.DynamicData, "improvements");
        }

        public static JObject Template(Server server, string section, string id)
        {
            return string.IsNullOrEmpty(id) ? null : server.StaticData[section]?[id] as JObject;
        }

        public static JObject BuildingTemplateOfRoom(Server server, JObject roomTemplate)
        {
            return roomTemplate == null ? null : Template(server, "buildings", Text(roomTemplate["building_static_id"]));
        }

        public static int Int(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? 0 : token.Value<int>();
        }

        public static string Text(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? null : (string) token;
        }

        public static int Count(JToken values)
        {
            JArray array = values as JArray;
            return array == null ? 0 : array.Count;
        }

        public static int At(JToken values, int level)
        {
            JArray array = values as JArray;
            return array != null && level >= 0 && level < array.Count ? Int(array[level]) : 0;
        }

        public static string TextAt(JToken values, int level)
        {
            JArray array = values as JArray;
            return array != null && level >= 0 && level < array.Count ? Text(array[level]) : null;
        }

        public static int Clamp(int level, JToken values)
        {
            return Math.Max(0, Math.Min(level, Count(values) - 1));
        }

        public static int MaxLevel(JObject template)
        {
            return Count(template["build_duration"]) - 1;
        }

        public static string Worker(JObject template)
        {
            string worker = Text(template["worker_required"]);
            return string.IsNullOrEmpty(worker) || worker == NoWorker ? null : worker;
        }

        public static string MainBuildingId(Player player)
        {
            return MainBuildingPrefix + player.IdUser;
        }

        public static int MainBuildingLevel(Player player)
        {
            JObject mainBuilding = Buildings(player)[MainBuildingId(player)] as JObject;
            return mainBuilding == null ? 0 : Math.Max(0, Int(mainBuilding["level"]));
        }

        public static int QuantityOf(Player player, string templateId)
        {
            return Buildings(player).Properties().Count(p => Text(p.Value["templateId"]) == templateId);
        }

        public static int MaxPerMainBuildingLevel(JObject template, int mainBuildingLevel)
        {
            JToken values = template["max_per_main_building_level"];
            return Count(values) == 0 ? 0 : At(values, Clamp(mainBuildingLevel, values));
        }

        public static int Premium(Server server, string resource, int amount)
        {
            JToken template = resource == null ? null : server.StaticData["resources"]?[resource];
            if (amount <= 0 || template == null)
            {
                return 0;
            }
            if ((bool?) template["premium"] == true)
            {
                return amount;
            }
            return (int) Math.Ceiling(amount * (double) (float) ((double?) template["premium_conversion"] ?? 0d));
        }

        public static void SpendPremium(Server server, Player player, int cost)
        {
            string premium = ResourceCommands.PremiumId(server);
            if (player.GetResource(premium) < cost)
            {
                throw new CommandException(BuildingErrors.NotEnoughPremium, "Not enough " + premium + ": " + cost + " needed");
            }
            player.SetResource(premium, player.GetResource(premium) - cost);
        }

        public static int Capacity(Server server, Player player, string resource, bool withMinimum)
        {
            int capacity = 0;
            foreach (JObject data in Buildings(player).Properties().Select(p => p.Value).OfType<JObject>())
            {
                JObject template = Template(server, "buildings", Text(data["templateId"]));
                int level = Int(data["level"]);
                if (template != null && level >= 0 && TextAt(template["resource_produced"], level) == resource)
                {
                    capacity += At(template["resource_storage"], level);
                }
            }
            JToken resourceTemplate = resource == null ? null : server.StaticData["resources"]?[resource];
            return withMinimum && resourceTemplate != null ? Math.Max(Int(resourceTemplate["min_warehouse_capacity"]), capacity) : capacity;
        }

        public static int AddResource(Server server, Player player, string resource, int amount)
        {
            int current = player.GetResource(resource);
            int capacity = Capacity(server, player, resource, true);
            int added = amount;
            if (capacity > 0 && amount > 0)
            {
                added = Math.Max(0, Math.Min(amount, capacity - current));
            }
            player.SetResource(resource, current + added);
            return added;
        }

        public static int OperationTime(Server server, IDictionary<string, string> form)
        {
            int clock = server.Clock();
            int stamp;
            if (int.TryParse(Server.Parameter(form, "time"), NumberStyles.Integer, CultureInfo.InvariantCulture, out stamp) && stamp <= clock && stamp >= clock - ClockTolerance)
            {
                return stamp;
            }
            return clock;
        }

        public static int CheckUpgrade(JObject data, JObject template, int level)
        {
            if (Int(data["bIsBuilding"]) != 0)
            {
                return BuildingErrors.AlreadyBuilding;
            }
            if (level > MaxLevel(template))
            {
                return BuildingErrors.MaxLevel;
            }
            return level != Int(data["level"]) + 1 ? BuildingErrors.InvalidLevel : ServerErrors.None;
        }

        public static int CheckBuild(Player player, string buildingId, JObject template, int level, bool spendResources, bool needsWorker)
        {
            if (buildingId != MainBuildingId(player) && MainBuildingLevel(player) < At(template["main_building_requeriment"], level))
            {
                return BuildingErrors.MainBuildingLevel;
            }
            string worker = Worker(template);
            if (needsWorker && worker != null && player.GetResource(worker) <= 0)
            {
                return BuildingErrors.NoWorker;
            }
            return spendResources && !CanAfford(player, template, level) ? BuildingErrors.NotEnoughResources : ServerErrors.None;
        }

        public static void Refuse(int error, string message)
        {
            if (error != ServerErrors.None)
            {
                throw new CommandException(error, message);
            }
        }

        private static bool CanAfford(Player player, JObject template, int level)
        {
            string resource1 = TextAt(template["build_resource_1"], level);
            string resource2 = TextAt(template["build_resource_2"], level);
            int cost1 = At(template["build_cost_1"], level);
            int cost2 = At(template["build_cost_2"], level);
            if (resource1 != null && resource1 == resource2)
            {
                return player.GetResource(resource1) >= cost1 + cost2;
            }
            return (cost1 <= 0 || (resource1 != null && player.GetResource(resource1) >= cost1)) && (cost2 <= 0 || (resource2 != null && player.GetResource(resource2) >= cost2));
        }

        public static int BuildPremiumCost(Server server, JObject template, int level)
        {
            return Premium(server, TimeResource, At(template["build_duration"], level))
                + Premium(server, TextAt(template["build_resource_1"], level), At(template["build_cost_1"], level))
                + Premium(server, TextAt(template["build_resource_2"], level), At(template["build_cost_2"], level));
        }

        public static void StartBuild(Player player, JObject data, JObject template, int level, int time)
        {
            for (int index = 1; index <= 2; index++)
            {
                string resource = TextAt(template["build_resource_" + index], level);
                int cost = At(template["build_cost_" + index], level);
                if (resource != null && cost != 0)
                {
                    player.SetResource(resource, player.GetResource(resource) - cost);
                }
            }
            string worker = Worker(template);
            if (worker != null)
            {
                player.SetResource(worker, player.GetResource(worker) - 1);
            }
            data["bIsBuilding"] = 1;
            data["buildStartTime"] = time;
            data["buildEndTime"] = time + At(template["build_duration"], level);
        }

        public static void EndBuild(Server server, Player player, JObject data, JObject template, int time)
        {
            string worker = Worker(template);
            if (worker != null)
            {
                AddResource(server, player, worker, 1);
            }
            data["level"] = Int(data["level"]) + 1;
            data["bIsBuilding"] = 0;
            data["lastProductionTime"] = time;
        }

        public static int Produce(JObject data, JObject template, int time, float productionFactor)
        {
            int level = Int(data["level"]);
            if (template == null || level < 0 || Int(data["bIsBuilding"]) != 0)
            {
                return 0;
            }
            double rate = At(template["resource_production"], level) * (double) productionFactor;
            int capacity = At(template["resource_storage"], level);
            int stored = Int(data["storedResources"]);
            int last = Int(data["lastProductionTime"]);
            if (rate <= 0 || stored >= capacity)
            {
                data["lastProductionTime"] = time;
                return 0;
            }
            int elapsed = time - last;
            if (elapsed <= 0)
            {
                return 0;
            }
            int boosted = Math.Max(0, Math.Min(time, Int(data["boostEndTime"])) - last);
            int produced = (int) Math.Floor((elapsed + boosted * (BoostFactor - 1)) * rate / 3600.0);
            if (produced <= 0)
            {
                return 0;
            }
            if (stored + produced >= capacity)
            {
                produced = capacity - stored;
                data["lastProductionTime"] = time;
            }
            else if (boosted > 0)
            {
                data["lastProductionTime"] = time;
            }
            else
            {
                data["lastProductionTime"] = last + (int) Math.Floor(produced * 3600.0 / rate);
            }
            data["storedResources"] = stored + produced;
            return produced;
        }

        public static float ProductionFactor(Server server, Player player, JObject room)
        {
            float factor = 1f;
            foreach (JToken id in (room["workers"] as JArray ?? new JArray()))
            {
                JObject character = Character(player, Text(id));
                if (character == null)
                {
                    break;
                }
                factor += WorkerProduction(server, player, character);
            }
            return factor;
        }

        private static float WorkerProduction(Server server, Player player, JObject character)
        {
            JToken factors = Template(server, "characters", Text(character["templateId"]))?["production_boost_factor"];
            float total = Count(factors) == 0 ? 0f : factors[Clamp(Int(character["level"]), factors)].Value<float>();
            foreach (JToken itemId in (character["equipped_items"] as JArray ?? new JArray()))
            {
                JObject item = player.DynamicData["items"]?[Text(itemId) ?? string.Empty] as JObject;
                JArray production = Template(server, "items", Text(item?["templateId"]))?["production"] as JArray;
                int level = Int(item?["level"]);
                if (production != null && level >= 0 && level < production.Count)
                {
                    total += production[level].Value<float>();
                }
            }
            return total;
        }

        public static JObject Character(Player player, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            JObject main = player.DynamicData["main_player"] as JObject;
            if (main != null && Text(main["id"]) == id)
            {
                return main;
            }
            return player.DynamicData["characters"]?[id] as JObject;
        }

        public static JObject Room(Player player, string id)
        {
            JObject room = string.IsNullOrEmpty(id) ? null : Rooms(player)[id] as JObject;
            if (room == null)
            {
                throw new CommandException(BuildingErrors.NotFound, "Unknown room " + id);
            }
            return room;
        }

        public static JObject BuildingOf(Player player, JObject room)
        {
            JObject data = Buildings(player)[Text(room["building_id"]) ?? string.Empty] as JObject;
            if (data == null)
            {
                throw new CommandException(BuildingErrors.NotFound, "Room " + Text(room["id"]) + " has no building");
            }
            return data;
        }

        public static int RoomLevel(Player player, JObject room)
        {
            JObject data = Buildings(player)[Text(room["building_id"]) ?? string.Empty] as JObject;
            return data == null ? Int(room["level"]) : Int(data["level"]);
        }

        public static string CheckLayout(Server server, Player player, IDictionary<string, int[]> moves, JObject extraRoom)
        {
            JObject baseCamp = Player.Section(player.DynamicData, "baseCamps").Properties().Select(p => p.Value).OfType<JObject>().FirstOrDefault();
            JObject camp = Template(server, "baseCamps", Text(baseCamp?["templateId"])) ?? Template(server, "baseCamps", DefaultBaseCamp);
            if (camp == null)
            {
                return "The static data names no base camp";
            }
            int width = Int(camp["width"]);
            int height = Int(camp["height"]);
            int ground = Int(camp["ground_level"]);
            string[,] cells = new string[width, height];
            Dictionary<string, string> types = new Dictionary<string, string>();
            List<JObject> rooms = Rooms(player).Properties().Select(p => p.Value).OfType<JObject>().ToList();
            if (extraRoom != null)
            {
                rooms.Add(extraRoom);
            }
            List<Tuple<string, JObject, int, int>> placed = new List<Tuple<string, JObject, int, int>>();
            foreach (JObject room in rooms)
            {
                string id = Text(room["id"]);
                JObject template = BuildingTemplateOfRoom(server, Template(server, "rooms", Text(room["templateId"])));
                if (template == null)
                {
                    return "Room " + id + " has no template";
                }
                int[] position;
                int x = moves != null && moves.TryGetValue(id, out position) ? position[0] : Int(room["x"]);
                int y = moves != null && moves.TryGetValue(id, out position) ? position[1] : Int(room["y"]);
                int roomWidth = Int(template["width"]);
                int roomHeight = Int(template["height"]);
                if (x < 0 || y < 0 || x + roomWidth > width || y + roomHeight > height)
                {
                    return "Room " + id + " is out of the grid at " + x + "," + y;
                }
                for (int i = x; i < x + roomWidth; i++)
                {
                    for (int j = y; j < y + roomHeight; j++)
                    {
                        if (cells[i, j] != null)
                        {
                            return "Room " + id + " overlaps room " + cells[i, j] + " at " + i + "," + j;
                        }
                        cells[i, j] = id;
                    }
                }
                types[id] = Text(room["templateId"]);
                placed.Add(Tuple.Create(id, template, x, y));
            }
            foreach (Tuple<string, JObject, int, int> room in placed)
            {
                string templateId = Text(room.Item2["id"]);
                if (room.Item4 < ground && templateId == "orchard")
                {
                    return "Room " + room.Item1 + " cannot be built underground";
                }
                for (int i = room.Item3; room.Item4 > ground && i < room.Item3 + Int(room.Item2["width"]); i++)
                {
                    string below = cells[i, room.Item4 - 1];
                    if (below == null || types[below] == "orchard")
                    {
                        return "Room " + room.Item1 + " has no foundations at " + i + "," + (room.Item4 - 1);
                    }
                }
            }
            bool[,] reachable = new bool[width, height];
            Reach(cells, types, reachable, (int) Math.Round(width / 2f, MidpointRounding.ToEven), ground, ground);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (cells[i, j] != null && !reachable[i, j])
                    {
                        return "Room " + cells[i, j] + " cannot be reached at " + i + "," + j;
                    }
                }
            }
            return null;
        }

        private static void Reach(string[,] cells, Dictionary<string, string> types, bool[,] reachable, int x, int y, int ground)
        {
            int width = cells.GetLength(0);
            int height = cells.GetLength(1);
            if (x < 0 || x >= width || y < 0 || y >= height || reachable[x, y])
            {
                return;
            }
            reachable[x, y] = true;
            Func<int, int, string> at = (i, j) => i < 0 || i >= width || j < 0 || j >= height ? null : cells[i, j];
            if (y == ground)
            {
                Reach(cells, types, reachable, x - 1, y, ground);
                Reach(cells, types, reachable, x + 1, y, ground);
            }
            else if (y > ground)
            {
                string northwest = at(x - 1, y - 1);
                string northeast = at(x + 1, y - 1);
                if (northwest != null && types[northwest] != "orchard")
                {
                    Reach(cells, types, reachable, x - 1, y, ground);
                }
                if (northeast != null && types[northeast] != "orchard")
                {
                    Reach(cells, types, reachable, x + 1, y, ground);
                }
            }
            else
            {
                if (at(x - 1, y) != null)
                {
                    Reach(cells, types, reachable, x - 1, y, ground);
                }
                if (at(x + 1, y) != null)
                {
                    Reach(cells, types, reachable, x + 1, y, ground);
                }
            }
            string current = at(x, y);
            if (current != null && types[current] == "stairs")
            {
                if (at(x, y + 1) == current)
                {
                    Reach(cells, types, reachable, x, y + 1, ground);
                }
                else if (at(x, y - 1) == current)
                {
                    Reach(cells, types, reachable, x, y - 1, ground);
                }
            }
        }

        public static bool IsPlacedInGrid(JObject improvementTemplate)
        {
            return string.Equals(Text(improvementTemplate["type"]), "Built", StringComparison.OrdinalIgnoreCase);
        }

        public static string CheckImprovementsLayout(Server server, Player player, JObject room, IDictionary<string, int[]> moves, JObject extraImprovement)
        {
            JObject template = BuildingTemplateOfRoom(server, Template(server, "rooms", Text(room["templateId"])));
            int width = Int(template?["width"]) * 2;
            int height = Int(template?["height"]) * 2;
            string roomId = Text(room["id"]);
            HashSet<string> taken = new HashSet<string>();
            IEnumerable<JObject> improvements = Improvements(player).Properties().Select(p => p.Value).OfType<JObject>().Where(i => Text(i["roomId"]) == roomId);
            if (extraImprovement != null)
            {
                improvements = improvements.Concat(new[] {extraImprovement});
            }
            foreach (JObject improvement in improvements)
            {
                JObject improvementTemplate = Template(server, "improvements", Text(improvement["templateId"]));
                if (improvementTemplate == null || !IsPlacedInGrid(improvementTemplate))
                {
                    continue;
                }
                string id = Text(improvement["id"]);
                int[] position;
                int x = moves != null && moves.TryGetValue(id, out position) ? position[0] : Int(improvement["x"]);
                int y = moves != null && moves.TryGetValue(id, out position) ? position[1] : Int(improvement["y"]);
                if (x < 0 || y < 0 || x >= width || y >= height)
                {
                    return "Improvement " + id + " is out of the room's grid at " + x + "," + y;
                }
                if (!taken.Add(x + "," + y))
                {
                    return "Improvement " + id + " overlaps another improvement at " + x + "," + y;
                }
            }
            return null;
        }

        public static JToken ParseParameter(IDictionary<string, string> form, string name)
        {
            try
            {
                return JToken.Parse(Server.Parameter(form, name));
            }
            catch (JsonException)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Parameter " + name + " is not JSON");
            }
        }

        public static void SeedNewPlayer(Server server, Player player)
        {
            int now = server.Clock();
            foreach (JObject building in Buildings(player).Properties().Select(p => p.Value).OfType<JObject>())
            {
                if (Int(building["lastProductionTime"]) == 0)
                {
                    building["lastProductionTime"] = now;
                }
            }
        }
    }
}
