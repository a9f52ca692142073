// Stand-in for the game server's base replies (the Zaltanix game server is not available here): the player's resources and changed user fields under "player", the changed buildings, rooms, improvements and characters under "dynamicData", as CallRoomsBase's player and dynamicData read them.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal class BaseReply
    {
        private readonly Player _player;
        private readonly JObject _user = new JObject();
        private readonly JObject _dynamicData = new JObject();
        private readonly JObject _fields = new JObject();

        public BaseReply(Player player)
        {
            _player = player;
        }

        public BaseReply Building(string id)
        {
            return Add("buildings", BaseRules.Buildings(_player), id);
        }

        public BaseReply Room(string id)
        {
            return Add("rooms", BaseRules.Rooms(_player), id);
        }

        public BaseReply Improvement(string id)
        {
            return Add("improvements", BaseRules.Improvements(_player), id);
        }

        public BaseReply Character(string id)
        {
            JObject main = _player.DynamicData["main_player"] as JObject;
            if (main != null && BaseRules.Text(main["id"]) == id)
            {
                _dynamicData["main_player"] = main;
            }
            return Add("characters", Player.Section(_player.DynamicData, "characters"), id);
        }

        public BaseReply User(string field)
        {
            _user[field] = _player.User[field];
            return this;
        }

        public BaseReply Field(string name, JToken value)
        {
            _fields[name] = value;
            return this;
        }

        public JObject ToJson()
        {
            _user["resources"] = _player.Resources;
            _fields["player"] = _user;
            if (_dynamicData.Count > 0)
            {
                _fields["dynamicData"] = _dynamicData;
            }
            return _fields;
        }

        private BaseReply Add(string section, JObject source, string id)
        {
            if (!string.IsNullOrEmpty(id) && source[id] != null)
            {
                Player.Section(_dynamicData, section)[id] = source[id];
            }
            return this;
        }
    }
}
