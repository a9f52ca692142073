/*
 * Game state for a running battle. On enter it asks for the gameplay menu, starts looping combat
 * music, unpauses the battle and publishes BattleStartedEvent. On exit it shows the room resource
 * visuals again, hides the menu, stops the music and publishes BattleFinishedEvent. Taps on the
 * grid move the whole squad to the tapped room only while a static flag allows it, and each such
 * move is reported to analytics.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Model.Spells;
using Zaltanix.Zombies.States.BattleScene.UI;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;
using Zaltanix.Zombies.Utils.Behaviours.States;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Spells;
using Zaltanix.Zombies.States.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using zaltanix.ui;
using Zaltanix.Scenes;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Gameplay.Skills;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Input.Events;
using Zaltanix.Core.Analytics;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;
using UniRx;

namespace Zaltanix.Zombies.States.BattleScene
{
    public class BattleState : State
    {
        [Inject] UIController _ui;
        [Inject] private MenuProvider _menuProvider;
        [Inject] private SquadController _squadController;
        [Inject] private BaseCampController _baseCampController;
        [Inject] private CharactersController _charactersController;
        [Inject] private IWarehouse<Squad> _squadWarehouse;
        [Inject] private BattleController _battleController;
        [Inject] private RoomController _roomsController;
        [Inject] private AudioSystem _audioSystem;

        /// <summary>
        /// Static, so it is shared by every instance. It is false by default, which makes
        /// OnClickOnGrid ignore taps until something sets it.
        /// </summary>
        public static bool enableTapMovement = false;
        private GameplayMenu _gameplayMenu;
        [Zenject.Inject] IAnalyticsProvider _analytics;

        protected override void OnEnter()
        {
            // The menu arrives through a callback, so menu setup and pathfinding setup may run
            // after the music, unpause and start event below. Inside the callback the menu is
            // initialized, shown and given its characters before InitGameplayData runs.
            _menuProvider.GetMenu<GameplayMenu>("UI_GameplayMenu", (GameplayMenu menu) =>
            {
                _gameplayMenu = menu;
                _gameplayMenu.Initialize();
                _gameplayMenu.Show(false);
                _gameplayMenu.InitCharacters();

                InitGameplayData();
            });

            _audioSystem.Play("zombies_music_combat", AudioSystem.ECategory.Music, 1f, AudioSystem.EPlayMode.Loop);

            _battleController.UnpauseGame();

            MessageBus.Notify(new BattleStartedEvent());
        }

        private void InitGameplayData()
        {
            _squadController.InitializeCharactersPathfinding();
        }

        protected override void OnExit()
        {
            // Shows the production visuals again in each room before the menu is hidden and the
            // music stopped.
            EnableResourcesProduction();

            _gameplayMenu.Hide(false);

            _audioSystem.Stop(AudioSystem.ECategory.Music);

            MessageBus.Notify(new BattleFinishedEvent());
        }

        /// <summary>
        /// Turns the click position into a room of the base camp model and then into that room's
        /// view, stopping silently if either is missing. The view is told it was clicked, then the
        /// whole squad is sent to the middle sector of the room. The analytics event is sent only
        /// when a move was issued.
        /// </summary>
        protected override void OnClickOnGrid(Zaltanix.Zombies.Utils.Input.Events.ClickOnGridEvent e)
        {
            if (!enableTapMovement)
                return;

            var room = _baseCampController.GetRoom(_baseCampController.View.Model, e.Position);

            if (room == null)
                return;

            var roomView = _roomsController.FindView(room);
            if (roomView == null)
                return;

            roomView.OnClicked();

            var desiredPos = roomView.Model.ReturnMiddleSectorCoordsInGrid();
            _squadController.MoveAllSquadToPositionInGrid(desiredPos);

            SendTapMovementAnalytic();
        }

        protected override void OnLongClickOnGrid(LongClickOnGridEvent e)
        {
            // A long click during battle is only logged.
            Debug.Log("<Battle> == Long click");
        }

        /// <summary>
        /// Returns at once if the controller, its view or the view's model is missing. It then
        /// walks the rooms of the base camp model and skips any room without a view or without a
        /// ResourcesProduction component.
        /// </summary>
        protected void EnableResourcesProduction()
        {
            if (_baseCampController == null || _baseCampController.View == null || _baseCampController.View.Model == null) return;

            foreach (var roomModel in _baseCampController.View.Model)
            {
                RoomView roomView = _roomsController.FindView(roomModel);
                if (roomView == null) continue;
                ResourcesProduction resourceProduction = roomView.GetComponent<ResourcesProduction>();
                if (resourceProduction != null) resourceProduction.ShowVisuals();
            }
        }

        /// <summary>
        /// Sends a TAP_MOVEMENT design event with no options, under the categories Gameplay and
        /// Movement.
        /// </summary>
        void SendTapMovementAnalytic()
        {
            var eventOptions = new Dictionary<string, string>();
            var categories = new List<string>(){"Gameplay", "Movement"};
            var designEvent = new DesignEvent("TAP_MOVEMENT", eventOptions, categories);
            _analytics.SendEvent(designEvent);
        }
    }
}
