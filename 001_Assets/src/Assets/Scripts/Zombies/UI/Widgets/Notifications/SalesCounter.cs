/*
 * Counts the sales whose time window contains the current server time, as one ICounter summed by
 * NotificationCounterWidget. It returns 0 while the tutorial stage selected by the inspector flags
 * is still unfinished.
 */
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Model.Server;
using Zaltanix.Zombies.Systems.Tutorial;
using zaltanix.coreserver.controllers;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets.Notifications
{
    public class SalesCounter : MonoBehaviour, ICounter
    {
        /// <summary>
        /// The two flags gate on different tutorial stages: this one on the guided part, the next
        /// one on the full tutorial.
        /// </summary>
        public bool noSalesDuringTutorial;
        public bool noSalesDuringTutorialArena;
        [Inject] private IWarehouse<ISale> _salesWarehouse;
        [Inject] private TutorialSystem _tutorialSystem;
        [Inject] private ServerTimeController _serverTimeController;



        public int CalculateCount()
        {
            if (noSalesDuringTutorial && !_tutorialSystem.IsTutorialGuidedFinished) return 0;
            if (noSalesDuringTutorialArena && !_tutorialSystem.IsTutorialFinished) return 0;

            var count = 0;
            foreach (var sale in _salesWarehouse)
            {
                if(sale is null) continue;
                // Both bounds are inclusive: a sale that starts or ends exactly at the server
                // timestamp still counts. Null entries are skipped.
                if(sale.EndTime < _serverTimeController.GetServerTimestamp()) continue;
                if(sale.StartTime > _serverTimeController.GetServerTimestamp()) continue;
                
                count++;
            }
            return count;
        }
    }
}
