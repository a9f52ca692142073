using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Frameworks.CombatLog.Model
{
    public interface ICombatLogEntry : IModel
    {
        string Context { get; }
        bool IsDefense { get; }
        bool IsVictory { get; }
        bool IsRevengeAvailable { get; }
        string OpponentId { get; }
        string OpponentNick { get; }
        int OpponentElo { get; }
        int EloDelta { get; }
        int Time { get; }
        IEnumerable<string> ResourceIds { get; }

        int GetResourceDelta(string resourceId);

        void AssociateWith(CombatLogEntryDynamicModel data);
    }
}
