// Stand-in for the game server's improvement service (the Zaltanix game server is not available here): build, level up and rearrange the improvements of the player's rooms, with the client's costs and room level requirements.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class ImprovementCommands
    {
        public static void Install(Server server)
        {
            server.Register("/ImprovementService/Create", (player, form) => Create(server, player, form, false));
            server.Register("/ImprovementService/CreateInstantly", (player, form) => Create(server, player, form, true));
            server.Register("/ImprovementService/LevelUp", (player, form) => LevelUp(server, player, form, false));
            server.Register("/ImprovementService/LevelUpInstantly", (player, form) => LevelUp(server, player, form, true));
            server.Register("/ImprovementService/UpdateLayout", (player, form) => UpdateLayout(server, player, form));
        }

        private static JObject Create(Server server, Player player, IDictionary<string, string> form, bool instantly)
        {
            string id = Server.Parameter(form, "dynamicId");
            int index = Server.IntParameter(form, "index");
            JObject room = BaseRules.Room(player, Server.Parameter(form, "roomId"));
            JArray slots = BaseRules.Template(server, "rooms", BaseRules.Text(room["templateId"]))?["improvements"] as JArray;
            if (slots == null || index < 0 || index >= slots.Count)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Room " + room["id"] + " has no improvement slot " + index);
            }
            JObject template = BaseRules.Template(server, "improvements", BaseRules.Text(slots[index]));
            if (template == null)
            {
                throw new CommandException(BuildingErrors.TemplateNotFound, "Unknown improvement template " + slots[index]);
            }
            if (id.Length == 0 || BaseRules.Improvements(player)[id] != null || !string.IsNullOrEmpty(BaseRules.Text((room["improvements"] as JArray)?.ElementAtOrDefault(index))))
            {
                throw new CommandException(BuildingErrors.AlreadyExists, "Room " + room["id"] + " already has its " + slots[index]);
            }
            if (BaseRules.RoomLevel(player, room) < BaseRules.At(template["room_level_required"], 0))
            {
                throw new CommandException(BuildingErrors.InvalidLevel, "Room " + room["id"] + " is below the level " + slots[index] + " needs");
            }
            JObject improvement = new JObject
            {
                ["id"] = id,
                ["templateId"] = template["id"],
                ["roomId"] = room["id"],
                ["x"] = Server.IntParameter(form, "x"),
                ["y"] = Server.IntParameter(form, "y"),
                ["level"] = 0,
                ["index"] = index,
                ["orientation"] = Server.Parameter(form, "orientation")
            };
            string layoutError = BaseRules.CheckImprovementsLayout(server, player, room, null, improvement);
            if (layoutError != null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, layoutError);
            }
            Pay(server, player, template, 0, instantly);
            BaseRules.Improvements(player)[id] = improvement;
            Slots(room, "improvements", slots.Count, JValue.CreateNull())[index] = id;
            Slots(room, "b_improvements_built", slots.Count, new JValue(0))[index] = 1;
            return new BaseReply(player).Improvement(id).Room(BaseRules.Text(room["id"])).ToJson();
        }

        private static JObject LevelUp(Server server, Player player, IDictionary<string, string> form, bool instantly)
        {
            string id = Server.Parameter(form, "dynamicId");
            JObject improvement = id.Length == 0 ? null : BaseRules.Improvements(player)[id] as JObject;
            if (improvement == null)
            {
                throw new CommandException(BuildingErrors.NotFound, "Unknown improvement " + id);
            }
            JObject room = BaseRules.Room(player, BaseRules.Text(improvement["roomId"]));
            JObject template = BaseRules.Template(server, "improvements", BaseRules.Text(improvement["templateId"]));
            if (template == null)
            {
                throw new CommandException(BuildingErrors.TemplateNotFound, "Unknown improvement template " + improvement["templateId"]);
            }
            int level = BaseRules.Int(improvement["level"]) + 1;
            if (level > BaseRules.Count(template["build_cost"]) - 1)
            {
                throw new CommandException(BuildingErrors.MaxLevel, "Improvement " + id + " is at its last level");
            }
            if (BaseRules.RoomLevel(player, room) < BaseRules.At(template["room_level_required"], BaseRules.Clamp(level, template["room_level_required"])))
            {
                throw new CommandException(BuildingErrors.InvalidLevel, "Room " + room["id"] + " is below the level improvement " + id + " needs");
            }
            Pay(server, player, template, level, instantly);
            improvement["level"] = level;
            return new BaseReply(player).Improvement(id).ToJson();
        }

        private static JObject UpdateLayout(Server server, Player player, IDictionary<string, string> form)
        {
            JObject room = BaseRules.Room(player, Server.Parameter(form, "room_id"));
            JObject changes = BaseRules.ParseParameter(form, "improvements") as JObject;
            if (changes == null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Parameter improvements names no improvements");
            }
            Dictionary<string, int[]> moves = new Dictionary<string, int[]>();
            foreach (JProperty change in changes.Properties())
            {
                JObject improvement = BaseRules.Improvements(player)[change.Name] as JObject;
                if (improvement == null || BaseRules.Text(improvement["roomId"]) != BaseRules.Text(room["id"]))
                {
                    throw new CommandException(ServerErrors.InvalidParameters, "Improvement " + change.Name + " is not in room " + room["id"]);
                }
                moves[change.Name] = new[] {BaseRules.Int(change.Value["x"]), BaseRules.Int(change.Value["y"])};
            }
            string layoutError = BaseRules.CheckImprovementsLayout(server, player, room, moves, null);
            if (layoutError != null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, layoutError);
            }
            BaseReply reply = new BaseReply(player);
            foreach (JProperty change in changes.Properties())
            {
                JObject improvement = (JObject) BaseRules.Improvements(player)[change.Name];
                improvement["x"] = moves[change.Name][0];
                improvement["y"] = moves[change.Name][1];
                improvement["orientation"] = BaseRules.Text(change.Value["orientation"]) ?? BaseRules.Text(improvement["orientation"]);
                reply.Improvement(change.Name);
            }
            return reply.ToJson();
        }

        private static void Pay(Server server, Player player, JObject template, int level, bool instantly)
        {
            string resource = BaseRules.TextAt(template["build_resource"], BaseRules.Clamp(level, template["build_resource"]));
            int cost = BaseRules.At(template["build_cost"], BaseRules.Clamp(level, template["build_cost"]));
            if (instantly)
            {
                BaseRules.SpendPremium(server, player, BaseRules.Premium(server, resource, cost));
                return;
            }
            if (cost > 0 && (resource == null || player.GetResource(resource) < cost))
            {
                throw new CommandException(BuildingErrors.NotEnoughResources, "Not enough " + resource + ": " + cost + " needed");
            }
            if (cost > 0)
            {
                player.SetResource(resource, player.GetResource(resource) - cost);
            }
        }

        private static JArray Slots(JObject room, string name, int count, JToken empty)
        {
            JArray slots = room[name] as JArray;
            if (slots == null)
            {
                slots = new JArray();
                room[name] = slots;
            }
            while (slots.Count < count)
            {
                slots.Add(empty.DeepClone());
            }
            return slots;
        }
    }
}
