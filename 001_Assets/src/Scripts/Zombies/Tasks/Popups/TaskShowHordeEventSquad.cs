/*
 * Looks up the local player's main squad in the squad warehouse by the id stored in the dynamic
 * model. It passes that squad to HordeEventController.ShowSquad and completes at once.
 */
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Events;
using Zaltanix.Zombies.Model.HordeEvent;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskShowHordeEventSquad : zaltanix.taskmanager.Task
    {
        [Inject]
        IWarehouse<Squad> _squadWarehouse;

        [Inject(Id = "localplayer")]
        private GameDynamicModel _gameDynamicModel;

        [Inject]
        private HordeEventController _hordeEventController;

        protected override void DoStart()
        {
            Squad squad = _squadWarehouse.Find(_gameDynamicModel.GetMainSquad().id);
            _hordeEventController.ShowSquad(squad);

            // Complete follows ShowSquad directly, with no wait on any callback.
            Complete();
        }
    }
}
