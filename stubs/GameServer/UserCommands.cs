// Stand-in for the game server's user service (the Zaltanix game server is not available here): register, login, nick, social link, progress and warehouse fill, answered from the player's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class UserCommands
    {
        public static void Install(Server server)
        {
            server.RegisterOpen("/User/Register", form => Register(server, form));
            server.RegisterOpen("/User/Login", form => Login(server, form));
            server.Register("/User/CheckLink", (player, form) => CheckLink(server, form));
            server.Register("/User/UpdateLink", (player, form) => UpdateLink(server, player, form));
            server.Register("/User/UpdateNick", (player, form) => UpdateNick(server, player, form));
            server.Register("/Progress/Set", SetProgress);
        }

        private static JObject Register(Server server, IDictionary<string, string> form)
        {
            server.CheckClientVersion(Server.Parameter(form, "version"));
            string device = Server.Parameter(form, "device");
            if (device.Length == 0)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "No device");
            }
            Player player = server.Players.FirstOrDefault(p => p.Device == device) ?? server.CreatePlayer(device);
            return OpenSession(server, player);
        }

        private static JObject Login(Server server, IDictionary<string, string> form)
        {
            server.CheckClientVersion(Server.Parameter(form, "version"));
            string device = Server.Parameter(form, "device");
            Player player = server.FindPlayer(Server.Parameter(form, "id_user"));
            if (player == null)
            {
                throw new CommandException(ServerErrors.UserNotFound, "Unknown user " + Server.Parameter(form, "id_user"));
            }
            if (player.Device != device && !Links(player).Any())
            {
                throw new CommandException(ServerErrors.InvalidDevice, "User " + player.IdUser + " belongs to another device and has no social link");
            }
            player.Device = device;
            return OpenSession(server, player);
        }

        private static JObject OpenSession(Server server, Player player)
        {
            if (player.Banned)
            {
                throw new CommandException(ServerErrors.UserBanned, "User " + player.IdUser + " is banned");
            }
            server.OpenSession(player);
            return new JObject {["session"] = player.Session, ["player"] = player.User, ["dynamicData"] = player.DynamicData};
        }

        private static JObject CheckLink(Server server, IDictionary<string, string> form)
        {
            string id = Server.Parameter(form, "id");
            if (LinkedPlayer(server, id) == null)
            {
                throw new CommandException(ServerErrors.SocialNetworkLinkDoesNotExist, "No user is linked to " + id);
            }
            return null;
        }

        private static JObject UpdateLink(Server server, Player player, IDictionary<string, string> form)
        {
            string id = Server.Parameter(form, "id");
            string network = Server.Parameter(form, "socialNetwork");
            if (id.Length == 0 || network.Length == 0 || Server.Parameter(form, "id_user") != player.IdUser)
            {
                throw new CommandException(ServerErrors.InvalidParameters, "The link needs an id, a social network and the session's user");
            }
            Player linked = LinkedPlayer(server, id);
            if (linked != null && linked != player)
            {
                throw new CommandException(ServerErrors.SocialNetworkLinkAlreadyExists, id + " is linked to user " + linked.IdUser);
            }
            JObject links = Player.Section(player.User, "social_network_data");
            links[network] = new JObject {["id"] = id, ["social_network"] = network, ["name"] = Server.Parameter(form, "realName")};
            return new JObject {["player"] = new JObject {["social_network_data"] = links}};
        }

        private static JObject UpdateNick(Server server, Player player, IDictionary<string, string> form)
        {
            string nick = Server.Parameter(form, "nick").Trim();
            if (nick.Length < 4 || nick.Length > 12)
            {
                throw new CommandException(ServerErrors.InvalidNick, "A nick has 4 to 12 characters");
            }
            if (server.Players.Any(p => p != player && string.Equals(p.Nick, nick, StringComparison.OrdinalIgnoreCase)))
            {
                throw new CommandException(ServerErrors.InvalidNick, "The nick " + nick + " is taken");
            }
            player.User["nick"] = nick;
            return new JObject {["player"] = new JObject {["nick"] = nick}};
        }

        private static JObject SetProgress(Player player, IDictionary<string, string> form)
        {
            string chapter = Server.Parameter(form, "chapter");
            int level = Server.IntParameter(form, "currentLevel");
            JObject progress = Player.Section(player.DynamicData, "progress");
            JToken current = progress[chapter];
            if (chapter.Length == 0 || level < 0 || (current != null && (int) current["currentLevel"] >= level))
            {
                throw new CommandException(ServerErrors.InvalidParameters, "Progress " + chapter + " cannot go to level " + level);
            }
            progress[chapter] = new JObject {["id"] = chapter, ["currentLevel"] = level};
            return new JObject {["dynamicData"] = new JObject {["progress"] = new JObject {[chapter] = progress[chapter]}}};
        }

        private static IEnumerable<JToken> Links(Player player)
        {
            JObject links = player.User["social_network_data"] as JObject;
            return links == null ? Enumerable.Empty<JToken>() : links.Properties().Select(p => p.Value);
        }

        private static Player LinkedPlayer(Server server, string id)
        {
            return server.Players.FirstOrDefault(p => Links(p).Any(link => (string) link["id"] == id));
        }
    }
}
