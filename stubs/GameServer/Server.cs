// Stand-in for the Zaltanix game server (not rebuilt here): in process, registered with the engine stand-in's InProcessHosts for its URL; keeps each player's state seeded from the shipped data and answers each command from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

namespace GameServer
{
    public class Server
    {
        private readonly Dictionary<string, Func<Player, IDictionary<string, string>, JObject>> _commands = new Dictionary<string, Func<Player, IDictionary<string, string>, JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Func<IDictionary<string, string>, JObject>> _openCommands = new Dictionary<string, Func<IDictionary<string, string>, JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Player> _players = new List<Player>();
        private readonly Dictionary<string, Player> _sessions = new Dictionary<string, Player>();
        private readonly Dictionary<string, Player> _replacedSessions = new Dictionary<string, Player>();
        private readonly Dictionary<string, JObject> _data = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private JObject _staticData;
        private int _lastId;

        public Server(string url, string dataPath)
        {
            Url = url;
            DataPath = dataPath;
            UserCommands.Install(this);
            ResourceCommands.Install(this);
            RoomCommands.Install(this);
            ImprovementCommands.Install(this);
            LiveOpsCommands.Install(this);
            SocialCommands.Install(this);
            CombatCommands.Install(this);
            CharacterCommands.Install(this);
            ItemCommands.Install(this);
        }

        public string Url { get; }

        public string DataPath { get; }

        public string MinClientVersion { get; set; } = "1.0.0";

        public Func<int> Clock { get; set; } = () => (int) DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public Random Random { get; set; } = new Random();

        public event Action<Player> SessionOpened;

        public IEnumerable<Player> Players
        {
            get { return _players; }
        }

        public void Start()
        {
            InProcessHosts.Register(Url, Handle);
        }

        public void Stop()
        {
            InProcessHosts.Unregister(Url);
        }

        public void Register(string command, Func<Player, IDictionary<string, string>, JObject> handler)
        {
            _commands[Key(command)] = handler;
        }

        internal void RegisterOpen(string command, Func<IDictionary<string, string>, JObject> handler)
        {
            _openCommands[Key(command)] = handler;
        }

        public Player FindPlayer(string idUser)
        {
            return _players.FirstOrDefault(p => p.IdUser == idUser);
        }

        private JObject Data(string name)
        {
            JObject data;
            if (!_data.TryGetValue(name, out data))
            {
                data = new JObject();
                foreach (string file in Directory.GetFiles(Path.Combine(DataPath, name), "*.json").OrderBy(f => f))
                {
                    data.Merge(JObject.Parse(File.ReadAllText(file)));
                }
                _data[name] = data;
            }
            return data;
        }

        public JObject StaticData
        {
            get
            {
                return _staticData ?? (_staticData = Data("Static"));
            }
        }

        public string Handle(string command, IDictionary<string, string> form)
        {
            JObject reply = new JObject {["errorCode"] = ServerErrors.None};
            try
            {
                JObject answer = Answer(Key(command), form);
                if (answer != null)
                {
                    foreach (JProperty property in answer.Properties())
                    {
                        reply[property.Name] = property.Value.DeepClone();
                    }
                }
            }
            catch (CommandException e)
            {
                reply = new JObject {["errorCode"] = e.ErrorCode, ["message"] = e.Message};
            }
            reply["serverTime"] = Clock();
            return reply.ToString(Formatting.None);
        }

        private JObject Answer(string command, IDictionary<string, string> form)
        {
            Func<IDictionary<string, string>, JObject> open;
            if (_openCommands.TryGetValue(command, out open))
            {
                return open(form);
            }
            Func<Player, IDictionary<string, string>, JObject> handler;
            if (!_commands.TryGetValue(command, out handler))
            {
                throw new CommandException(ServerErrors.UnknownCommand, "Unknown command " + command);
            }
            return handler(Authenticate(Parameter(form, "session")), form);
        }

        private Player Authenticate(string session)
        {
            Player player;
            if (_sessions.TryGetValue(session, out player))
            {
                if (player.Banned)
                {
                    throw new CommandException(ServerErrors.UserBanned, "User " + player.IdUser + " is banned");
                }
                return player;
            }
            if (_replacedSessions.ContainsKey(session))
            {
                throw new CommandException(ServerErrors.AnotherDevice, "The session was replaced by a login on another device");
            }
            throw new CommandException(ServerErrors.InvalidSession, "Unknown session");
        }

        internal void CheckClientVersion(string version)
        {
            Version client;
            if (!Version.TryParse(version, out client) || client < Version.Parse(MinClientVersion))
            {
                throw new CommandException(ServerErrors.ClientVersionRequireUpdate, "Client version " + version + " is older than " + MinClientVersion);
            }
        }

        internal Player CreatePlayer(string device)
        {
            string idUser = (++_lastId).ToString();
            JObject state = JObject.Parse(Data("Player").ToString(Formatting.None).Replace("{id_user}", idUser));
            Player player = new Player((JObject) state["user"], (JObject) state["dynamicData"]) {Device = device};
            player.User["id_user"] = idUser;
            BaseRules.SeedNewPlayer(this, player);
            _players.Add(player);
            return player;
        }

        internal void OpenSession(Player player)
        {
            if (player.Session != null)
            {
                _sessions.Remove(player.Session);
                _replacedSessions[player.Session] = player;
            }
            player.Session = Guid.NewGuid().ToString("N");
            _sessions[player.Session] = player;
            SessionOpened?.Invoke(player);
        }

        public static string Parameter(IDictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) && value != null ? value : string.Empty;
        }

        public static int IntParameter(IDictionary<string, string> form, string name)
        {
            int value;
            if (!int.TryParse(Parameter(form, name), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Parameter " + name + " is not a number");
            }
            return value;
        }

        private static string Key(string command)
        {
            return command.Trim('/');
        }
    }
}
