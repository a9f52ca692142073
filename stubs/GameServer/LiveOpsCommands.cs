// Stand-in for the game server's live-ops services (the Zaltanix game server is not available here): inbox, quests, in-app and in-game purchases, sales, incremental sales, gacha spins and the horde event, answered from the player's state and the static data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class LiveOpsErrors
    {
        public const int SpinNotFound = 601;
        public const int SpinNotActive = 602;
        public const int SpinInvalidDate = 603;
        public const int SpinNotEnoughResources = 604;
        public const int MessageNotFound = 801;
        public const int MessageExpired = 802;
        public const int QuestGroupNotFound = 811;
        public const int QuestNotFound = 812;
        public const int QuestNotCompleted = 813;
        public const int QuestAlreadyClaimed = 814;
        public const int QuestGroupNotActive = 815;
        public const int InAppNotFound = 821;
        public const int InAppNotPaid = 822;
        public const int InAppReceiptUsed = 823;
        public const int SaleNotFound = 831;
        public const int SaleNotActive = 832;
        public const int SaleSoldOut = 833;
        public const int IncrementalSaleNotFound = 841;
        public const int IncrementalSaleEnded = 842;
        public const int IncrementalSaleLimit = 843;
        public const int InGameNotFound = 851;
        public const int EventNotFound = 1501;
        public const int EventNotStarted = 1502;
        public const int EventAlreadyFinished = 1503;
        public const int EventNotEnoughLevel = 1504;
        public const int EventNotEnoughResources = 1505;
        public const int EventNotPlaying = 1506;
        public const int EventInvalidToken = 1507;
        public const int EventInvalidScore = 1508;
    }

    internal class LiveOpsCommands
    {
        public const string UserContext = "USER";
        private const int MessageLifetime = 30 * 24 * 3600;
        private const int RankingSize = 100;
        private const int InAppResultOk = 1;
        private const int InAppResultError = 2;

        private class HordePlay
        {
            public string EventId;
            public string Token;
        }

        private readonly Server _server;
        private readonly HashSet<string> _redeemedReceipts = new HashSet<string>();
        private readonly HashSet<string> _issuedRewards = new HashSet<string>();
        private readonly Dictionary<string, int> _salePurchases = new Dictionary<string, int>();
        private readonly Dictionary<string, HordePlay> _plays = new Dictionary<string, HordePlay>();

        private LiveOpsCommands(Server server)
        {
            _server = server;
        }

        public static void Install(Server server)
        {
            LiveOpsCommands commands = new LiveOpsCommands(server);
            server.Register("/InBox/Refresh", commands.RefreshInbox);
            server.Register("/InBox/Claim", commands.ClaimMessage);
            server.Register("/Quests/Refresh", commands.RefreshQuests);
            server.Register("/Quests/Claim", commands.ClaimQuest);
            server.Register("/InApp/Purchase", commands.PurchaseInApp);
            server.Register("/Sales/Purchase", commands.PurchaseSale);
            server.Register("/IncrementalSales/Purchase", commands.PurchaseIncrementalSale);
            server.Register("/InGame/Purchase", commands.PurchaseInGame);
            server.Register("/Gacha/Spin", commands.Spin);
            server.Register("/ZombiesEvent/Start", commands.StartEvent);
            server.Register("/ZombiesEvent/End", commands.EndEvent);
            server.Register("/ZombiesEvent/RefreshRanking", commands.RefreshRanking);
            server.SessionOpened += commands.IssueRewards;
        }

        #region Statistics

        public static int Statistic(Player player, string context, string statistic)
        {
            return (int?) player.DynamicData["statistics"]?[context]?["values"]?[statistic] ?? 0;
        }

        public static void AddStatistic(Player player, string context, string statistic, int amount, Outcome outcome = null)
        {
            JObject statistics = Player.Section(player.DynamicData, "statistics");
            JObject entry = Player.Section(statistics, context);
            entry["id"] = context;
            JObject values = Player.Section(entry, "values");
            values[statistic] = Statistic(player, context, statistic) + amount;
            outcome?.Dynamic("statistics", context);
        }

        #endregion

        #region Inbox

        // The rewards of the events and seasons that have ended reach the inbox at login and at each refresh.
        private void IssueRewards(Player player)
        {
            IssueEventRewards(player, _server.Clock());
            IssueSeasonRewards(player, _server.Clock());
        }

        private JObject RefreshInbox(Player player, IDictionary<string, string> form)
        {
            int now = _server.Clock();
            IssueRewards(player);
            JObject messages = Messages(player);
            foreach (JProperty message in messages.Properties().ToList())
            {
                if (Expired(message.Value, now))
                {
                    message.Remove();
                }
            }
            return new JObject {["inbox"] = new JObject {["messages"] = messages.DeepClone()}};
        }

        private JObject ClaimMessage(Player player, IDictionary<string, string> form)
        {
            string id = Server.Parameter(form, "messageId");
            JObject messages = Messages(player);
            JToken message = messages[id];
            if (message == null)
            {
                throw new CommandException(LiveOpsErrors.MessageNotFound, "No message " + id + " in the inbox");
            }
            if (Expired(message, _server.Clock()))
            {
                messages.Remove(id);
                throw new CommandException(LiveOpsErrors.MessageExpired, "The message " + id + " has expired");
            }
            Outcome outcome = new Outcome(player);
            Rewards.GiveLoot(_server, player, outcome, message["body"]?["loot"] ?? new JArray());
            messages.Remove(id);
            JObject reply = outcome.Reply();
            reply["prizes"] = outcome.Prizes;
            return reply;
        }

        private void IssueEventRewards(Player player, int now)
        {
            foreach (JProperty hordeEvent in Section(_server.StaticData, "hordeEvents"))
            {
                string key = player.IdUser + "/EVENT/" + hordeEvent.Name;
                if ((int) hordeEvent.Value["end_date"] >= now || (bool?) hordeEvent.Value["test"] == true || !_issuedRewards.Add(key))
                {
                    continue;
                }
                int score = (int?) player.DynamicData["hordeEvents"]?[hordeEvent.Name]?["score"] ?? 0;
                if (score <= 0)
                {
                    continue;
                }
                int position = Position(hordeEvent.Name, player);
                JObject reward = SelectEventReward(hordeEvent.Name, score, position);
                if (reward == null)
                {
                    continue;
                }
                JArray loot = new JArray();
                AddLoot(loot, "NORMAL", Rewards.Strings(reward["resources"]), Rewards.Ints(reward["resources_amount"]));
                AddLoot(loot, "ITEM", Rewards.Strings(reward["fixed_items"]), Rewards.Ints(reward["fixed_items_amount"]));
                AddLoot(loot, "ITEM", Rewards.Strings(reward["random_items_rarity"]).Select(r => Rewards.IsNone(r) ? r : Rewards.RandomItemOfRarity(_server, r)).ToArray(), Rewards.Ints(reward["random_items_amount"]));
                AddSpinLoot(player, loot, (string) reward["gacha"]);
                Deliver(player, "EVENT-" + hordeEvent.Name, "EVENT_REWARD_MESSAGE", "Horde event rewards", loot, now, new JObject
                {
                    ["eventId"] = hordeEvent.Name,
                    ["rewardId"] = reward["id"],
                    ["position"] = position.ToString(CultureInfo.InvariantCulture),
                    ["totalScore"] = score.ToString(CultureInfo.InvariantCulture)
                });
            }
        }

        private JObject SelectEventReward(string eventId, int score, int position)
        {
            foreach (JProperty candidate in Section(_server.StaticData, "hordeEventRewards"))
            {
                JToken reward = candidate.Value;
                if ((string) reward["event_id"] != eventId)
                {
                    continue;
                }
                int tierPosition = (int?) reward["position"] ?? 0;
                int minPoints = (int?) reward["min_points"] ?? 0;
                int maxPoints = (int?) reward["max_points"] ?? 0;
                if (tierPosition > 0 ? position > 0 && position <= tierPosition : (minPoints == 0 && maxPoints == 0) || (score >= minPoints && score <= maxPoints))
                {
                    return (JObject) reward;
                }
            }
            return null;
        }

        private void IssueSeasonRewards(Player player, int now)
        {
            foreach (JProperty season in Section(_server.StaticData, "seasons"))
            {
                string key = player.IdUser + "/SEASON/" + season.Name;
                if ((int) season.Value["end_date"] > now || !_issuedRewards.Add(key))
                {
                    continue;
                }
                int rank = (int?) player.User["arena_rank"] ?? 0;
                JToken reward = Rewards.Strings(season.Value["rewards"]).Select(id => _server.StaticData["seasonRewards"]?[id]).FirstOrDefault(r => r != null && (int?) r["rank"] == rank);
                if (reward == null)
                {
                    continue;
                }
                JArray loot = new JArray();
                AddLoot(loot, "NORMAL", Rewards.Strings(reward["resources"]), Rewards.Ints(reward["resources_amount"]));
                AddSpinLoot(player, loot, (string) reward["gacha"]);
                Deliver(player, "SEASON-" + season.Name, "REWARDS", "Season rewards", loot, now, new JObject
                {
                    ["seasonId"] = season.Name,
                    ["rewardId"] = reward["id"],
                    ["rank"] = rank.ToString(CultureInfo.InvariantCulture),
                    ["elo"] = player.GetResource("elo").ToString(CultureInfo.InvariantCulture)
                });
            }
        }

        private static void AddLoot(JArray loot, string type, string[] ids, int[] amounts)
        {
            for (int i = 0; i < ids.Length && i < amounts.Length; i++)
            {
                if (!Rewards.IsNone(ids[i]) && amounts[i] > 0)
                {
                    loot.Add(new JObject {["type"] = type, ["json"] = ids[i], ["value"] = amounts[i]});
                }
            }
        }

        private void AddSpinLoot(Player player, JArray loot, string gacha)
        {
            JObject spin = Rewards.FindSpin(_server, gacha);
            if (spin != null)
            {
                foreach (JObject entry in Rewards.Draw(_server, player, spin))
                {
                    loot.Add(entry);
                }
            }
        }

        private void Deliver(Player player, string id, string type, string title, JArray loot, int now, JObject extra)
        {
            Messages(player)[id] = new JObject
            {
                ["id"] = id,
                ["type"] = type,
                ["from"] = "Zaltanix",
                ["title"] = new JObject {["English"] = title},
                ["body"] = new JObject {["loot"] = loot, ["extra"] = extra},
                ["expiration"] = now + MessageLifetime
            };
        }

        private static JObject Messages(Player player)
        {
            return Player.Section(Player.Section(player.DynamicData, "inbox"), "messages");
        }

        private static bool Expired(JToken message, int now)
        {
            int expiration = (int?) message["expiration"] ?? 0;
            return expiration > 0 && expiration < now;
        }

        #endregion

        #region Quests

        private JObject RefreshQuests(Player player, IDictionary<string, string> form)
        {
            int now = _server.Clock();
            Outcome outcome = new Outcome(player);
            JObject groups = Player.Section(player.DynamicData, "questGroups");
            foreach (JProperty template in Section(_server.StaticData, "questGroups"))
            {
                if (groups[template.Name] == null && (bool?) template.Value["active_on_register"] == true && IsActive(template.Value, now))
                {
                    groups[template.Name] = new JObject {["id"] = template.Name, ["template_id"] = template.Name, ["start_date"] = now, ["refresh_time"] = now, ["quests"] = new JArray()};
                }
            }
            foreach (JProperty group in groups.Properties().ToList())
            {
                JObject template = _server.StaticData["questGroups"]?[group.Name] as JObject;
                if (template == null)
                {
                    continue;
                }
                JObject data = (JObject) group.Value;
                List<string> slots = Rewards.Strings(data["quests"]).ToList();
                for (int i = slots.Count; i < Math.Max(1, (int?) template["active_quests"] ?? 1); i++)
                {
                    slots.Add(group.Name + "-" + (i + 1).ToString(CultureInfo.InvariantCulture));
                }
                data["quests"] = new JArray(slots);
                foreach (string slot in slots)
                {
                    JToken quest = player.DynamicData["quests"]?[slot];
                    if (quest == null || ((bool?) quest["claimed"] == true && now >= (int) quest["start_time"] + Period(template)))
                    {
                        NewQuest(player, template, slots, slot, ChooseQuest(player, template, slots, slot), now);
                    }
                }
                UpdateRefreshTime(player, group.Name);
            }
            Evaluate(player, outcome, now);
            foreach (JProperty group in groups.Properties())
            {
                outcome.Dynamic("questGroups", group.Name);
                foreach (string slot in Rewards.Strings(group.Value["quests"]))
                {
                    outcome.Dynamic("quests", slot);
                }
            }
            return outcome.Reply();
        }

        private JObject ClaimQuest(Player player, IDictionary<string, string> form)
        {
            int now = _server.Clock();
            string groupId = Server.Parameter(form, "questGroup");
            string questId = Server.Parameter(form, "questId");
            JObject group = player.DynamicData["questGroups"]?[groupId] as JObject;
            JObject template = _server.StaticData["questGroups"]?[groupId] as JObject;
            if (group == null || template == null)
            {
                throw new CommandException(LiveOpsErrors.QuestGroupNotFound, "No quest group " + groupId);
            }
            if (!IsActive(template, now))
            {
                throw new CommandException(LiveOpsErrors.QuestGroupNotActive, "The quest group " + groupId + " is not running");
            }
            JObject quest = player.DynamicData["quests"]?[questId] as JObject;
            if (quest == null || !Rewards.Strings(group["quests"]).Contains(questId))
            {
                throw new CommandException(LiveOpsErrors.QuestNotFound, "No quest " + questId + " in the group " + groupId);
            }
            if ((bool?) quest["claimed"] == true)
            {
                throw new CommandException(LiveOpsErrors.QuestAlreadyClaimed, "The quest " + questId + " was already claimed");
            }
            Outcome outcome = new Outcome(player);
            Evaluate(player, outcome, now);
            if ((bool?) quest["completed"] != true || (int) quest["start_time"] > now)
            {
                throw new CommandException(LiveOpsErrors.QuestNotCompleted, "The quest " + questId + " is not completed");
            }
            JObject questTemplate = QuestTemplate((string) quest["template_id"]);
            string[] resources = Rewards.Strings(questTemplate["reward_resource"]);
            int[] amounts = Rewards.Ints(questTemplate["reward_amount"]);
            for (int i = 0; i < resources.Length && i < amounts.Length; i++)
            {
                Rewards.GiveResource(_server, player, outcome, resources[i], amounts[i]);
            }
            int firstGachaPrize = outcome.Prizes.Count;
            JObject spin = Rewards.FindSpin(_server, (string) questTemplate["reward_gacha"]);
            if (spin != null)
            {
                Rewards.GiveLoot(_server, player, outcome, Rewards.Draw(_server, player, spin));
            }
            if (Rewards.Strings(questTemplate["goal_check"]).Contains("WAIT"))
            {
                NewQuest(player, template, Rewards.Strings(group["quests"]).ToList(), questId, (string) quest["template_id"], now);
            }
            else
            {
                quest["claimed"] = true;
                if ((int) quest["start_time"] == 0)
                {
                    quest["start_time"] = now;
                }
            }
            UpdateRefreshTime(player, groupId);
            AddStatistic(player, UserContext, "QUESTS_CLAIMED", 1, outcome);
            Evaluate(player, outcome, now);
            outcome.Dynamic("quests", questId);
            outcome.Dynamic("questGroups", groupId);
            JObject reply = outcome.Reply();
            reply["questGachaReward"] = new JObject {["gacha"] = new JArray(outcome.Prizes.Skip(firstGachaPrize))};
            return reply;
        }

        private string ChooseQuest(Player player, JObject template, List<string> slots, string slot)
        {
            string[] quests = Rewards.Strings(template["quests"]);
            if (quests.Length == 0)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The quest group " + template["id"] + " has no quests");
            }
            HashSet<string> used = new HashSet<string>(slots.Where(s => s != slot).Select(s => (string) player.DynamicData["quests"]?[s]?["template_id"]));
            string[] free = quests.Where(q => !used.Contains(q)).ToArray();
            string[] candidates = free.Length > 0 ? free : quests;
            return candidates[_server.Random.Next(candidates.Length)];
        }

        private void NewQuest(Player player, JObject group, List<string> slots, string slot, string templateId, int now)
        {
            JObject template = QuestTemplate(templateId);
            string[] checks = Rewards.Strings(template["goal_check"]);
            string[] contexts = Rewards.Strings(template["goal_context"]);
            string[] parameters = Rewards.Strings(template["goal_parameter"]);
            int[] values = Rewards.Ints(template["goal_value"]);
            JArray start = new JArray();
            for (int i = 0; i < checks.Length; i++)
            {
                start.Add(checks[i] == "CHECK_STAT" && i < contexts.Length && i < parameters.Length ? Statistic(player, contexts[i], parameters[i]) : 0);
            }
            Player.Section(player.DynamicData, "quests")[slot] = new JObject
            {
                ["id"] = slot,
                ["template_id"] = templateId,
                ["start_time"] = now,
                ["goal_start_amount"] = start,
                ["progress"] = new JArray(checks.Select(c => 0f)),
                ["visual_progress"] = new JArray(values.Select(v => "0/" + v.ToString(CultureInfo.InvariantCulture))),
                ["completed"] = checks.All(c => c == "VIDEO"),
                ["claimed"] = false
            };
        }

        private void Evaluate(Player player, Outcome outcome, int now)
        {
            JObject quests = player.DynamicData["quests"] as JObject;
            if (quests == null)
            {
                return;
            }
            foreach (JProperty entry in quests.Properties())
            {
                JObject quest = (JObject) entry.Value;
                JObject template = _server.StaticData["quests"]?[(string) quest["template_id"] ?? string.Empty] as JObject;
                if (template == null || (bool?) quest["claimed"] == true || (bool?) quest["completed"] == true)
                {
                    continue;
                }
                string[] checks = Rewards.Strings(template["goal_check"]);
                string[] contexts = Rewards.Strings(template["goal_context"]);
                string[] parameters = Rewards.Strings(template["goal_parameter"]);
                int[] values = Rewards.Ints(template["goal_value"]);
                int[] start = Rewards.Ints(quest["goal_start_amount"]);
                JArray progress = new JArray();
                JArray visual = new JArray();
                bool completed = true;
                for (int i = 0; i < checks.Length && i < values.Length; i++)
                {
                    int current;
                    switch (checks[i])
                    {
                        case "CHECK_STAT":
                            current = Math.Max(0, Statistic(player, contexts[i], parameters[i]) - (i < start.Length ? start[i] : 0));
                            break;
                        case "WAIT":
                            current = Math.Max(0, now - (int) quest["start_time"]);
                            break;
                        case "VIDEO":
                            current = values[i];
                            break;
                        default:
                            current = 0;
                            break;
                    }
                    completed &= current >= values[i];
                    progress.Add(values[i] <= 0 ? 1f : Math.Min(1f, current / (float) values[i]));
                    visual.Add(Math.Min(current, values[i]).ToString(CultureInfo.InvariantCulture) + "/" + values[i].ToString(CultureInfo.InvariantCulture));
                }
                if (!JToken.DeepEquals(progress, quest["progress"]) || completed)
                {
                    quest["progress"] = progress;
                    quest["visual_progress"] = visual;
                    quest["completed"] = completed;
                    outcome.Dynamic("quests", entry.Name);
                }
            }
        }

        private void UpdateRefreshTime(Player player, string groupId)
        {
            JObject group = (JObject) player.DynamicData["questGroups"][groupId];
            JObject template = (JObject) _server.StaticData["questGroups"][groupId];
            IEnumerable<int> next = Rewards.Strings(group["quests"]).Select(s => player.DynamicData["quests"]?[s]).Where(q => q != null && (bool?) q["claimed"] == true).Select(q => (int) q["start_time"] + Period(template));
            group["refresh_time"] = next.DefaultIfEmpty((int) group["start_date"] + Period(template)).Min();
        }

        private JObject QuestTemplate(string id)
        {
            JObject template = _server.StaticData["quests"]?[id ?? string.Empty] as JObject;
            if (template == null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Unknown quest " + id);
            }
            return template;
        }

        private static int Period(JToken group)
        {
            int hours;
            return int.TryParse((string) group["manager_parameter"], NumberStyles.Integer, CultureInfo.InvariantCulture, out hours) && hours > 0 ? hours * 3600 : 24 * 3600;
        }

        private static bool IsActive(JToken group, int now)
        {
            int end = (int?) group["end_date"] ?? 0;
            return now >= ((int?) group["start_date"] ?? 0) && (end <= 0 || now < end);
        }

        #endregion

        #region Shop

        private JObject PurchaseInApp(Player player, IDictionary<string, string> form)
        {
            try
            {
                return CreditInApp(player, form);
            }
            catch (CommandException e)
            {
                return new JObject {["errorCode"] = e.ErrorCode, ["result"] = InAppResultError, ["message"] = e.Message};
            }
        }

        private JObject CreditInApp(Player player, IDictionary<string, string> form)
        {
            string sku = Server.Parameter(form, "sku");
            JToken inApp = Section(_server.StaticData, "inApps").Select(p => p.Value).FirstOrDefault(i => (string) i["sku"] == sku);
            if (inApp == null || sku.Length == 0)
            {
                throw new CommandException(LiveOpsErrors.InAppNotFound, "No in-app product has the sku " + sku);
            }
            Redeem(sku, Server.Parameter(form, "receipt"));
            Outcome outcome = new Outcome(player);
            for (int i = 1; i <= 3; i++)
            {
                Rewards.GiveResource(_server, player, outcome, (string) inApp["resource" + i], (int?) inApp["amount" + i] ?? 0);
            }
            int firstGachaPrize = outcome.Prizes.Count;
            JObject spin = Rewards.FindSpin(_server, (string) inApp["gacha"]);
            if (spin != null)
            {
                Rewards.GiveLoot(_server, player, outcome, Rewards.Draw(_server, player, spin));
            }
            AddStatistic(player, UserContext, "PURCHASES", 1, outcome);
            Evaluate(player, outcome, _server.Clock());
            JObject reply = outcome.Reply();
            reply["result"] = InAppResultOk;
            reply["prizes"] = new JArray(outcome.Prizes.Skip(firstGachaPrize));
            return reply;
        }

        private JObject PurchaseSale(Player player, IDictionary<string, string> form)
        {
            int now = _server.Clock();
            string saleId = Server.Parameter(form, "saleId");
            JObject sale = player.DynamicData["sales"]?[saleId] as JObject;
            if (sale == null)
            {
                throw new CommandException(LiveOpsErrors.SaleNotFound, "No sale " + saleId + " for this player");
            }
            if (now < ((int?) sale["start_date"] ?? 0) || now >= ((int?) sale["end_date"] ?? 0))
            {
                throw new CommandException(LiveOpsErrors.SaleNotActive, "The sale " + saleId + " is not running");
            }
            string key = player.IdUser + "/" + saleId;
            int purchases;
            _salePurchases.TryGetValue(key, out purchases);
            int maxPurchases = (int?) sale["max_purchases"] ?? 0;
            if (maxPurchases > 0 && purchases >= maxPurchases)
            {
                throw new CommandException(LiveOpsErrors.SaleSoldOut, "The sale " + saleId + " was bought " + purchases + " times already");
            }
            JToken inApp = _server.StaticData["inApps"]?[(string) sale["inapp"] ?? string.Empty];
            if (inApp == null)
            {
                throw new CommandException(LiveOpsErrors.InAppNotFound, "The sale " + saleId + " names no known in-app product");
            }
            Redeem((string) inApp["sku"], Server.Parameter(form, "receipt"));
            Outcome outcome = new Outcome(player);
            string[] resources = Rewards.Strings(sale["resource"]);
            int[] amounts = Rewards.Ints(sale["resource_amount"]);
            if (resources.Length == 0)
            {
                resources = new[] {(string) inApp["resource1"], (string) inApp["resource2"], (string) inApp["resource3"]};
                amounts = new[] {(int?) inApp["amount1"] ?? 0, (int?) inApp["amount2"] ?? 0, (int?) inApp["amount3"] ?? 0};
            }
            for (int i = 0; i < resources.Length && i < amounts.Length; i++)
            {
                Rewards.GiveResource(_server, player, outcome, resources[i], amounts[i]);
            }
            foreach (string resource in Rewards.Strings(sale["fill_warehouses"]))
            {
                int capacity = ResourceCommands.Capacity(_server, player, resource);
                if (player.GetResource(resource) < capacity)
                {
                    player.SetResource(resource, capacity);
                    outcome.Resource(resource);
                }
            }
            int firstGachaPrize = outcome.Prizes.Count;
            JObject spin = Rewards.FindSpin(_server, (string) sale["featured_spin"]) ?? Rewards.FindSpin(_server, (string) inApp["gacha"]);
            if (spin != null)
            {
                Rewards.GiveLoot(_server, player, outcome, Rewards.Draw(_server, player, spin));
            }
            _salePurchases[key] = ++purchases;
            if (maxPurchases > 0 && purchases >= maxPurchases)
            {
                sale["end_date"] = now;
                outcome.Dynamic("sales", saleId);
            }
            AddStatistic(player, UserContext, "PURCHASES", 1, outcome);
            Evaluate(player, outcome, now);
            JObject reply = outcome.Reply();
            reply["prizes"] = new JArray(outcome.Prizes.Skip(firstGachaPrize));
            return reply;
        }

        private void Redeem(string sku, string receipt)
        {
            if (!Billing.Store.Verify(sku, receipt))
            {
                throw new CommandException(LiveOpsErrors.InAppNotPaid, "The store issued no paid receipt " + receipt + " for " + sku);
            }
            if (!_redeemedReceipts.Add(receipt))
            {
                throw new CommandException(LiveOpsErrors.InAppReceiptUsed, "The receipt " + receipt + " was already credited");
            }
        }

        private JObject PurchaseIncrementalSale(Player player, IDictionary<string, string> form)
        {
            string saleId = Server.Parameter(form, "incrementalSaleId");
            int count = Server.IntParameter(form, "itemsBought");
            JObject sale = player.DynamicData["incrementalSales"]?[saleId] as JObject;
            if (sale == null)
            {
                throw new CommandException(LiveOpsErrors.IncrementalSaleNotFound, "No incremental sale " + saleId + " for this player");
            }
            if (_server.Clock() >= ((int?) sale["end_date"] ?? 0))
            {
                throw new CommandException(LiveOpsErrors.IncrementalSaleEnded, "The incremental sale " + saleId + " has ended");
            }
            int bought = (int?) sale["times_purchased"] ?? 0;
            if (count <= 0)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "At least one item is bought");
            }
            if (bought + count > ((int?) sale["limit"] ?? 0))
            {
                throw new CommandException(LiveOpsErrors.IncrementalSaleLimit, "The incremental sale " + saleId + " has " + ((int?) sale["limit"] - bought) + " items left");
            }
            int cost = 0;
            for (int i = 1; i <= count; i++)
            {
                cost += ((int?) sale["base_price"] ?? 0) * (bought + i) * ((int?) sale["multiplier"] ?? 1);
            }
            Outcome outcome = new Outcome(player);
            string resource = (string) sale["resource"];
            ResourceCommands.Spend(player, resource, cost);
            outcome.Resource(resource);
            Rewards.GiveItem(_server, player, outcome, (string) sale["prize"], ((int?) sale["amount"] ?? 0) * count, "FRAGMENTS");
            sale["times_purchased"] = bought + count;
            outcome.Dynamic("incrementalSales", saleId);
            JObject reply = outcome.Reply();
            JToken prize = outcome.Prizes.LastOrDefault();
            reply["items_created"] = Numbered(prize?["items_created"]);
            reply["characters_created"] = Numbered(prize?["characters_created"]);
            return reply;
        }

        private static JObject Numbered(JToken ids)
        {
            return new JObject(Rewards.Strings(ids).Select((id, i) => new JProperty(i.ToString(CultureInfo.InvariantCulture), id)));
        }

        private JObject PurchaseInGame(Player player, IDictionary<string, string> form)
        {
            string id = Server.Parameter(form, "inGameId");
            JToken inGame = _server.StaticData["inGames"]?[id];
            if (inGame == null || id.Length == 0)
            {
                throw new CommandException(LiveOpsErrors.InGameNotFound, "No in-game product " + id);
            }
            Outcome outcome = new Outcome(player);
            string resource = (string) inGame["resource"];
            ResourceCommands.Spend(player, resource, (int?) inGame["amount"] ?? 0);
            outcome.Resource(resource);
            Rewards.GiveResource(_server, player, outcome, (string) inGame["result_resource"], (int?) inGame["amount_result"] ?? 0);
            AddStatistic(player, UserContext, "PURCHASES_INGAME", 1, outcome);
            Evaluate(player, outcome, _server.Clock());
            return outcome.Reply();
        }

        #endregion

        #region Gacha

        private JObject Spin(Player player, IDictionary<string, string> form)
        {
            string spinId = Server.Parameter(form, "spinId");
            JObject spin = _server.StaticData["spins"]?[spinId] as JObject;
            if (spin == null || spinId.Length == 0)
            {
                throw new CommandException(LiveOpsErrors.SpinNotFound, "No gacha spin " + spinId);
            }
            if ((bool?) spin["active"] != true)
            {
                throw new CommandException(LiveOpsErrors.SpinNotActive, "The gacha spin " + spinId + " is not active");
            }
            int now = _server.Clock();
            if (now < UnixTime(spin["start_date"]) || now >= UnixTime(spin["end_date"]))
            {
                throw new CommandException(LiveOpsErrors.SpinInvalidDate, "The gacha spin " + spinId + " is not open now");
            }
            string resource = (string) spin["resource"];
            int amount = (int?) spin["amount"] ?? 0;
            if (player.GetResource(resource) < amount)
            {
                throw new CommandException(LiveOpsErrors.SpinNotEnoughResources, "Not enough " + resource + " to spin " + spinId);
            }
            Outcome outcome = new Outcome(player);
            if (amount > 0)
            {
                ResourceCommands.Spend(player, resource, amount);
                outcome.Resource(resource);
            }
            Rewards.GiveLoot(_server, player, outcome, Rewards.Draw(_server, player, spin));
            AddStatistic(player, UserContext, "GACHA_SPINS", 1, outcome);
            Evaluate(player, outcome, now);
            JObject reply = outcome.Reply();
            reply["prizes"] = outcome.Prizes;
            return reply;
        }

        private static int UnixTime(JToken date)
        {
            if (date == null || date.Type == JTokenType.Null)
            {
                return 0;
            }
            if (date.Type == JTokenType.Integer)
            {
                return (int) date;
            }
            DateTime time = date.Type == JTokenType.Date ? date.Value<DateTime>() : DateTime.Parse((string) date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            time = time.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(time, DateTimeKind.Utc) : time.ToUniversalTime();
            return (int) new DateTimeOffset(time).ToUnixTimeSeconds();
        }

        #endregion

        #region Horde event

        private JObject StartEvent(Player player, IDictionary<string, string> form)
        {
            string eventId = Server.Parameter(form, "eventId");
            JObject hordeEvent = RunningEvent(eventId);
            JObject data = EventData(player, eventId);
            if (MainCharacterLevel(player) < ((int?) hordeEvent["level_required"] ?? 0))
            {
                throw new CommandException(LiveOpsErrors.EventNotEnoughLevel, "The main character's level is below " + hordeEvent["level_required"]);
            }
            string[] costs = Rewards.Strings(hordeEvent["resource_cost_name"]);
            int[] amounts = Rewards.Ints(hordeEvent["resource_cost_amount"]);
            for (int i = 0; i < costs.Length && i < amounts.Length; i++)
            {
                if (player.GetResource(costs[i]) < amounts[i])
                {
                    throw new CommandException(LiveOpsErrors.EventNotEnoughResources, "Not enough " + costs[i] + " to play the event " + eventId);
                }
            }
            Outcome outcome = new Outcome(player);
            for (int i = 0; i < costs.Length && i < amounts.Length; i++)
            {
                ResourceCommands.Spend(player, costs[i], amounts[i]);
                outcome.Resource(costs[i]);
            }
            JArray consumed = new JArray();
            string[] consumables = Rewards.Strings(hordeEvent["consumable_bonus_items"]);
            foreach (string consumable in consumables)
            {
                JObject item = Player.Section(player.DynamicData, "items").Properties().Select(p => p.Value).OfType<JObject>().FirstOrDefault(i => (string) i["templateId"] == consumable && (int?) i["quantity"] > 0);
                if (item != null)
                {
                    item["quantity"] = (int) item["quantity"] - 1;
                    outcome.Dynamic("items", (string) item["id"]);
                    consumed.Add(consumable);
                }
            }
            data["lastConsumedItems"] = consumed;
            int levels = Rewards.Strings(hordeEvent["levels"]).Length;
            data["currentLevel"] = Math.Max(0, Math.Min((int?) data["currentLevel"] ?? 0, levels - 1));
            HordePlay play = new HordePlay {EventId = eventId, Token = Guid.NewGuid().ToString("N")};
            _plays[player.IdUser] = play;
            player.User["lastBattleToken"] = play.Token;
            outcome.UserField("lastBattleToken");
            outcome.Dynamic("hordeEvents", eventId);
            return outcome.Reply();
        }

        private JObject EndEvent(Player player, IDictionary<string, string> form)
        {
            string eventId = Server.Parameter(form, "eventId");
            JObject hordeEvent = RunningEvent(eventId);
            JObject data = EventData(player, eventId);
            HordePlay play;
            if (!_plays.TryGetValue(player.IdUser, out play) || play.EventId != eventId)
            {
                throw new CommandException(LiveOpsErrors.EventNotPlaying, "No level of the event " + eventId + " is being played");
            }
            if (Server.Parameter(form, "token") != play.Token)
            {
                throw new CommandException(LiveOpsErrors.EventInvalidToken, "The token is not the one the level started with");
            }
            int scoreDelta = Server.IntParameter(form, "scoreDelta");
            bool completed;
            bool.TryParse(Server.Parameter(form, "completed"), out completed);
            _plays.Remove(player.IdUser);
            string[] levels = Rewards.Strings(hordeEvent["levels"]);
            int currentLevel = (int?) data["currentLevel"] ?? 0;
            JObject level = _server.StaticData["eventLevels"]?[levels[currentLevel]] as JObject;
            int allowed = level == null ? 0 : MaxScore(player, hordeEvent, level);
            if (scoreDelta < 0 || scoreDelta > allowed)
            {
                data["lastConsumedItems"] = new JArray();
                return new JObject
                {
                    ["errorCode"] = LiveOpsErrors.EventInvalidScore,
                    ["message"] = "The score " + scoreDelta + " is outside 0.." + allowed + " for the level " + levels[currentLevel],
                    ["score"] = data["score"]
                };
            }
            Outcome outcome = new Outcome(player);
            data["score"] = ((int?) data["score"] ?? 0) + scoreDelta;
            if (completed && currentLevel < levels.Length - 1)
            {
                data["currentLevel"] = currentLevel + 1;
            }
            data["lastConsumedItems"] = new JArray();
            outcome.Dynamic("hordeEvents", eventId);
            AddStatistic(player, UserContext, "HORDE_LEVELS_PLAYED", 1, outcome);
            if (completed)
            {
                AddStatistic(player, UserContext, "HORDE_LEVELS_WON", 1, outcome);
            }
            Evaluate(player, outcome, _server.Clock());
            JObject reply = outcome.Reply();
            reply["score"] = data["score"];
            reply["rankingData"] = Ranking(eventId, player);
            return reply;
        }

        private JObject RefreshRanking(Player player, IDictionary<string, string> form)
        {
            string eventId = Server.Parameter(form, "eventId");
            JObject hordeEvent = _server.StaticData["hordeEvents"]?[eventId] as JObject;
            if (hordeEvent == null)
            {
                throw new CommandException(LiveOpsErrors.EventNotFound, "No horde event " + eventId);
            }
            if (_server.Clock() > (int) hordeEvent["end_date"])
            {
                throw new CommandException(LiveOpsErrors.EventAlreadyFinished, "The horde event " + eventId + " has finished");
            }
            return new JObject {["rankingData"] = Ranking(eventId, player)};
        }

        private JObject RunningEvent(string eventId)
        {
            JObject hordeEvent = _server.StaticData["hordeEvents"]?[eventId] as JObject;
            if (hordeEvent == null || eventId.Length == 0 || (bool?) hordeEvent["test"] == true)
            {
                throw new CommandException(LiveOpsErrors.EventNotFound, "No horde event " + eventId);
            }
            int now = _server.Clock();
            if (now < (int) hordeEvent["start_date"])
            {
                throw new CommandException(LiveOpsErrors.EventNotStarted, "The horde event " + eventId + " has not started");
            }
            if (now > (int) hordeEvent["end_date"])
            {
                throw new CommandException(LiveOpsErrors.EventAlreadyFinished, "The horde event " + eventId + " has finished");
            }
            if (Rewards.Strings(hordeEvent["levels"]).Length == 0)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The horde event " + eventId + " has no levels");
            }
            return hordeEvent;
        }

        private static JObject EventData(Player player, string eventId)
        {
            JObject events = Player.Section(player.DynamicData, "hordeEvents");
            JObject data = events[eventId] as JObject;
            if (data == null)
            {
                data = new JObject {["id"] = eventId, ["score"] = 0, ["currentLevel"] = 0, ["lastConsumedItems"] = new JArray()};
                events[eventId] = data;
            }
            return data;
        }

        private int MaxScore(Player player, JObject hordeEvent, JObject level)
        {
            JToken regular = _server.StaticData["characters"]?[(string) hordeEvent["regular_enemies_template"] ?? string.Empty];
            JToken boss = _server.StaticData["characters"]?[(string) hordeEvent["boss_template"] ?? string.Empty];
            int score = 0;
            foreach (string waveId in Rewards.Strings(level["waves"]))
            {
                JToken wave = _server.StaticData["eventWaves"]?[waveId];
                if (wave == null)
                {
                    continue;
                }
                foreach (int enemyLevel in Rewards.Ints(wave["left_enemies_levels"]).Concat(Rewards.Ints(wave["right_enemies_levels"])).Where(l => l >= 1))
                {
                    score += Experience(regular, enemyLevel - 1);
                }
                int bossLevel = (int?) wave["boss_level"] ?? 0;
                if (bossLevel > 0)
                {
                    score += Experience(boss, bossLevel - 1);
                }
            }
            string[] items = Player.Section(player.DynamicData, "items").Properties().Select(p => p.Value).Where(i => ((int?) i["quantity"] ?? 0) > 0).Select(i => (string) i["templateId"]).ToArray();
            bool staticBonus = Rewards.Strings(hordeEvent["static_bonus_items"]).Any(items.Contains);
            string[] consumables = Rewards.Strings(hordeEvent["consumable_bonus_items"]);
            string[] types = Rewards.Strings(hordeEvent["consumable_type"]);
            string[] consumed = Rewards.Strings(player.DynamicData["hordeEvents"]?[(string) hordeEvent["id"]]?["lastConsumedItems"]);
            bool consumableBonus = consumables.Where((c, i) => i < types.Length && types[i] == "score").Any(consumed.Contains);
            return score * (staticBonus ? 2 : 1) * (consumableBonus ? 2 : 1);
        }

        private static int Experience(JToken character, int level)
        {
            int[] experience = Rewards.Ints(character?["experience_obtained"]);
            return experience.Length == 0 ? 0 : experience[Math.Min(level, experience.Length - 1)];
        }

        private static int MainCharacterLevel(Player player)
        {
            JToken main = player.DynamicData["main_player"] as JObject ?? player.DynamicData["characters"]?["MAIN_PLAYER-" + player.IdUser];
            return (int?) main?["level"] ?? 0;
        }

        private JObject Ranking(string eventId, Player player)
        {
            List<Player> ranked = _server.Players.Where(p => ((int?) p.DynamicData["hordeEvents"]?[eventId]?["score"] ?? 0) > 0)
                .OrderByDescending(p => (int) p.DynamicData["hordeEvents"][eventId]["score"]).ToList();
            JArray ranking = new JArray(ranked.Take(RankingSize).Select(p => new JObject
            {
                ["nick"] = p.Nick,
                ["ranking_score"] = p.DynamicData["hordeEvents"][eventId]["score"],
                ["level"] = MainCharacterLevel(p)
            }));
            return new JObject {["rankings"] = new JObject {[eventId] = new JObject {["ranking"] = ranking, ["position"] = ranked.IndexOf(player) + 1}}};
        }

        private int Position(string eventId, Player player)
        {
            return (int) Ranking(eventId, player)["rankings"][eventId]["position"];
        }

        #endregion

        private static IEnumerable<JProperty> Section(JObject data, string name)
        {
            JObject section = data[name] as JObject;
            return section == null ? Enumerable.Empty<JProperty>() : section.Properties().ToList();
        }
    }
}
