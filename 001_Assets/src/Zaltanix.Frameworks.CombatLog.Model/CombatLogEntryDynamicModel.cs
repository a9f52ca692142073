using System.Collections.Generic;

namespace Zaltanix.Frameworks.CombatLog.Model
{
    public class CombatLogEntryDynamicModel
    {
        public string id;
        public string context;
        public bool isDefense;
        public bool isVictory;
        public bool revengeAvailable;
        public string opponentId;
        public string opponentNick;
        public int opponentElo;
        public int eloDelta;
        public int time;
        public Dictionary<string, int> resources = new Dictionary<string, int>();
    }
}
