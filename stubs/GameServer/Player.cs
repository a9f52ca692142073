// Stand-in for a player record of the game server (the Zaltanix game server is not available here): the user model and dynamic data JSON the client reads, plus the server's own account fields.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Player
    {
        public Player(JObject user, JObject dynamicData)
        {
            User = user;
            DynamicData = dynamicData;
        }

        public JObject User { get; }

        public JObject DynamicData { get; }

        public string IdUser
        {
            get { return (string) User["id_user"]; }
        }

        public string Nick
        {
            get { return (string) User["nick"]; }
        }

        public string Device { get; set; }

        public string Session { get; set; }

        public bool Banned { get; set; }

        public JObject Resources
        {
            get { return Section(User, "resources"); }
        }

        public int GetResource(string resource)
        {
            JToken amount = Resources[resource];
            return amount == null ? 0 : amount.Value<int>();
        }

        public void SetResource(string resource, int amount)
        {
            Resources[resource] = amount;
        }

        public static JObject Section(JObject parent, string name)
        {
            JObject section = parent[name] as JObject;
            if (section == null)
            {
                section = new JObject();
                parent[name] = section;
            }
            return section;
        }
    }
}
