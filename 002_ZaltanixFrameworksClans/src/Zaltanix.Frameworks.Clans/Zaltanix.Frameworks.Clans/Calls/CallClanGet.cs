using Newtonsoft.Json;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallClanGet : CallClanBase
    {
        protected override string Command => "/Clan/Get";

        [JsonIgnore]
        public string clanId
        {
            set { AddParameter("clanId", value); }
        }
    }
}
