using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallClanCreate : CallClanBase
    {
        protected override string Command => "/Clan/Create";

        [JsonIgnore]
        public string name
        {
            set { AddParameter("name", value); }
        }

        [JsonIgnore]
        public string description
        {
            set { AddParameter("description", value); }
        }

        [JsonIgnore]
        public Dictionary<string, string> visuals
        {
            set { AddParameter("visuals", value); }
        }
    }
}
