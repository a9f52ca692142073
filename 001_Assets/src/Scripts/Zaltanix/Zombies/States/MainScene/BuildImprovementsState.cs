/*
 * Callers set RoomToEdit, TargetGadget and ShouldBuildInstantly before entering, and the menu
 * callback passes all three to the build improvements menu. While the state is active, grid input
 * and base camp view events are switched off and the camera is locked. Every grid click goes
 * straight to the menu. OnExit restores the events and grid input, then unlocks the camera and
 * reverts it.
 */
using Zaltanix.Zombies.Managers;
using UnityEngine.Events;
using Zenject;

namespace Zaltanix.Zombies.States.MainScene
{
    using Zaltanix.Zombies.UI;
    using UnityEngine;
    using Controllers.BaseCamps;
    using Controllers.Rooms;
    using Controllers.Rooms.Improvements;
    using Frameworks.MVC;
    using Systems.Rooms;
    using Utils;
    using Utils.Behaviours.States;
    using Utils.Input.Events;
    using Views.BaseCamps;
    using Views.Rooms;
    using Zaltanix.Core.Game.UI.Menu;
    using Zaltanix.Zombies.UI.Menus;
    using Zaltanix.Zombies.Model.Rooms;

    /// <summary>
    ///     This state takes the camera closer to the room the player selected.
    ///     Then, it allows that room's improvements to be bought.
    /// </summary>
    public class BuildImprovementsState : State
    {
        [Inject] private zaltanix.ui.MenuProvider _menuProvider;
        [Inject] private BaseCampController _baseCampController;
        [Inject] private RoomController _roomsController;
        [Inject] private RoomImprovementsController _roomImprovementsController;
        [Inject] private RoomSystem _roomSystem;
        [Inject(Id = "mainCamera")] private CameraBoxedZoom _camera;

        private BuildImprovementsMenu _roomImprovementsMenu;
        
        // So it can be directed from other states, like SelectingRoomState.
        public RoomModel RoomToEdit;

        // So it can be directed from other states, like when buying a specific gadget.
        public string TargetGadget;
        /// <summary>
        /// Passed to the menu through SetBuildInstantly when the menu callback runs.
        /// </summary>
        public bool ShouldBuildInstantly;

        protected override void OnEnter()
        {
            // The public fields are read inside the callback, so the menu gets whatever values
            // they hold at that moment.
            _menuProvider.GetMenu<BuildImprovementsMenu>("UI_BuildImprovementsMenu", menu =>
            {
                _roomImprovementsMenu = menu;
                _roomImprovementsMenu.Initialize();
                _roomImprovementsMenu.SetTarget(RoomToEdit, TargetGadget);
                _roomImprovementsMenu.SetBuildInstantly(ShouldBuildInstantly);
                _roomImprovementsMenu.Show();
            });

            // Grid input is unsubscribed and its object deactivated here. OnExit re-subscribes and
            // reactivates it.
            _baseCampController.View.mouseToGrid.UnSubscribeToEvents();
            _baseCampController.View.mouseToGrid.gameObject.SetActive(false);

            // The camera target is the world position of cell (X, Y) plus half the room's size in
            // cells. For example, a width of 4 with a cell width of 2 adds 4 to x. The zoom is
            // fixed at 14.25.
            Vector3 newCameraPosition = _baseCampController.View.mouseToGrid.ConvertToWorldPosition(RoomToEdit.X, RoomToEdit.Y);
            newCameraPosition.x += RoomToEdit.Width / 2.0f * _baseCampController.View.mouseToGrid.CellWidth;
            newCameraPosition.y += RoomToEdit.Height / 2.0f * _baseCampController.View.mouseToGrid.CellHeight;
            _camera.FocusOnPoint(newCameraPosition, 14.25f, 0.5f);
            _camera.DisableMovement();
            
            _baseCampController.View.HideBuildingInProgressVisuals();
            _baseCampController.View.UnsubscribeToEvents();
        }

        protected override void OnExit()
        {
            _baseCampController.View.RefreshBuildingInProgressVisuals();
            _baseCampController.View.SubscribeToEvents();
            _baseCampController.View.mouseToGrid.SubscribeToEvents();
            _baseCampController.View.mouseToGrid.gameObject.SetActive(true);

            _roomImprovementsMenu.Hide();

            _camera.EnableMovement();
            // The camera is unlocked first, then tweened back to where it was before entry.
            _camera.RevertToPreviousPosition();
        }

        protected override void OnClickOnGrid(ClickOnGridEvent e)
        {
            Debug.Log("Clicked on " + e.Position);
            // Forwards the clicked grid position so the menu can resolve what was clicked.
            _roomImprovementsMenu.ClickOnRoom(e.Position);
        }
    }
}
