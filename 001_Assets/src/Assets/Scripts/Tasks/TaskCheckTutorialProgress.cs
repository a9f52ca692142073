/*
 * Sets the battle controller's IsTutorialArena flag from the first tutorial arena it finds, then
 * completes in the same frame.
 */
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Controllers.Battle;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskCheckTutorialProgress : Task
    {
        [Inject]
        private IWarehouse<Arena> _arenasWarehouse;

        [Inject]
        private BattleController _battleController;

        protected override void DoStart()
        {
            // Reset first, so the flag stays false when no tutorial arena exists.
            _battleController.IsTutorialArena = false;
            foreach (Arena arena in _arenasWarehouse)
            {
                var trueArena = arena as Model.Arena.Arena;
                if (trueArena.IsTutorial)
                {
                    // Only an untouched tutorial arena, at progress level 0, counts; any higher
                    // level leaves the flag false.
                    if (trueArena.Progress.Level == 0)
                    {
                        _battleController.IsTutorialArena = true;
                    }
                    Debug.Log("Arena Tutorial progress: " + trueArena.Progress.Level + ", IsTutorialArena " + _battleController.IsTutorialArena);
                    // Only the first tutorial arena is considered; the loop stops after it.
                    break;
                }
            }

            Complete();
        }
    }
}
