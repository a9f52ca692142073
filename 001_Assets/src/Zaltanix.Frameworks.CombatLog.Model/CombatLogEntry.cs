using System.Collections.Generic;
using System.Linq;

namespace Zaltanix.Frameworks.CombatLog.Model
{
    public class CombatLogEntry : ICombatLogEntry
    {
        private CombatLogEntryDynamicModel _data = new CombatLogEntryDynamicModel();

        public string Id => _data.id;
        public string Context => _data.context;
        public bool IsDefense => _data.isDefense;
        public bool IsVictory => _data.isVictory;
        public bool IsRevengeAvailable => _data.isDefense && _data.revengeAvailable;
        public string OpponentId => _data.opponentId;
        public string OpponentNick => _data.opponentNick;
        public int OpponentElo => _data.opponentElo;
        public int EloDelta => _data.eloDelta;
        public int Time => _data.time;

        public IEnumerable<string> ResourceIds
        {
            get { return _data.resources == null ? Enumerable.Empty<string>() : _data.resources.Keys; }
        }

        public int GetResourceDelta(string resourceId)
        {
            int delta;
            return _data.resources != null && _data.resources.TryGetValue(resourceId, out delta) ? delta : 0;
        }

        public virtual void AssociateWith(CombatLogEntryDynamicModel data)
        {
            _data = data ?? new CombatLogEntryDynamicModel();
        }
    }
}
