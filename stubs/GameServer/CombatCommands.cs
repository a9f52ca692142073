// Stand-in for the game server's matchmaking and battle services (the Zaltanix game server is not available here): opponents drawn from the players it holds (or bots it generates from the new-player data), attacks with plunder and elo, PvE chapter results and the arena elo ranking.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal class CombatCommands
    {
        private const string GlobalRanking = "GLOBAL";
        private const string Elo = "elo";

        private static readonly Dictionary<char, string> LevelRooms = new Dictionary<char, string>
        {
            {'a', "supermarket_a"}, {'b', "supermarket_b"}, {'c', "supermarket_c"}, {'h', "headquarters"}, {'j', "junkyard"}, {'s', "stairs"},
            {'w', "warehouse"}, {'f', "fakeWarehouse"}, {'o', "orchard"}, {'y', "cannon_room"}, {'m', "machinegun_room"}, {'g', "splash_room"}
        };

        private static readonly string[] RivalSections = {"baseCamps", "buildings", "rooms", "improvements", "characters", "main_player", "main_player_id"};

        private readonly Server _server;
        private readonly Dictionary<Player, Attack> _attacks = new Dictionary<Player, Attack>();
        private readonly HashSet<Player> _actives = new HashSet<Player>();
        private JObject _chapters;
        private JObject _levels;

        private class Attack
        {
            public Player Rival;
            public string Token;
            public JObject Plunderables;
            public int EloOnVictory;
            public int EloOnDefeat;
            public int Expires;
            public bool Cancelled;
        }

        private CombatCommands(Server server)
        {
            _server = server;
        }

        public static void Install(Server server)
        {
            CombatCommands commands = new CombatCommands(server);
            server.Register("/Matchmaking/AddToActives", commands.AddToActives);
            server.Register("/Matchmaking/RefreshEnemies", commands.RefreshEnemies);
            server.Register("/Matchmaking/AttackEnemy", commands.AttackEnemy);
            server.Register("/Matchmaking/CancelAttack", commands.CancelAttack);
            server.Register("/Matchmaking/BattleEnd", commands.BattleEnd);
            server.Register("/User/EndLevel", commands.EndLevel);
            server.Register("/Ranking/Get", commands.GetRanking);
        }

        private JObject Settings
        {
            get { return _server.StaticData["matchmaking"] as JObject ?? new JObject(); }
        }

        private JObject AddToActives(Player player, IDictionary<string, string> form)
        {
            _actives.Add(player);
            return new JObject();
        }

        private JObject RefreshEnemies(Player player, IDictionary<string, string> form)
        {
            int elo = player.GetResource(Elo);
            List<Player> candidates = Candidates(player).ToList();
            if (candidates.Count == 0)
            {
                candidates = Enumerable.Range(0, Setting("bots", 3)).Select(i => CreateBot(elo)).ToList();
            }
            JObject enemies = new JObject();
            foreach (Player enemy in candidates.OrderBy(p => Math.Abs(p.GetResource(Elo) - elo)).ThenBy(p => _server.Random.Next()).Take(Setting("enemies", 3)))
            {
                enemies[enemy.IdUser] = new JObject {["id_user"] = enemy.IdUser, ["elo"] = enemy.GetResource(Elo), ["level"] = MainLevel(enemy), ["nick"] = enemy.Nick};
            }
            player.DynamicData["enemies"] = enemies;
            return new JObject {["dynamicData"] = new JObject {["enemies"] = enemies.DeepClone()}};
        }

        private JObject AttackEnemy(Player player, IDictionary<string, string> form)
        {
            Player rival = _server.FindPlayer(Server.Parameter(form, "enemyId"));
            if (rival == null || rival.Banned)
            {
                throw new CommandException(ServerErrors.UserNotFound, "Unknown enemy " + Server.Parameter(form, "enemyId"));
            }
            if (rival == player)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "A player does not attack himself");
            }
            if (IsUnderAttack(rival, player))
            {
                throw new CommandException(CombatErrors.RivalBusy, "User " + rival.IdUser + " is already under attack");
            }
            int minLevel = (int?) _server.StaticData["configuration"]?["pvp_min_level"] ?? 0;
            if (BaseRules.MainBuildingLevel(player) < minLevel)
            {
                throw new CommandException(CombatErrors.PvpLevel, "PvP needs the main building at level " + minLevel);
            }
            Outcome outcome = new Outcome(player);
            PayAttack(player, outcome);
            int expected = (int) Math.Round(Setting("elo_k_factor", 32) * Expected(player.GetResource(Elo), rival.GetResource(Elo)));
            Attack attack = new Attack
            {
                Rival = rival,
                Token = Guid.NewGuid().ToString("N"),
                Plunderables = Plunderables(rival),
                EloOnVictory = Math.Max(1, Setting("elo_k_factor", 32) - expected),
                EloOnDefeat = Math.Min(player.GetResource(Elo), expected),
                Expires = _server.Clock() + Setting("attack_timeout", 600)
            };
            _attacks[player] = attack;
            player.User["lastBattleToken"] = attack.Token;
            outcome.UserField("lastBattleToken");
            JObject reply = outcome.Reply();
            reply["plunderables"] = attack.Plunderables.DeepClone();
            reply["eloOnVictory"] = attack.EloOnVictory;
            reply["eloOnDefeat"] = attack.EloOnDefeat;
            reply["rival"] = RivalUser(rival);
            reply["dynamicData"] = RivalBase(rival);
            return reply;
        }

        private JObject CancelAttack(Player player, IDictionary<string, string> form)
        {
            Attack attack = CurrentAttack(player, Server.Parameter(form, "enemyId"));
            attack.Cancelled = true;
            return new JObject();
        }

        private JObject BattleEnd(Player player, IDictionary<string, string> form)
        {
            bool victory = IsTrue(Server.Parameter(form, "victory"));
            List<string> warehouses = Strings(BaseRules.ParseParameter(form, "warehouses"), "warehouses");
            if (IsTrue(Server.Parameter(form, "tutorial")))
            {
                return TutorialBattleEnd(player, form, victory, warehouses);
            }
            Attack attack = CurrentAttack(player, Server.Parameter(form, "rivalId"));
            if (attack.Token != Server.Parameter(form, "battleToken"))
            {
                throw new CommandException(CombatErrors.NoAttack, "The battle token is not the one of the attack on " + attack.Rival.IdUser);
            }
            _attacks.Remove(player);
            Outcome outcome = new Outcome(player);
            outcome.Resource(Elo);
            if (attack.Cancelled)
            {
                return BattleReply(outcome, 0, 0);
            }
            Player rival = attack.Rival;
            JObject revenge = Revenge(player, rival, Server.Parameter(form, "revengeFor"));
            string resource = PlunderResource;
            int plundered = Math.Min(Sum(attack.Plunderables, warehouses), rival.GetResource(resource));
            rival.SetResource(resource, rival.GetResource(resource) - plundered);
            int gained = BaseRules.AddResource(_server, player, resource, plundered);
            outcome.Resource(resource);
            int eloDelta = victory ? attack.EloOnVictory : -Math.Min(attack.EloOnDefeat, player.GetResource(Elo));
            player.SetResource(Elo, player.GetResource(Elo) + eloDelta);
            rival.SetResource(Elo, Math.Max(0, rival.GetResource(Elo) - eloDelta));
            if (revenge != null)
            {
                revenge["revengeAvailable"] = false;
                outcome.Dynamic("combatLogEntries", (string) revenge["id"]);
            }
            JObject log = Player.Section(player.DynamicData, "combatLogEntries");
            HashSet<string> logged = new HashSet<string>(log.Properties().Select(p => p.Name));
            SocialCommands.RecordBattle(_server, player, rival, revenge != null ? "revenge" : "pvp", victory, eloDelta, new Dictionary<string, int> {{resource, plundered}}, AttackingCharacters(form));
            foreach (string id in log.Properties().Select(p => p.Name).Where(id => !logged.Contains(id)))
            {
                outcome.Dynamic("combatLogEntries", id);
            }
            return BattleReply(outcome, eloDelta, gained);
        }

        private JObject TutorialBattleEnd(Player player, IDictionary<string, string> form, bool victory, List<string> warehouses)
        {
            string levelId = Server.Parameter(form, "rivalId");
            JObject plunderables = LevelPlunderables(Level(levelId));
            Outcome outcome = new Outcome(player);
            int gained = BaseRules.AddResource(_server, player, PlunderResource, Sum(plunderables, warehouses));
            outcome.Resource(PlunderResource);
            string progressId = Server.Parameter(form, "progress");
            if (victory && progressId.Length > 0 && progressId != "none")
            {
                JObject progress = Player.Section(player.DynamicData, "progress");
                progress[progressId] = new JObject {["id"] = progressId, ["currentLevel"] = ((int?) progress[progressId]?["currentLevel"] ?? 0) + 1};
                outcome.Dynamic("progress", progressId);
            }
            return BattleReply(outcome, 0, gained);
        }

        private JObject BattleReply(Outcome outcome, int eloDelta, int gained)
        {
            JObject reply = outcome.Reply();
            reply["eloDelta"] = eloDelta;
            reply["battleResponse"] = new JObject {["gacha"] = Prizes(PlunderResource, gained)};
            return reply;
        }

        private JObject EndLevel(Player player, IDictionary<string, string> form)
        {
            string chapterId = Server.Parameter(form, "id");
            JObject chapter = Chapters[chapterId] as JObject;
            if (chapter == null)
            {
                throw new CommandException(CombatErrors.ChapterNotFound, "Unknown chapter " + chapterId);
            }
            string[] levels = Rewards.Strings(chapter["levels"]);
            int level = Server.IntParameter(form, "currentLevel");
            JObject progress = Player.Section(player.DynamicData, "progress");
            int? done = (int?) progress[chapterId]?["currentLevel"];
            int next = done == null ? 0 : Math.Min(done.Value + 1, levels.Length - 1);
            if (level != next)
            {
                throw new CommandException(CombatErrors.LevelLocked, "Chapter " + chapterId + " plays level " + next + ", not " + level);
            }
            Outcome outcome = new Outcome(player);
            PayAttack(player, outcome);
            int gained = 0;
            if (IsTrue(Server.Parameter(form, "victory")))
            {
                if (done == null || level > done.Value)
                {
                    gained = BaseRules.AddResource(_server, player, PlunderResource, Sum(LevelPlunderables(Level(levels[level])), null));
                    outcome.Resource(PlunderResource);
                }
                progress[chapterId] = new JObject {["id"] = chapterId, ["currentLevel"] = Math.Max(done ?? 0, level)};
                outcome.Dynamic("progress", chapterId);
            }
            JObject reply = outcome.Reply();
            reply["endLevelResponse"] = new JObject {["gacha"] = Prizes(PlunderResource, gained)};
            return reply;
        }

        private JObject GetRanking(Player player, IDictionary<string, string> form)
        {
            string rankingId = Server.Parameter(form, "rankingId");
            if (rankingId != GlobalRanking)
            {
                throw new CommandException(CombatErrors.RankingNotFound, "Unknown ranking " + rankingId);
            }
            List<Player> ranked = _server.Players.Where(p => !p.Banned).OrderByDescending(p => p.GetResource(Elo)).ThenBy(p => p.IdUser).ToList();
            JArray ranking = new JArray(ranked.Take(Setting("ranking_size", 50)).Select(p => new JObject
            {
                ["nick"] = p.Nick,
                ["ranking_score"] = p.GetResource(Elo),
                ["level"] = MainLevel(p)
            }));
            JObject model = new JObject {["ranking"] = ranking, ["position"] = ranked.IndexOf(player) + 1};
            return new JObject {["rankingData"] = new JObject {["rankings"] = new JObject {[rankingId] = model}}};
        }

        private IEnumerable<Player> Candidates(Player player)
        {
            return _server.Players.Where(p => p != player && !p.Banned && (_actives.Contains(p) || ((int?) p.User["tutorialFinishTime"] ?? -1) >= 0) && !IsUnderAttack(p, player));
        }

        private Player CreateBot(int elo)
        {
            Player bot = _server.CreatePlayer("bot-" + Guid.NewGuid().ToString("N"));
            int spread = Setting("bot_elo_spread", 100);
            bot.SetResource(Elo, Math.Max(0, elo + _server.Random.Next(-spread, spread + 1)));
            bot.User["tutorialFinishTime"] = _server.Clock();
            _actives.Add(bot);
            return bot;
        }

        private bool IsUnderAttack(Player rival, Player attacker)
        {
            int now = _server.Clock();
            return _attacks.Any(a => a.Key != attacker && a.Value.Rival == rival && !a.Value.Cancelled && a.Value.Expires > now);
        }

        private Attack CurrentAttack(Player player, string rivalId)
        {
            Attack attack;
            if (!_attacks.TryGetValue(player, out attack) || attack.Rival.IdUser != rivalId)
            {
                throw new CommandException(CombatErrors.NoAttack, "No attack on " + rivalId + " is in progress");
            }
            return attack;
        }

        private void PayAttack(Player player, Outcome outcome)
        {
            JObject cost = Settings["attack_cost"] as JObject;
            foreach (JProperty price in cost == null ? Enumerable.Empty<JProperty>() : cost.Properties())
            {
                ResourceCommands.Spend(player, price.Name, (int) price.Value);
                outcome.Resource(price.Name);
            }
        }

        private JObject Plunderables(Player rival)
        {
            List<JObject> warehouses = BaseRules.Rooms(rival).Properties().Select(p => p.Value).OfType<JObject>().Where(r => (string) r["templateId"] == "warehouse" || (string) r["templateId"] == "fakeWarehouse").ToList();
            List<JObject> real = warehouses.Where(r => (string) r["templateId"] == "warehouse").ToList();
            int total = (int) Math.Floor(rival.GetResource(PlunderResource) * ((double?) Settings["plunder_share"] ?? 0.2));
            JObject plunderables = new JObject();
            foreach (JObject room in warehouses)
            {
                int index = real.IndexOf(room);
                plunderables[(string) room["id"]] = index < 0 ? 0 : total / real.Count + (index == 0 ? total % real.Count : 0);
            }
            return plunderables;
        }

        private JObject Revenge(Player player, Player rival, string entryId)
        {
            if (string.IsNullOrEmpty(entryId))
            {
                return null;
            }
            JObject entry = player.DynamicData["combatLogEntries"]?[entryId] as JObject;
            if (entry == null || (bool?) entry["isDefense"] != true || (bool?) entry["revengeAvailable"] != true || (string) entry["opponentId"] != rival.IdUser)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Combat log entry " + entryId + " offers no revenge on " + rival.IdUser);
            }
            return entry;
        }

        private static JObject RivalUser(Player rival)
        {
            JObject user = new JObject();
            foreach (string field in new[] {"id_user", "nick", "resources", "arena_rank", "clanId", "clanName", "clanVisuals"})
            {
                if (rival.User[field] != null)
                {
                    user[field] = rival.User[field].DeepClone();
                }
            }
            return user;
        }

        private static JObject RivalBase(Player rival)
        {
            JObject data = new JObject();
            foreach (string section in RivalSections)
            {
                if (rival.DynamicData[section] != null)
                {
                    data[section] = rival.DynamicData[section].DeepClone();
                }
            }
            IEnumerable<JObject> characters = (rival.DynamicData["characters"] as JObject)?.Properties().Select(p => p.Value).OfType<JObject>() ?? Enumerable.Empty<JObject>();
            JObject inventories = new JObject();
            HashSet<string> itemIds = new HashSet<string>();
            foreach (JObject character in characters)
            {
                itemIds.UnionWith(Rewards.Strings(character["equipped_items"]));
                foreach (string inventoryId in Rewards.Strings(character["inventories"]))
                {
                    JObject inventory = rival.DynamicData["inventories"]?[inventoryId] as JObject;
                    if (inventory != null)
                    {
                        inventories[inventoryId] = inventory.DeepClone();
                        itemIds.UnionWith((inventory["slots"] as JArray ?? new JArray()).OfType<JObject>().Select(s => (string) s["itemId"]).Where(id => !string.IsNullOrEmpty(id)));
                    }
                }
            }
            data["inventories"] = inventories;
            data["items"] = new JObject(itemIds.Where(id => rival.DynamicData["items"]?[id] != null).Select(id => new JProperty(id, rival.DynamicData["items"][id].DeepClone())));
            return data;
        }

        private JObject LevelPlunderables(JObject level)
        {
            string[] cells = Rewards.Strings(level["rooms"]);
            int width = (int?) _server.StaticData["baseCamps"]?["default_base_camp"]?["width"] ?? 0;
            int height = width == 0 ? 0 : cells.Length / width;
            bool[,] mask = new bool[width, height];
            JObject plunderables = new JObject();
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    string code = cells[y * width + x];
                    string roomName;
                    if (mask[x, y] || string.IsNullOrEmpty(code) || !LevelRooms.TryGetValue(code[0], out roomName))
                    {
                        continue;
                    }
                    JToken building = _server.StaticData["buildings"]?[(string) _server.StaticData["rooms"]?[roomName]?["building_static_id"] ?? string.Empty];
                    for (int i = x; i < Math.Min(width, x + ((int?) building?["width"] ?? 1)); i++)
                    {
                        for (int j = y; j < Math.Min(height, y + ((int?) building?["height"] ?? 1)); j++)
                        {
                            mask[i, j] = true;
                        }
                    }
                    int stored;
                    if (roomName == "warehouse" || roomName == "fakeWarehouse")
                    {
                        plunderables[level["id"] + "_" + roomName + x + "_" + y] = int.TryParse(code.Substring(1), out stored) ? stored : 0;
                    }
                }
            }
            return plunderables;
        }

        private JObject Level(string id)
        {
            JObject level = string.IsNullOrEmpty(id) ? null : Levels[id] as JObject;
            if (level == null)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Unknown PvE level " + id);
            }
            return level;
        }

        private JObject Chapters
        {
            get { return _chapters ?? (_chapters = PvEData("chaptersJson")); }
        }

        private JObject Levels
        {
            get { return _levels ?? (_levels = PvEData("levelsJson")); }
        }

        private JObject PvEData(string name)
        {
            string file = Path.Combine(_server.DataPath, name + ".json");
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
        }

        private string PlunderResource
        {
            get { return (string) Settings["plunder_resource"] ?? "materials"; }
        }

        private int Setting(string name, int fallback)
        {
            return (int?) Settings[name] ?? fallback;
        }

        private static double Expected(int elo, int rivalElo)
        {
            return 1d / (1d + Math.Pow(10d, (rivalElo - elo) / 400d));
        }

        private static int MainLevel(Player player)
        {
            return (int?) player.DynamicData["main_player"]?["level"] ?? 0;
        }

        private static int Sum(JObject plunderables, IEnumerable<string> warehouses)
        {
            int total = 0;
            foreach (string id in warehouses ?? plunderables.Properties().Select(p => p.Name))
            {
                JToken amount = plunderables[id];
                if (amount == null)
                {
                    throw new CommandException(ServerErrors.InvalidParameters, "Room " + id + " is no warehouse of this battle");
                }
                total += (int) amount;
            }
            return total;
        }

        private static JArray Prizes(string resource, int amount)
        {
            return amount <= 0 ? new JArray() : new JArray(new JObject {["type"] = "NORMAL", ["json"] = resource, ["value"] = amount, ["previous_value"] = 0, ["is_new"] = false});
        }

        private static Dictionary<string, int> AttackingCharacters(IDictionary<string, string> form)
        {
            JObject characters = Server.Parameter(form, "attackingCharacters").StartsWith("{") ? BaseRules.ParseParameter(form, "attackingCharacters") as JObject : null;
            return characters == null ? new Dictionary<string, int>() : characters.Properties().Where(p => p.Value.Type == JTokenType.Integer).ToDictionary(p => p.Name, p => (int) p.Value);
        }

        private static List<string> Strings(JToken values, string name)
        {
            if (values.Type == JTokenType.Null)
            {
                return new List<string>();
            }
            JArray array = values as JArray;
            if (array == null || array.Any(v => v.Type != JTokenType.String))
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Parameter " + name + " is not a list of ids");
            }
            return array.Select(v => (string) v).Distinct().ToList();
        }

        private static bool IsTrue(string value)
        {
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
