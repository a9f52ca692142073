/*
 * Tutorial gate that always answers false, so a TutorialController on the same GameObject never
 * reports that it can be enabled.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase.user;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Model.Rooms;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Tutorial
{
    public class PVPTutorialCondition : MonoBehaviour, ITutorialCondition
    {
        [Inject(Id = "localplayer")] 
        private UserModel _userModel;

        [Inject]
        private IWarehouse<RoomModel> roomWarehouse;

        [Inject] 
        private GameStaticModel _gameStaticModel;

        public bool CanEnableTutorial() {
            return false;
        }

    }
}
