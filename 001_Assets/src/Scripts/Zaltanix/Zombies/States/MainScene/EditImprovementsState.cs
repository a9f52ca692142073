/*
 * Lets an existing room's improvements be edited. On entry it shows the edit improvements menu
 * wired to save and cancel handlers, disables grid input, and zooms the camera onto RoomToEdit's
 * view. Grid clicks are forwarded to the menu. Cancelling right after the Building state removes
 * the room and restores underground tiles over its area. OnExit re-enables input, hides the menu
 * and improvements grid, and reverts the camera.
 */
using Zaltanix.Zombies.Managers;
using Zaltanix.Core.Game.UI.Menu;
using UnityEngine.Events;
using Zenject;

namespace Zaltanix.Zombies.States.MainScene
{
    using UI;
    using UnityEngine;
    using Zaltanix.Zombies.UI.Menus;
    using Controllers.BaseCamps;
    using Controllers.Rooms;
    using Controllers.Rooms.Improvements;
    using Views.Rooms;
    using Controllers.States;
    using Frameworks.MVC;
    using Systems.Rooms;
    using Utils;
    using Utils.Behaviours.States;
    using Utils.Input;
    using Utils.Input.Events;
    using Views.BaseCamps;
    using Model.Rooms;

    public class EditImprovementsState : State
    {
        // So it can be directed from other states, like SelectingRoomState.
        public RoomModel RoomToEdit;
        /// <summary>
        /// Handed to the menu together with RoomToEdit through SetTarget.
        /// </summary>
        public string TargetGagdet;
        [Inject] private zaltanix.ui.MenuProvider _menuProvider;
        [Inject] private BaseCampController _baseCampController;
        [Inject] private RoomController _roomsController;
        [Inject] private RoomImprovementsController _roomImprovementsController;
        [Inject] private RoomSystem _roomSystem;
        [Inject(Id = "mainCamera")] private CameraBoxedZoom _camera;
        [Inject] private StatesController _statesController;

        private EditImprovementsMenu _roomImprovementsMenu;

        protected override void OnEnter()
        {
            _menuProvider.GetMenu<EditImprovementsMenu>("UI_EditImprovementsMenu", menu =>
            {
                _roomImprovementsMenu = menu;
                // The save and cancel handlers are assigned before Initialize, so they are already
                // in place when the menu shows.
                _roomImprovementsMenu.OnSaveAction = OnSaveEdition;
                _roomImprovementsMenu.OnCancelAction = OnCancelEdition;
                _roomImprovementsMenu.Initialize();
                _roomImprovementsMenu.SetTarget(RoomToEdit, TargetGagdet);
                _roomImprovementsMenu.Show();
            });

            MouseToGrid mouseToGrid = _baseCampController.View.mouseToGrid;
            mouseToGrid.UnSubscribeToEvents();
            mouseToGrid.gameObject.SetActive(false);

            RoomView roomView = _roomsController.FindView(RoomToEdit);
            // Without a room view, the method returns here. The camera does not move, and
            // in-progress visuals and view events stay as they were, although OnExit still
            // re-subscribes.
            if (roomView == null)
                return;

            Vector3 newCameraPosition = roomView.CalculateCenterPoint();
            // The zoom grows with room width. A width of 3 gives 3 × 4.75 = 14.25, the same fixed
            // value BuildImprovementsState uses.
            _camera.FocusOnPoint(newCameraPosition, RoomToEdit.Width * 4.75f, 0.5f);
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

            RoomView roomView = _roomsController.FindView(RoomToEdit);
            // A missing view is skipped, so no improvements grid is disabled.
            if (roomView != null)
                roomView.DisableImprovementsGrid();

            _camera.EnableMovement();
            _camera.RevertToPreviousPosition();
        }

        protected override void OnClickOnGrid(ClickOnGridEvent e)
        {
            Debug.Log("Clicked on " + e.Position);
            _roomImprovementsMenu.OnGridClicked(e.Position);
        }

        private void OnSaveEdition()
        {
        }

        private void OnCancelEdition()
        {
            // Cancelling while the previous state id is "Building" removes the room from the model
            // and refreshes base props. It then shows underground tiles over the room's X, Y,
            // Width and Height. Those values are read from RoomToEdit after the removal.
            string previousStateId = _statesController.PreviousStateId;
            if (previousStateId == "Building")
            {
                _baseCampController.RemoveRoom(_baseCampController.View.Model, RoomToEdit,true);
                _baseCampController.RefreshBaseProps(_baseCampController.View.Model);

                _baseCampController.ShowUndergroundTile(_baseCampController.View.Model, RoomToEdit.X, RoomToEdit.Y, RoomToEdit.Width, RoomToEdit.Height);
            }
        }
    }
}
