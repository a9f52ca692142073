// Stand-in for the game server's room service (the Zaltanix game server is not available here): create, upgrade, finish, collect, staff and move the player's rooms, and the free builder, with the client's building rules on the player's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class RoomCommands
    {
        private const string BuilderGuild = "builder_guild";
        private const string Builder = "builder";

        public static void Install(Server server)
        {
            server.Register("/RoomService/Create", (player, form) => Create(server, player, form));
            server.Register("/RoomService/Build", (player, form) => Build(server, player, form, false));
            server.Register("/RoomService/BuildInstantly", (player, form) => Build(server, player, form, true));
            server.Register("/RoomService/FinishBuild", (player, form) => Finish(server, player, form, false));
            server.Register("/RoomService/FinishBuildInstantly", (player, form) => Finish(server, player, form, true));
            server.Register("/RoomService/Collect", (player, form) => Collect(server, player, form));
            server.Register("/RoomService/UpdateWorkers", (player, form) => Assign(server, player, form, "workers", "worker_slots"));
            server.Register("/RoomService/UpdateFighters", (player, form) => Assign(server, player, form, "fighters", "fighter_slots"));
            server.Register("/RoomService/UpdateLayout", (player, form) => UpdateLayout(server, player, form));
            server.Register("/User/ClaimFreeBuilder", (player, form) => ClaimFreeBuilder(server, player, form));
        }

        private static JObject Create(Server server, Player player, IDictionary<string, string> form)
        {
            string roomId = Server.Parameter(form, "dynamicId");
            string buildingId = Server.Parameter(form, "buildingId");
            int x = Server.IntParameter(form, "x");
            int y = Server.IntParameter(form, "y");
            int time = BaseRules.OperationTime(server, form);
            JObject roomTemplate = BaseRules.Template(server, "rooms", Server.Parameter(form, "templateId"));
            JObject template = BaseRules.BuildingTemplateOfRoom(server, roomTemplate);
            if (template == null)
            {
                throw new CommandException(BuildingErrors.TemplateNotFound, "Unknown room template " + Server.Parameter(form, "templateId"));
            }
            if (roomId.Length == 0 || buildingId.Length == 0)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "A room needs an id and a building id");
            }
            if (BaseRules.Rooms(player)[roomId] != null || BaseRules.Buildings(player)[buildingId] != null)
            {
                throw new CommandException(BuildingErrors.AlreadyExists, "Room " + roomId + " or building " + buildingId + " already exists");
            }
            string buildingTemplateId = BaseRules.Text(template["id"]);
            if (BaseRules.QuantityOf(player, buildingTemplateId) >= BaseRules.MaxPerMainBuildingLevel(template, BaseRules.MainBuildingLevel(player)))
            {
                throw new CommandException(BuildingErrors.MaxQuantity, "No more " + buildingTemplateId + " at this main building level");
            }
            BaseRules.Refuse(BaseRules.CheckBuild(player, buildingId, template, 0, true, true), "Room " + roomId + " cannot be built");
            JObject room = new JObject
            {
                ["id"] = roomId,
                ["templateId"] = roomTemplate["id"],
                ["building_id"] = buildingId,
                ["x"] = x,
                ["y"] = y,
                ["level"] = -1,
                ["fighters"] = new JArray(),
                ["workers"] = new JArray(),
                ["b_improvements_built"] = new JArray(Enumerable.Repeat(0, BaseRules.Count(roomTemplate["improvements"]))),
                ["improvements"] = new JArray(Enumerable.Range(0, BaseRules.Count(roomTemplate["improvements"])).Select(i => JValue.CreateNull())),
                ["main_improvement"] = string.Empty,
                ["b_is_placed"] = 1
            };
            string layoutError = BaseRules.CheckLayout(server, player, null, room);
            if (layoutError != null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, layoutError);
            }
            List<JObject> improvements = NewImprovements(server, player, form, roomTemplate, roomId);
            JObject building = new JObject
            {
                ["id"] = buildingId,
                ["templateId"] = buildingTemplateId,
                ["level"] = -1,
                ["bIsBuilding"] = 0,
                ["buildStartTime"] = 0,
                ["buildEndTime"] = 0,
                ["storedResources"] = 0,
                ["lastProductionTime"] = time,
                ["boostEndTime"] = 0
            };
            BaseRules.StartBuild(player, building, template, 0, time);
            BaseRules.Buildings(player)[buildingId] = building;
            BaseRules.Rooms(player)[roomId] = room;
            BaseReply reply = new BaseReply(player).Building(buildingId);
            foreach (JObject improvement in improvements)
            {
                string id = BaseRules.Text(improvement["id"]);
                int index = BaseRules.Int(improvement["index"]);
                BaseRules.Improvements(player)[id] = improvement;
                room["improvements"][index] = id;
                room["b_improvements_built"][index] = 1;
                if (BaseRules.Text(improvement["templateId"]) == BaseRules.Text(roomTemplate["main_improvement"]))
                {
                    room["main_improvement"] = id;
                }
                reply.Improvement(id);
            }
            return reply.Room(roomId).ToJson();
        }

        private static List<JObject> NewImprovements(Server server, Player player, IDictionary<string, string> form, JObject roomTemplate, string roomId)
        {
            List<JObject> sent = new List<JObject>();
            string mainTemplate = BaseRules.Text(roomTemplate["main_improvement"]);
            if (!string.IsNullOrEmpty(mainTemplate))
            {
                JObject main = BaseRules.ParseParameter(form, "mainImprovement") as JObject;
                if (main == null || BaseRules.Text(main["templateId"]) != mainTemplate)
                {
                    throw new CommandException(ServerErrors.InvalidParameters, "Room " + roomId + " needs its main improvement " + mainTemplate);
                }
                sent.Add(main);
            }
            if (Server.Parameter(form, "initialImprovements").Length > 0)
            {
                JArray initial = BaseRules.ParseParameter(form, "initialImprovements") as JArray;
                sent.AddRange((initial ?? new JArray()).OfType<JObject>());
            }
            List<string> allowed = (roomTemplate["initial_improvements"] as JArray ?? new JArray()).Select(BaseRules.Text).ToList();
            List<string> slots = (roomTemplate["improvements"] as JArray ?? new JArray()).Select(BaseRules.Text).ToList();
            List<JObject> improvements = new List<JObject>();
            for (int i = 0; i < sent.Count; i++)
            {
                string id = BaseRules.Text(sent[i]["id"]);
                string templateId = BaseRules.Text(sent[i]["templateId"]);
                bool isMain = i == 0 && !string.IsNullOrEmpty(mainTemplate);
                if (string.IsNullOrEmpty(id) || BaseRules.Improvements(player)[id] != null || improvements.Any(other => BaseRules.Text(other["id"]) == id))
                {
                    throw new CommandException(BuildingErrors.AlreadyExists, "Improvement " + id + " already exists");
                }
                int index = Enumerable.Range(0, slots.Count).FirstOrDefault(slot => slots[slot] == templateId && improvements.All(other => BaseRules.Int(other["index"]) != slot), -1);
                if ((!isMain && !allowed.Remove(templateId)) || index < 0)
                {
                    throw new CommandException(ServerErrors.InvalidParameters, "Room " + roomId + " has no place for the improvement " + templateId);
                }
                improvements.Add(new JObject
                {
                    ["id"] = id,
                    ["templateId"] = templateId,
                    ["roomId"] = roomId,
                    ["x"] = BaseRules.Int(sent[i]["x"]),
                    ["y"] = BaseRules.Int(sent[i]["y"]),
                    ["level"] = 0,
                    ["index"] = index,
                    ["orientation"] = BaseRules.Text(sent[i]["orientation"]) ?? "None"
                });
            }
            return improvements;
        }

        private static JObject Build(Server server, Player player, IDictionary<string, string> form, bool instantly)
        {
            int time = BaseRules.OperationTime(server, form);
            JObject room = BaseRules.Room(player, Server.Parameter(form, "dynamicId"));
            JObject data = BaseRules.BuildingOf(player, room);
            JObject template = BaseRules.Template(server, "buildings", BaseRules.Text(data["templateId"]));
            if (template == null)
            {
                throw new CommandException(BuildingErrors.NotFound, "Building " + BaseRules.Text(data["id"]) + " has no template");
            }
            string buildingId = BaseRules.Text(data["id"]);
            int level = BaseRules.Int(data["level"]) + 1;
            BaseRules.Refuse(BaseRules.CheckUpgrade(data, template, level), "Building " + buildingId + " cannot go to level " + level);
            BaseRules.Refuse(BaseRules.CheckBuild(player, buildingId, template, level, !instantly, !instantly), "Building " + buildingId + " cannot go to level " + level);
            JObject main = BaseRules.Improvements(player)[BaseRules.Text(room["main_improvement"]) ?? string.Empty] as JObject;
            if (instantly)
            {
                BaseRules.SpendPremium(server, player, BaseRules.BuildPremiumCost(server, template, level));
                BaseRules.Produce(data, template, time, 1f);
                data["level"] = level;
                data["lastProductionTime"] = time;
                room["level"] = level;
                if (main != null)
                {
                    main["level"] = BaseRules.Int(main["level"]) + 1;
                }
            }
            else
            {
                BaseRules.Produce(data, template, time, 1f);
                BaseRules.StartBuild(player, data, template, level, time);
                if (main != null)
                {
                    main["level"] = level;
                }
            }
            return new BaseReply(player).Building(buildingId).Room(BaseRules.Text(room["id"])).Improvement(BaseRules.Text(main?["id"])).ToJson();
        }

        private static JObject Finish(Server server, Player player, IDictionary<string, string> form, bool instantly)
        {
            int time = BaseRules.OperationTime(server, form);
            JObject room = BaseRules.Room(player, Server.Parameter(form, "dynamicId"));
            JObject data = BaseRules.BuildingOf(player, room);
            JObject template = BaseRules.Template(server, "buildings", BaseRules.Text(data["templateId"]));
            string buildingId = BaseRules.Text(data["id"]);
            if (template == null)
            {
                throw new CommandException(BuildingErrors.NotFound, "Building " + buildingId + " has no template");
            }
            if (BaseRules.Int(data["bIsBuilding"]) == 0)
            {
                throw new CommandException(BuildingErrors.NotBuilding, "Building " + buildingId + " is not being built");
            }
            if (!instantly && time < BaseRules.Int(data["buildEndTime"]))
            {
                throw new CommandException(BuildingErrors.NotFinished, "Building " + buildingId + " finishes at " + data["buildEndTime"]);
            }
            if (instantly && string.Equals(Server.Parameter(form, "free"), "true", StringComparison.OrdinalIgnoreCase))
            {
                if (BaseRules.Int(player.User["tutorialFinishTime"] ?? -1) >= 0)
                {
                    throw new CommandException(ServerErrors.InvalidParameters, "Finishing for free is only given during the tutorial");
                }
            }
            else if (instantly)
            {
                int remaining = Math.Max(0, BaseRules.Int(data["buildEndTime"]) - time);
                BaseRules.SpendPremium(server, player, BaseRules.Premium(server, BaseRules.TimeResource, remaining));
            }
            BaseRules.EndBuild(server, player, data, template, time);
            room["level"] = data["level"];
            return new BaseReply(player).Building(buildingId).Room(BaseRules.Text(room["id"])).ToJson();
        }

        private static JObject Collect(Server server, Player player, IDictionary<string, string> form)
        {
            int time = BaseRules.OperationTime(server, form);
            JObject room = BaseRules.Room(player, Server.Parameter(form, "dynamicId"));
            JObject data = BaseRules.BuildingOf(player, room);
            JObject template = BaseRules.Template(server, "buildings", BaseRules.Text(data["templateId"]));
            string buildingId = BaseRules.Text(data["id"]);
            if (template == null)
            {
                throw new CommandException(BuildingErrors.NotFound, "Building " + buildingId + " has no template");
            }
            int level = BaseRules.Int(data["level"]);
            string resource = BaseRules.TextAt(template["resource_produced"], BaseRules.Clamp(level, template["resource_produced"]));
            if (player.GetResource(resource ?? string.Empty) >= BaseRules.Capacity(server, player, resource, false))
            {
                throw new CommandException(BuildingErrors.NotProducing, "The " + resource + " storage is full");
            }
            BaseRules.Produce(data, template, time, BaseRules.ProductionFactor(server, player, room));
            int collected = 0;
            if (level >= 0)
            {
                collected = BaseRules.Int(data["storedResources"]);
                if (collected >= BaseRules.At(template["resource_storage"], level))
                {
                    data["lastProductionTime"] = time;
                }
                data["storedResources"] = 0;
                BaseRules.AddResource(server, player, BaseRules.TextAt(template["resource_produced"], level), collected);
            }
            return new BaseReply(player).Building(buildingId).Field("productionValue", collected).ToJson();
        }

        private static JObject Assign(Server server, Player player, IDictionary<string, string> form, string role, string slotsKey)
        {
            JObject changes = BaseRules.ParseParameter(form, role) as JObject;
            if (changes == null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Parameter " + role + " names no characters");
            }
            JObject rooms = (JObject) BaseRules.Rooms(player).DeepClone();
            HashSet<string> changed = new HashSet<string>();
            foreach (JProperty change in changes.Properties())
            {
                string characterId = change.Name;
                string targetId = BaseRules.Text(change.Value);
                if (BaseRules.Character(player, characterId) == null)
                {
                    throw new CommandException(ServerErrors.InvalidParameters, "Unknown character " + characterId);
                }
                JObject target = null;
                if (!string.IsNullOrEmpty(targetId))
                {
                    target = rooms[targetId] as JObject;
                    if (target == null)
                    {
                        throw new CommandException(BuildingErrors.NotFound, "Unknown room " + targetId);
                    }
                    if (IsProductionBuilding(server, player, target))
                    {
                        throw new CommandException(BuildingErrors.AlreadyBuilding, "Room " + targetId + " is being built; its staff cannot change");
                    }
                }
                foreach (JObject room in rooms.Properties().Select(p => p.Value).OfType<JObject>())
                {
                    bool held = Holds(room, "workers", characterId) || Holds(room, "fighters", characterId);
                    if (held && IsProductionBuilding(server, player, room))
                    {
                        throw new CommandException(BuildingErrors.AlreadyBuilding, "Room " + room["id"] + " is being built; its staff cannot change");
                    }
                    if (held && Release(room, "workers", characterId) | Release(room, "fighters", characterId))
                    {
                        changed.Add(BaseRules.Text(room["id"]));
                    }
                }
                if (target != null)
                {
                    JArray assigned = Compact(target, role);
                    JToken slots = BaseRules.Template(server, "rooms", BaseRules.Text(target["templateId"]))?[slotsKey];
                    int capacity = BaseRules.At(slots, BaseRules.Clamp(BaseRules.RoomLevel(player, target), slots));
                    if (assigned.Count >= capacity)
                    {
                        throw new CommandException(BuildingErrors.MaxQuantity, "Room " + targetId + " has no free " + role + " slot");
                    }
                    assigned.Add(characterId);
                    changed.Add(targetId);
                }
            }
            BaseReply reply = new BaseReply(player);
            foreach (string id in changed)
            {
                BaseRules.Rooms(player)[id] = rooms[id];
                reply.Room(id);
            }
            foreach (JProperty change in changes.Properties())
            {
                JObject main = player.DynamicData["main_player"] as JObject;
                foreach (JObject character in new[] {main, player.DynamicData["characters"]?[change.Name] as JObject}.Where(c => c != null && BaseRules.Text(c["id"]) == change.Name))
                {
                    character["assigned_room_id"] = BaseRules.Text(change.Value) ?? string.Empty;
                }
                reply.Character(change.Name);
            }
            return reply.ToJson();
        }

        private static bool IsProductionBuilding(Server server, Player player, JObject room)
        {
            JObject template = BaseRules.Template(server, "rooms", BaseRules.Text(room["templateId"]));
            JObject data = BaseRules.Buildings(player)[BaseRules.Text(room["building_id"]) ?? string.Empty] as JObject;
            return BaseRules.Text(template?["type"]) == BaseRules.ProductionRoom && data != null && BaseRules.Int(data["bIsBuilding"]) != 0;
        }

        private static bool Holds(JObject room, string role, string characterId)
        {
            return (room[role] as JArray ?? new JArray()).Any(id => BaseRules.Text(id) == characterId);
        }

        private static bool Release(JObject room, string role, string characterId)
        {
            JArray ids = Compact(room, role);
            JToken held = ids.FirstOrDefault(id => BaseRules.Text(id) == characterId);
            return held != null && ids.Remove(held);
        }

        private static JArray Compact(JObject room, string role)
        {
            JArray ids = new JArray((room[role] as JArray ?? new JArray()).Where(id => !string.IsNullOrEmpty(BaseRules.Text(id))));
            room[role] = ids;
            return ids;
        }

        private static JObject UpdateLayout(Server server, Player player, IDictionary<string, string> form)
        {
            JArray rooms = BaseRules.ParseParameter(form, "roomsToMove") as JArray;
            if (rooms == null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Parameter roomsToMove lists no rooms");
            }
            Dictionary<string, int[]> moves = new Dictionary<string, int[]>();
            foreach (JObject room in rooms.OfType<JObject>())
            {
                string id = BaseRules.Text(room["id"]);
                BaseRules.Room(player, id);
                moves[id] = new[] {BaseRules.Int(room["x"]), BaseRules.Int(room["y"])};
            }
            string layoutError = BaseRules.CheckLayout(server, player, moves, null);
            if (layoutError != null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, layoutError);
            }
            BaseReply reply = new BaseReply(player);
            foreach (KeyValuePair<string, int[]> move in moves)
            {
                JObject room = BaseRules.Room(player, move.Key);
                room["x"] = move.Value[0];
                room["y"] = move.Value[1];
                room["b_is_placed"] = 1;
                reply.Room(move.Key);
            }
            return reply.ToJson();
        }

        private static JObject ClaimFreeBuilder(Server server, Player player, IDictionary<string, string> form)
        {
            int time = BaseRules.OperationTime(server, form);
            int tutorialFinishTime = BaseRules.Int(player.User["tutorialFinishTime"] ?? -1);
            if ((bool?) player.User["freeBuilderClaimed"] == true)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The free builder was already claimed");
            }
            if (tutorialFinishTime < 0 || time < tutorialFinishTime)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The free builder is offered once the tutorial is finished");
            }
            JObject guild = BaseRules.Buildings(player).Properties().Select(p => p.Value).OfType<JObject>().FirstOrDefault(b => BaseRules.Text(b["templateId"]) == BuilderGuild);
            JObject template = BaseRules.Template(server, "buildings", BuilderGuild);
            if (guild == null || template == null)
            {
                throw new CommandException(BuildingErrors.NotFound, "The player has no " + BuilderGuild);
            }
            int builders = BaseRules.Capacity(server, player, Builder, false);
            if (builders >= BaseRules.Count(template["max_per_main_building_level"]) || BaseRules.Int(guild["level"]) >= BaseRules.MaxLevel(template))
            {
                throw new CommandException(BuildingErrors.MaxLevel, "The player has all the builders already");
            }
            guild["level"] = BaseRules.Int(guild["level"]) + 1;
            BaseRules.AddResource(server, player, Builder, 1);
            player.User["freeBuilderClaimed"] = true;
            return new BaseReply(player).User("freeBuilderClaimed").Building(BaseRules.Text(guild["id"])).ToJson();
        }
    }
}
