using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Squads;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    // The rival base is built: the battle starts with the local squad and the player deploys it.
    public class TaskStartBattle : zaltanix.taskmanager.Task
    {
        [Inject]
        private Battle _battle;

        [Inject]
        private BattleController _battleController;

        [Inject]
        private BaseCampController _baseCampController;

        [Inject]
        private IWarehouse<Squad> _squadWarehouse;

        [Inject(Id = "localplayer")]
        private GameDynamicModel _gameDynamicModel;

        protected override void DoStart()
        {
            _battle.localPlayerSquad = _squadWarehouse.Find(_gameDynamicModel.GetMainSquad().id);
            _battleController.Initialize();
            _battleController.StartBattle();
            _baseCampController.View.EnterDeployMode();
            Complete();
        }
    }
}
