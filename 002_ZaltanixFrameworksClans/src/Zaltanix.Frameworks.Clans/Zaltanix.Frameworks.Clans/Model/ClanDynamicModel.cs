using System.Collections.Generic;

namespace Zaltanix.Frameworks.Clans.Model
{
    public class ClanDynamicModel
    {
        public string id;
        public string name;
        public string description;
        public int score;
        public string countryCode;
        public string leader;
        public int maxMembers;
        public List<ClanMember> members = new List<ClanMember>();
        public Dictionary<string, string> visuals = new Dictionary<string, string>();
    }
}
