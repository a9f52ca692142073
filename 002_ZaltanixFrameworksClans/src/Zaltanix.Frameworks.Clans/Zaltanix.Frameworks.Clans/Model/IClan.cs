using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Frameworks.Clans.Model
{
    public interface IClan : IModel
    {
        string Name { get; }
        string Description { get; }
        int Score { get; }
        string CountryCode { get; }
        string LeaderId { get; }
        int MaxMembers { get; }
        IEnumerable<IClanMember> Members { get; }
        IEnumerable<string> VisualElements { get; }

        string GetVisualValue(string visualElement);

        void AssociateWith(ClanDynamicModel data);
    }
}
