/*
 * Sets up faction relationships: the injected player and rival factions become enemies of each
 * other, each faction becomes a friend of itself, and then the task completes at once.
 */
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Systems;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskSetupFactions : zaltanix.taskmanager.Task
    {
        [Inject]
        private FactionsSystem _factionsSystem;

        [Inject(Id = "player")]
        private Faction _playerFaction;

        [Inject(Id = "rival")]
        private Faction _rivalFaction;

        protected override void DoStart()
        {
            // SetRelationship takes an ordered pair, so enmity is set once for each direction.
            _factionsSystem.SetRelationship(_playerFaction, _rivalFaction, FactionsSystem.ERelationship.Enemy);
            _factionsSystem.SetRelationship(_rivalFaction, _playerFaction, FactionsSystem.ERelationship.Enemy);
            _factionsSystem.SetRelationship(_playerFaction, _playerFaction, FactionsSystem.ERelationship.Friend);
            _factionsSystem.SetRelationship(_rivalFaction, _rivalFaction, FactionsSystem.ERelationship.Friend);
            Complete();
        }
    }
}
