/*
 * Counts the combat-log entries that are defenses and have not yet been marked as seen, as one
 * ICounter summed by NotificationCounterWidget.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.CombatLog;
using Zaltanix.Frameworks.CombatLog.Model;
using UnityEngine;
using zaltanix.corebase;
using Zenject;
using DefenseLog = Zaltanix.Frameworks.CombatLog.CombatLog;

namespace Zaltanix.Zombies.UI.Widgets.Notifications
{
    public class DefenseLogCounter : MonoBehaviour, ICounter
    {
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
        [Inject] private IWarehouse<ICombatLogEntry> _combatLogWharehouse;


        public int CalculateCount()
        {
            // With no warehouse bound, the count is 0 rather than an exception.
            if (_combatLogWharehouse == null)
                return 0;
            
            var count = 0;

            foreach (var entry in _combatLogWharehouse)
            {
                if (!entry.IsDefense)
                    continue;

                // An entry already marked under the boolean preference key "combatLog" plus its Id
                // is left out of the count.
                if(PlayerPrefsX.GetBool("combatLog"+entry.Id))
                    continue;
                count++;
            }
            return count;
        }
    }
}
