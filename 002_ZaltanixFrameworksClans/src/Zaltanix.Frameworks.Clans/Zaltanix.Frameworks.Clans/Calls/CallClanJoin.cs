using Newtonsoft.Json;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallClanJoin : CallClanBase
    {
        protected override string Command => "/Clan/Join";

        [JsonIgnore]
        public string clanId
        {
            set { AddParameter("clanId", value); }
        }
    }
}
