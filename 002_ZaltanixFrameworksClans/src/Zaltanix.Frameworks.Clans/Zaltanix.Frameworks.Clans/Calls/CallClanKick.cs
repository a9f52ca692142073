using Newtonsoft.Json;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallClanKick : CallClanBase
    {
        protected override string Command => "/Clan/Kick";

        [JsonIgnore]
        public string clanId
        {
            set { AddParameter("clanId", value); }
        }

        [JsonIgnore]
        public string memberId
        {
            set { AddParameter("memberId", value); }
        }
    }
}
