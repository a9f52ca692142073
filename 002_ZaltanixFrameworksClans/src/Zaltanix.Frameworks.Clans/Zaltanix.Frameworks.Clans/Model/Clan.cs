using System.Collections.Generic;
using System.Linq;

namespace Zaltanix.Frameworks.Clans.Model
{
    public class Clan : IClan
    {
        private ClanDynamicModel _data = new ClanDynamicModel();

        public string Id
        {
            get { return _data.id; }
            set { _data.id = value; }
        }

        public string Name => _data.name;
        public string Description => _data.description;
        public int Score => _data.score;
        public string CountryCode => _data.countryCode;
        public string LeaderId => _data.leader;
        public int MaxMembers => _data.maxMembers;

        public IEnumerable<IClanMember> Members
        {
            get { return _data.members ?? Enumerable.Empty<IClanMember>(); }
        }

        public IEnumerable<string> VisualElements
        {
            get { return _data.visuals == null ? Enumerable.Empty<string>() : _data.visuals.Keys; }
        }

        public string GetVisualValue(string visualElement)
        {
            string value;
            return _data.visuals != null && _data.visuals.TryGetValue(visualElement, out value) && value != null ? value : string.Empty;
        }

        public void AssociateWith(ClanDynamicModel data)
        {
            _data = data ?? new ClanDynamicModel();
        }
    }
}
