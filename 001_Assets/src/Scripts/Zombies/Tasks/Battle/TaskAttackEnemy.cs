using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Systems;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    // A PvP battle is entered with the opponent's id only: the attack call brings his base, his user, the plunderables and the elo at stake.
    public class TaskAttackEnemy : zaltanix.taskmanager.Task
    {
        [Inject]
        private Battle _battle;

        [Inject]
        private BattleSystem _battleSystem;

        [Inject]
        private zaltanix.kernel.Kernel _kernel;

        protected override void DoStart()
        {
            if (_battle.opponent != null)
            {
                Complete();
                return;
            }
            _battleSystem.AttackEnemy(_battle.opponentId, call =>
            {
                _battle.opponent = call.dynamicData;
                _battle.opponentUser = call.rival;
                _battle.plunderables = call.plunderables;
                _battle.eloOnVictory = call.eloOnVictory;
                _battle.eloOnDefeat = call.eloOnDefeat;
                Complete();
            }, () => _kernel.EnterScene(1));
        }
    }
}
