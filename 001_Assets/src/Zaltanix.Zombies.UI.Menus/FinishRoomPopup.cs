/*
 * A popup that offers to instantly finish building one room, the suggested room, naming it
 * together with a target room and showing the premium cost. Setup must run before the popup is
 * shown, because ShowMenu reads both rooms. Accepting asks the room system to finish the build;
 * only if that call succeeds does the popup listen on the message bus for the matching finish
 * event, which then runs the accept callback once. Closing hides the popup and runs the refuse
 * callback.
 */
using zaltanix.buildings;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Game;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Systems.Rooms.Events;
using Zaltanix.Zombies.Utils.Localization;
using System;
using TMPro;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
    public class FinishRoomPopup : PopupMenu
    {
        public FormattedLocalizedLabel descriptionLabel;
        public TextMeshProUGUI costAmountLabel;

        [Inject]
        private BuildingsController _buildingsController;

        [Inject]
        private RoomSystem _roomSystem;

        [Inject]
        private GameStaticModel _gameStaticModel;

        [Inject]
        private IMessageBus _messageBus;

        private Action _onAcceptAction;
        private Action _onRefuseAction;
        private RoomModel _suggestedRoom;
        private RoomStaticModel _targetRoom;
        /// <summary>
        /// Handler kept in a field so the same delegate instance can be passed to UnSubscribe
        /// later.
        /// </summary>
        private Action<IMessageBusEvent> _onRoomFinishBuild;

        public void Setup(RoomModel suggestedBuilding, RoomStaticModel targetBuilding, Action onAcceptAction, Action onRefuseAction)
        {
            _suggestedRoom = suggestedBuilding;
            _targetRoom = targetBuilding;
            _onAcceptAction = onAcceptAction;
            _onRefuseAction = onRefuseAction;
        }

        public void OnAcceptButtonClicked()
        {
            // The accept callback runs only when this call returns true and the matching event
            // later arrives.
            bool success = _roomSystem.FinishBuildInstantly(_suggestedRoom.Id, true);

            if (success)
            {
                SubscribeInternal();
            }

            Hide(false);
        }

        protected override void SubscribeInternal()
        {
            base.SubscribeInternal();

            _onRoomFinishBuild = (IMessageBusEvent e) =>
            {
                RoomBuildFinishInstantlyEvent eData = (RoomBuildFinishInstantlyEvent)e;

                // The bus delivers finish events for every room, so only the one for the suggested
                // room counts.
                if (eData.Room.Id == _suggestedRoom.Id)
                {
                    _onAcceptAction();
                    // Removing the handler right away makes the accept callback fire once.
                    UnsubscribeInternal();
                }
            };

            _messageBus.Subscribe<RoomBuildFinishInstantlyEvent>(_onRoomFinishBuild);
        }

        protected override void UnsubscribeInternal()
        {
            base.UnsubscribeInternal();


            _messageBus.UnSubscribe<RoomBuildFinishInstantlyEvent>(_onRoomFinishBuild);
            _onRoomFinishBuild = null;
        }

        public override void OnCloseButtonClick()
        {

            Hide(false);
            _onRefuseAction();
        }

        protected override void ShowMenu()
        {
            // The cost is for the level after the current one: a room at level 2 is priced for
            // level 3.
            int cost = _buildingsController.CalculateFinishPremiumCost(_suggestedRoom.Building.Id, _suggestedRoom.Level + 1);
            costAmountLabel.text = cost.ToDotSeparated("N0");

            // Room ids are upper-cased to form keys in the Rooms localization category.
            string suggestedRoomText = LocalizationSystem.Localize(_suggestedRoom.Template.id.ToUpper(), LocalizationSystem.ECategory.Rooms);
            string targetRoomText = LocalizationSystem.Localize(_targetRoom.id.ToUpper(), LocalizationSystem.ECategory.Rooms);

            // The suggested room name fills the first format argument and the target room name the
            // second.
            descriptionLabel.Localize(suggestedRoomText, targetRoomText);
        }

        protected override void HideMenu()
        {
            // Nothing to do
        }

        protected override void InitializeMenu()
        {
            // Nothing to do
        }

        protected override void CleanMenu()
        {
            _onAcceptAction = null;
            _onRefuseAction = null;

            // Drops both callbacks and detaches the bus handler.
            UnsubscribeInternal();
        }
    }
}
