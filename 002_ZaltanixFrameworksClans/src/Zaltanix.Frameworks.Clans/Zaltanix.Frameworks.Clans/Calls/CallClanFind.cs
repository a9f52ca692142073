using Newtonsoft.Json;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallClanFind : CallClanBase
    {
        protected override string Command => "/Clan/Find";

        [JsonIgnore]
        public string name
        {
            set { AddParameter("name", value); }
        }
    }
}
