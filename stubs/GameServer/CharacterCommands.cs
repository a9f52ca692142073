// Stand-in for the game server's character and squad services (the Zaltanix game server is not available here): character level-up with fragments and the shown evolution cost, and the squad composition, with the client's rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class CharacterCommands
    {
        public const string MainSquadId = "1";
        private const int ClockTolerance = 3600;

        public static void Install(Server server)
        {
            server.Register("/CharacterService/LevelUp", (player, form) => LevelUp(server, player, form));
            server.Register("/User/UpdateSquad", (player, form) => UpdateSquad(server, player, form));
        }

        private static JObject LevelUp(Server server, Player player, IDictionary<string, string> form)
        {
            int time;
            if (!int.TryParse(Server.Parameter(form, "time"), NumberStyles.Integer, CultureInfo.InvariantCulture, out time) || Math.Abs(time - server.Clock()) > ClockTolerance)
            {
                throw new CommandException(CombatErrors.CharacterInvalidTime, "The time " + Server.Parameter(form, "time") + " is not the server's");
            }
            string id = Server.Parameter(form, "dynamicId");
            JObject character = BaseRules.Character(player, id);
            if (character == null)
            {
                throw new CommandException(CombatErrors.CharacterInvalidInstanceId, "Unknown character " + id);
            }
            JObject template = Template(server, (string) character["templateId"]);
            int level = (int?) character["level"] ?? 0;
            int maxLevel = Rewards.Ints(template["hp"]).Length - 1;
            if (level >= maxLevel)
            {
                throw new CommandException(CombatErrors.CharacterInvalidDefinition, "Character " + id + " has no level past " + maxLevel);
            }
            string fragment = (string) template["level_up_item"];
            int fragments = At(Rewards.Ints(template["level_up_quantity"]), level + 1);
            if (ItemCommands.Quantity(player, fragment) < fragments)
            {
                throw new CommandException(CombatErrors.CharacterNoFragments, "Character " + id + " needs " + fragments + " " + fragment);
            }
            string[] resources = Rewards.Strings(template["evolution_resources"]);
            string resource = resources.Length == 0 ? null : resources[Math.Min(level + 1, resources.Length - 1)];
            int cost = At(Rewards.Ints(template["evolution_amount"]), level + 1);
            if (cost > 0 && player.GetResource(resource) < cost)
            {
                throw new CommandException(CombatErrors.CharacterNoResources, "Character " + id + " needs " + cost + " " + resource);
            }
            Outcome outcome = new Outcome(player);
            ItemCommands.Pay(player, outcome, resource, cost);
            ItemCommands.Consume(player, outcome, fragment, fragments);
            foreach (JObject copy in Copies(player, id))
            {
                copy["level"] = level + 1;
            }
            outcome.Dynamic("characters", id);
            JObject reply = outcome.Reply();
            JObject main = player.DynamicData["main_player"] as JObject;
            if (main != null && (string) main["id"] == id)
            {
                Player.Section(reply, "dynamicData")["main_player"] = main.DeepClone();
            }
            return reply;
        }

        private static JObject UpdateSquad(Server server, Player player, IDictionary<string, string> form)
        {
            string squadId = Server.Parameter(form, "id");
            JArray ids = BaseRules.ParseParameter(form, "squad") as JArray;
            if (ids == null || ids.Any(i => i.Type != JTokenType.String))
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Parameter squad is not a list of character ids");
            }
            JObject squads = Player.Section(player.DynamicData, "squads");
            if (squads[squadId] == null && squadId != MainSquadId)
            {
                throw new CommandException(CombatErrors.SquadNotFound, "Unknown squad " + squadId);
            }
            List<string> characterIds = ids.Select(i => (string) i).ToList();
            if (characterIds.Distinct().Count() != characterIds.Count)
            {
                throw new CommandException(CombatErrors.SquadCharacterRepeated, "A character is twice in squad " + squadId);
            }
            foreach (string id in characterIds)
            {
                JObject character = BaseRules.Character(player, id);
                if (character == null)
                {
                    throw new CommandException(CombatErrors.SquadCharacterNotFound, "Unknown character " + id);
                }
                if (!IsFighter(Template(server, (string) character["templateId"])))
                {
                    throw new CommandException(CombatErrors.SquadCharacterNotFighter, "Character " + id + " is not a fighter");
                }
            }
            int size = MaxSquadSize(server, player);
            if (characterIds.Count > size)
            {
                throw new CommandException(CombatErrors.SquadTooLarge, "Squad " + squadId + " holds at most " + size + " characters");
            }
            squads[squadId] = new JObject {["id"] = squadId, ["characterIds"] = new JArray(characterIds)};
            return new JObject();
        }

        public static int MaxSquadSize(Server server, Player player)
        {
            int[] sizes = Rewards.Ints(server.StaticData["configuration"]?["max_squad_size"]);
            return sizes.Length == 0 ? 0 : sizes[Math.Min(BaseRules.MainBuildingLevel(player), sizes.Length - 1)];
        }

        public static bool IsFighter(JObject template)
        {
            JToken role = template["role"];
            return role != null && (role.Type == JTokenType.Integer ? (int) role == 0 : (string) role == "Fighter" || (string) role == "Guard");
        }

        public static JObject Template(Server server, string templateId)
        {
            JObject template = string.IsNullOrEmpty(templateId) ? null : server.StaticData["characters"]?[templateId] as JObject;
            if (template == null)
            {
                throw new CommandException(CombatErrors.CharacterInvalidTemplateId, "Unknown character template " + templateId);
            }
            return template;
        }

        private static IEnumerable<JObject> Copies(Player player, string id)
        {
            JObject main = player.DynamicData["main_player"] as JObject;
            if (main != null && (string) main["id"] == id)
            {
                yield return main;
            }
            if (player.DynamicData["characters"]?[id] is JObject character)
            {
                yield return character;
            }
        }

        private static int At(int[] values, int index)
        {
            return values.Length == 0 ? 0 : values[Math.Min(index, values.Length - 1)];
        }
    }
}
