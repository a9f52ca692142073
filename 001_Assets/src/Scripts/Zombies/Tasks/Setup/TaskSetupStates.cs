using System;
using System.Collections.Generic;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.States.BattleScene;
using Zaltanix.Zombies.States.MainScene;
using Zaltanix.Zombies.Utils.Behaviours.States;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskSetupStates : zaltanix.taskmanager.Task
    {
        private static readonly Dictionary<string, Type> StateTypes = new Dictionary<string, Type>
        {
            {StatesController.STATE_MANAGEMENT, typeof(ManagementState)},
            {StatesController.STATE_BUILDING, typeof(BuildingState)},
            {StatesController.STATE_EDIT, typeof(EditState)},
            {StatesController.STATE_ROOM_INFO, typeof(RoomInfoState)},
            {StatesController.STATE_EDIT_ROOM_IMPROVEMENTS, typeof(EditImprovementsState)},
            {StatesController.STATE_BUILD_ROOM_IMPROVEMENTS, typeof(BuildImprovementsState)},
            {StatesController.STATE_HORDE_EVENT, typeof(HordeEventState)},
            {StatesController.STATE_DEPLOY, typeof(DeployState)},
            {StatesController.STATE_BATTLE, typeof(BattleState)}
        };

        public string[] states;

        [Inject]
        private StatesController _statesController;

        [Inject]
        private DiContainer _container;

        protected override void DoStart()
        {
            foreach (string id in states)
            {
                if (_statesController.Find(id) == null)
                {
                    _statesController.RegisterState(id, (State) _container.Instantiate(StateTypes[id]));
                }
            }
            Complete();
        }
    }
}
