using Newtonsoft.Json;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallClanLeave : CallClanBase
    {
        protected override string Command => "/Clan/Leave";

        [JsonIgnore]
        public string clanId
        {
            set { AddParameter("clanId", value); }
        }
    }
}
