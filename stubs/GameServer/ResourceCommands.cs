// Stand-in for the game server's resource rules (the Zaltanix game server is not available here): storage capacity, premium conversion and the user commands that spend or fill resources, from the static data and the player's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class ResourceCommands
    {
        public static void Install(Server server)
        {
            server.Register("/User/FillWarehouse", (player, form) => FillWarehouse(server, player, form));
            server.Register("/User/ConvertResourceWithoutLimit", (player, form) => Convert(server, player, form));
            server.Register("/User/ConsumeResource", (player, form) => Consume(server, player, form));
            server.Register("/User/TutorialFinished", (player, form) => FinishTutorial(server, player));
        }

        private static JObject FillWarehouse(Server server, Player player, IDictionary<string, string> form)
        {
            string resource = Server.Parameter(form, "resource");
            float percentage;
            if (!float.TryParse(Server.Parameter(form, "percentage"), NumberStyles.Float, CultureInfo.InvariantCulture, out percentage) || percentage <= 0f || percentage > 1f)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The percentage is between 0 and 1");
            }
            string premium = Convertible(server, resource);
            int capacity = Capacity(server, player, resource);
            int current = player.GetResource(resource);
            int amount;
            int cost;
            if (percentage >= 1f)
            {
                amount = capacity - current;
                cost = PremiumCost(server, resource, amount);
            }
            else
            {
                if (current > capacity * percentage)
                {
                    throw new CommandException(ServerErrors.InvalidParameters, "The " + resource + " storage is already above " + percentage * 100 + "%");
                }
                amount = (int) Math.Floor(capacity * percentage);
                cost = PremiumCost(server, resource, (int) Math.Ceiling(capacity * percentage));
            }
            if (amount <= 0)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The " + resource + " storage is full");
            }
            Spend(player, premium, cost);
            player.SetResource(resource, Math.Min(capacity, current + amount));
            return ResourcesReply(player, resource, premium);
        }

        private static JObject Convert(Server server, Player player, IDictionary<string, string> form)
        {
            string resource = Server.Parameter(form, "resource");
            int amount = Server.IntParameter(form, "amount");
            string premium = Convertible(server, resource);
            if (amount <= 0)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The amount must be positive");
            }
            Spend(player, premium, PremiumCost(server, resource, amount));
            player.SetResource(resource, player.GetResource(resource) + amount);
            return ResourcesReply(player, resource, premium);
        }

        private static JObject Consume(Server server, Player player, IDictionary<string, string> form)
        {
            string resource = Server.Parameter(form, "resource");
            int amount = Server.IntParameter(form, "amount");
            Template(server, resource);
            if (amount <= 0)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The amount must be positive");
            }
            Spend(player, resource, amount);
            return ResourcesReply(player, resource);
        }

        private static JObject FinishTutorial(Server server, Player player)
        {
            JToken finishTime = player.User["tutorialFinishTime"];
            if (finishTime == null || (int) finishTime < 0)
            {
                player.User["tutorialFinishTime"] = server.Clock();
            }
            JObject progress = Player.Section(player.DynamicData, "progress");
            progress["TUTORIAL"] = new JObject {["id"] = "TUTORIAL", ["currentLevel"] = server.StaticData["arenas"]["TUTORIAL"]["max_progress"]};
            return new JObject {["player"] = new JObject {["tutorialFinishTime"] = player.User["tutorialFinishTime"]}, ["dynamicData"] = new JObject {["progress"] = new JObject {["TUTORIAL"] = progress["TUTORIAL"].DeepClone()}}};
        }

        public static int Capacity(Server server, Player player, string resource)
        {
            JObject templates = server.StaticData["buildings"] as JObject;
            JObject buildings = player.DynamicData["buildings"] as JObject;
            int capacity = 0;
            if (templates != null && buildings != null)
            {
                foreach (JToken building in buildings.Properties().Select(p => p.Value))
                {
                    JToken template = templates[(string) building["templateId"] ?? string.Empty];
                    int level = (int?) building["level"] ?? -1;
                    if (template != null && level >= 0 && (string) At(template["resource_produced"], level) == resource)
                    {
                        capacity += (int?) At(template["resource_storage"], level) ?? 0;
                    }
                }
            }
            return Math.Max((int?) Template(server, resource)["min_warehouse_capacity"] ?? 0, capacity);
        }

        public static int PremiumCost(Server server, string resource, int amount)
        {
            JToken template = Template(server, resource);
            if (amount <= 0)
            {
                return 0;
            }
            if ((bool?) template["premium"] == true)
            {
                return amount;
            }
            return (int) Math.Ceiling(amount * (double) (float) ((double?) template["premium_conversion"] ?? 0d));
        }

        public static string PremiumId(Server server)
        {
            JObject resources = server.StaticData["resources"] as JObject;
            JProperty premium = resources == null ? null : resources.Properties().FirstOrDefault(p => (bool?) p.Value["premium"] == true);
            if (premium == null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The static data names no premium resource");
            }
            return premium.Name;
        }

        public static void Spend(Player player, string resource, int amount)
        {
            if (player.GetResource(resource) < amount)
            {
                throw new CommandException(ServerErrors.NotEnoughResources, "Not enough " + resource + ": " + amount + " needed");
            }
            player.SetResource(resource, player.GetResource(resource) - amount);
        }

        private static JToken Template(Server server, string resource)
        {
            JToken template = server.StaticData["resources"]?[resource];
            if (template == null || resource.Length == 0)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Unknown resource " + resource);
            }
            return template;
        }

        private static JToken At(JToken values, int level)
        {
            JArray array = values as JArray;
            return array != null && level < array.Count ? array[level] : null;
        }

        private static string Convertible(Server server, string resource)
        {
            Template(server, resource);
            string premium = PremiumId(server);
            if (resource == premium)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The premium resource " + resource + " is not bought with itself");
            }
            return premium;
        }

        public static JObject ResourcesReply(Player player, params string[] resources)
        {
            JObject amounts = new JObject();
            foreach (string resource in resources)
            {
                amounts[resource] = player.GetResource(resource);
            }
            return new JObject {["player"] = new JObject {["resources"] = amounts}};
        }
    }
}
