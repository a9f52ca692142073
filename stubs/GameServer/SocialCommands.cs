// Stand-in for the game server's social services (the Zaltanix game server is not available here): clans (suggestions, search, create, join, leave, kick with the join cooldown) and the combat log, kept for all players of the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class ClanErrors
    {
        public const int ClanNotFound = 701;
        public const int ClanFull = 702;
        public const int ClanNameInUse = 703;
        public const int ClanInvalidName = 704;
        public const int ClanAlreadyMember = 705;
        public const int ClanNotMember = 706;
        public const int ClanNotLeader = 707;
        public const int ClanInCooldownToLeave = 708;
    }

    public class SocialCommands
    {
        public const string NoClan = "none";
        public const int JoinCooldown = 24 * 3600;
        public const int MaxMembers = 50;
        private const int MinNameLength = 3;
        private const int MaxNameLength = 20;
        private const int Suggestions = 10;
        private const int CombatLogSize = 50;

        private readonly Server _server;
        private readonly Dictionary<string, JObject> _clans = new Dictionary<string, JObject>();
        private readonly Dictionary<string, int> _joinAvailableAt = new Dictionary<string, int>();
        private int _lastClanId;

        private SocialCommands(Server server)
        {
            _server = server;
        }

        public static void Install(Server server)
        {
            SocialCommands commands = new SocialCommands(server);
            server.Register("/Clan/Suggestions", commands.Suggest);
            server.Register("/Clan/Find", commands.Find);
            server.Register("/Clan/Get", commands.Get);
            server.Register("/Clan/Create", commands.Create);
            server.Register("/Clan/Join", commands.Join);
            server.Register("/Clan/Leave", commands.Leave);
            server.Register("/Clan/Kick", commands.Kick);
        }

        // The other players of the world, their clans and their raids on the players already there (Data/World), registered and played as any player is (the typed run and the tests that meet them seed them).
        public static void SeedWorld(Server server)
        {
            JObject world = new JObject();
            foreach (string file in Directory.GetFiles(Path.Combine(server.DataPath, "World"), "*.json").OrderBy(f => f))
            {
                world.Merge(JObject.Parse(File.ReadAllText(file)));
            }
            if (server.Players.Any(p => world["players"].Any(seed => (string) seed["device"] == p.Device)))
            {
                return;
            }
            Player[] own = server.Players.ToArray();
            Dictionary<string, string> sessions = new Dictionary<string, string>();
            foreach (JObject seed in world["players"].OfType<JObject>())
            {
                Player player = server.CreatePlayer((string) seed["device"]);
                server.OpenSession(player);
                player.SetResource("elo", (int) seed["elo"]);
                sessions[player.Device] = player.Session;
                server.Handle("/User/UpdateNick", new Dictionary<string, string> {["session"] = player.Session, ["nick"] = (string) seed["nick"]});
            }
            foreach (JObject clan in world["clans"].OfType<JObject>())
            {
                JObject created = JObject.Parse(server.Handle("/Clan/Create", new Dictionary<string, string>
                {
                    ["session"] = sessions[(string) clan["leader"]], ["name"] = (string) clan["name"], ["description"] = (string) clan["description"], ["visuals"] = clan["visuals"].ToString()
                }));
                foreach (string member in clan["members"].Values<string>())
                {
                    server.Handle("/Clan/Join", new Dictionary<string, string> {["session"] = sessions[member], ["clanId"] = (string) created["clan"]["id"]});
                }
            }
            foreach (Player defender in own)
            {
                foreach (string raider in world["raids"].Values<string>())
                {
                    server.Handle("/Matchmaking/AttackEnemy", new Dictionary<string, string> {["session"] = sessions[raider], ["enemyId"] = defender.IdUser});
                    server.Handle("/Matchmaking/BattleEnd", new Dictionary<string, string>
                    {
                        ["session"] = sessions[raider], ["rivalId"] = defender.IdUser, ["victory"] = "true", ["warehouses"] = "[]",
                        ["battleToken"] = (string) server.Players.First(p => p.Device == raider).User["lastBattleToken"]
                    });
                }
            }
        }

        #region Clans

        private JObject Suggest(Player player, IDictionary<string, string> form)
        {
            string own = ClanId(player);
            return ClansReply(_clans.Values.Where(c => (string) c["id"] != own && Members(c).Count < (int) c["maxMembers"]).OrderByDescending(c => (int) c["score"]).Take(Suggestions));
        }

        private JObject Find(Player player, IDictionary<string, string> form)
        {
            string name = Server.Parameter(form, "name").Trim();
            if (name.Length == 0)
            {
                throw new CommandException(ClanErrors.ClanInvalidName, "A search needs a name");
            }
            return ClansReply(_clans.Values.Where(c => ((string) c["name"]).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).OrderByDescending(c => (int) c["score"]));
        }

        private JObject Get(Player player, IDictionary<string, string> form)
        {
            return new JObject {["clan"] = Clan(Server.Parameter(form, "clanId")).DeepClone()};
        }

        private JObject Create(Player player, IDictionary<string, string> form)
        {
            string name = Server.Parameter(form, "name").Trim();
            if (name.Length < MinNameLength || name.Length > MaxNameLength)
            {
                throw new CommandException(ClanErrors.ClanInvalidName, "A clan name has " + MinNameLength + " to " + MaxNameLength + " characters");
            }
            JObject refusal = Refusal(player);
            if (refusal != null)
            {
                return refusal;
            }
            if (_clans.Values.Any(c => string.Equals((string) c["name"], name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new CommandException(ClanErrors.ClanNameInUse, "The clan name " + name + " is taken");
            }
            JObject visuals;
            try
            {
                visuals = Server.Parameter(form, "visuals").Length == 0 ? new JObject() : JObject.Parse(Server.Parameter(form, "visuals"));
            }
            catch (JsonException)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The clan visuals are not a JSON object");
            }
            string id = "CLAN-" + (++_lastClanId);
            JObject clan = new JObject
            {
                ["id"] = id,
                ["name"] = name,
                ["description"] = Server.Parameter(form, "description"),
                ["score"] = 0,
                ["countryCode"] = string.Empty,
                ["leader"] = player.IdUser,
                ["maxMembers"] = MaxMembers,
                ["members"] = new JArray(),
                ["visuals"] = visuals
            };
            _clans[id] = clan;
            return AddMember(clan, player);
        }

        private JObject Join(Player player, IDictionary<string, string> form)
        {
            JObject refusal = Refusal(player);
            if (refusal != null)
            {
                return refusal;
            }
            JObject clan = Clan(Server.Parameter(form, "clanId"));
            if (Members(clan).Count >= (int) clan["maxMembers"])
            {
                throw new CommandException(ClanErrors.ClanFull, "The clan " + clan["name"] + " is full");
            }
            return AddMember(clan, player);
        }

        private JObject Leave(Player player, IDictionary<string, string> form)
        {
            JObject clan = Clan(Server.Parameter(form, "clanId"));
            if (ClanId(player) != (string) clan["id"])
            {
                throw new CommandException(ClanErrors.ClanNotMember, "The player is not a member of " + clan["name"]);
            }
            RemoveMember(clan, player);
            _joinAvailableAt[player.IdUser] = _server.Clock() + JoinCooldown;
            return new JObject {["clan"] = clan.DeepClone(), ["player"] = ClanFields(player)};
        }

        private JObject Kick(Player player, IDictionary<string, string> form)
        {
            JObject clan = Clan(Server.Parameter(form, "clanId"));
            if (ClanId(player) != (string) clan["id"])
            {
                throw new CommandException(ClanErrors.ClanNotMember, "The player is not a member of " + clan["name"]);
            }
            if ((string) clan["leader"] != player.IdUser)
            {
                throw new CommandException(ClanErrors.ClanNotLeader, "Only the leader of " + clan["name"] + " kicks members");
            }
            string memberId = Server.Parameter(form, "memberId");
            Player member = _server.FindPlayer(memberId);
            if (memberId == player.IdUser)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The leader leaves the clan instead of kicking himself");
            }
            if (member == null || ClanId(member) != (string) clan["id"])
            {
                throw new CommandException(ClanErrors.ClanNotMember, "The user " + memberId + " is not a member of " + clan["name"]);
            }
            RemoveMember(clan, member);
            return new JObject {["clan"] = clan.DeepClone()};
        }

        private JObject Refusal(Player player)
        {
            if (ClanId(player) != NoClan && _clans.ContainsKey(ClanId(player)))
            {
                throw new CommandException(ClanErrors.ClanAlreadyMember, "The player is already in a clan");
            }
            int availableAt;
            if (_joinAvailableAt.TryGetValue(player.IdUser, out availableAt) && _server.Clock() < availableAt)
            {
                return new JObject {["errorCode"] = ClanErrors.ClanInCooldownToLeave, ["message"] = "The player left a clan and waits to join another", ["timeToJoin"] = availableAt - _server.Clock()};
            }
            return null;
        }

        private JObject AddMember(JObject clan, Player player)
        {
            Members(clan).Add(new JObject {["id"] = player.IdUser});
            player.User["clanId"] = clan["id"];
            Refresh(clan);
            return new JObject {["clan"] = clan.DeepClone(), ["player"] = ClanFields(player)};
        }

        private void RemoveMember(JObject clan, Player player)
        {
            Members(clan).Where(m => (string) m["id"] == player.IdUser).ToList().ForEach(m => m.Remove());
            player.User["clanId"] = NoClan;
            player.User["clanName"] = null;
            player.User["clanVisuals"] = null;
            Player.Section(player.DynamicData, "clans").Remove((string) clan["id"]);
            if (Members(clan).Count == 0)
            {
                _clans.Remove((string) clan["id"]);
                return;
            }
            if ((string) clan["leader"] == player.IdUser)
            {
                clan["leader"] = Members(clan)[0]["id"];
            }
            Refresh(clan);
        }

        private void Refresh(JObject clan)
        {
            int score = 0;
            foreach (JObject member in Members(clan).OfType<JObject>())
            {
                Player player = _server.FindPlayer((string) member["id"]);
                if (player == null)
                {
                    continue;
                }
                int elo = player.GetResource("elo");
                member["nick"] = player.Nick;
                member["elo"] = elo;
                member["level"] = (int?) (player.DynamicData["main_player"] as JObject ?? player.DynamicData["characters"]?["MAIN_PLAYER-" + player.IdUser])?["level"] ?? 0;
                score += elo;
            }
            clan["score"] = score;
            foreach (JToken member in Members(clan))
            {
                Player player = _server.FindPlayer((string) member["id"]);
                if (player != null)
                {
                    player.User["clanName"] = clan["name"];
                    player.User["clanVisuals"] = clan["visuals"].DeepClone();
                    JObject clans = Player.Section(player.DynamicData, "clans");
                    clans.RemoveAll();
                    clans[(string) clan["id"]] = clan.DeepClone();
                }
            }
        }

        private JObject Clan(string clanId)
        {
            JObject clan;
            if (!_clans.TryGetValue(clanId, out clan))
            {
                throw new CommandException(ClanErrors.ClanNotFound, "No clan " + clanId);
            }
            foreach (JToken member in Members(clan))
            {
                Player player = _server.FindPlayer((string) member["id"]);
                if (player != null)
                {
                    member["nick"] = player.Nick;
                }
            }
            return clan;
        }

        private JObject ClansReply(IEnumerable<JObject> clans)
        {
            return new JObject {["clans"] = new JArray(clans.Select(c => c.DeepClone()))};
        }

        private static JArray Members(JObject clan)
        {
            return (JArray) clan["members"];
        }

        private static string ClanId(Player player)
        {
            string id = (string) player.User["clanId"];
            return string.IsNullOrEmpty(id) ? NoClan : id;
        }

        private static JObject ClanFields(Player player)
        {
            return new JObject {["clanId"] = ClanId(player), ["clanName"] = player.User["clanName"]?.DeepClone(), ["clanVisuals"] = player.User["clanVisuals"]?.DeepClone()};
        }

        #endregion

        #region Combat log

        public static void RecordBattle(Server server, Player attacker, Player defender, string context, bool attackerWon, int eloDelta, IDictionary<string, int> resources, IDictionary<string, int> attackingCharacters)
        {
            int time = server.Clock();
            Record(attacker, defender, context, false, attackerWon, eloDelta, resources, attackingCharacters, time);
            Record(defender, attacker, context, true, !attackerWon, -eloDelta, resources, attackingCharacters, time);
        }

        private static void Record(Player owner, Player opponent, string context, bool isDefense, bool isVictory, int eloDelta, IDictionary<string, int> resources, IDictionary<string, int> attackingCharacters, int time)
        {
            if (owner == null || opponent == null)
            {
                return;
            }
            JObject entries = Player.Section(owner.DynamicData, "combatLogEntries");
            string id = Rewards.NewId(entries, "LOG-" + time);
            entries[id] = new JObject
            {
                ["id"] = id,
                ["context"] = context ?? string.Empty,
                ["isDefense"] = isDefense,
                ["isVictory"] = isVictory,
                ["revengeAvailable"] = isDefense && !isVictory,
                ["opponentId"] = opponent.IdUser,
                ["opponentNick"] = opponent.Nick,
                ["opponentElo"] = opponent.GetResource("elo"),
                ["eloDelta"] = eloDelta,
                ["time"] = time,
                ["resources"] = JObject.FromObject(resources ?? new Dictionary<string, int>()),
                ["attackingCharacters"] = JObject.FromObject(attackingCharacters ?? new Dictionary<string, int>())
            };
            foreach (JProperty old in entries.Properties().OrderByDescending(p => (int) p.Value["time"]).Skip(CombatLogSize).ToList())
            {
                old.Remove();
            }
        }

        #endregion
    }
}
