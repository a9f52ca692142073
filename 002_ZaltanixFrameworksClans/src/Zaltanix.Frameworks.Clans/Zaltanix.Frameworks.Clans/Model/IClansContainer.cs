using System.Collections.Generic;

namespace Zaltanix.Frameworks.Clans.Model
{
    public interface IClansContainer
    {
        IEnumerable<string> Clans { get; }

        ClanDynamicModel GetClan(string id);
    }
}
