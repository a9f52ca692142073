/*
 * Handles placing a new room. On entry it switches the UI to building mode, shows the building
 * menu, hides the main, build and base camp menus, and asks the base camp controller for the best
 * spot for RoomToBuild. If a spot is found, a placeholder room is created and placed there, the
 * camera moves over that cell, and a RoomBuilder view and the building grid are shown. Otherwise
 * the view falls back to management mode. OnExit frees the builder view, removes the placeholder
 * only when the current state id is "Management", refreshes base props and hides the grid.
 */
using Zaltanix.Zombies.Managers;
using UnityEngine.Events;
using Zenject;

namespace Zaltanix.Zombies.States.MainScene
{
    using BaseCampMenu = Zaltanix.Zombies.UI.Menus.BaseCampMenu;
    using UI;
    using UI.Menus;
    using UnityEngine;
    using Controllers.BaseCamps;
    using Controllers.Rooms;
    using Controllers.States;
    using Frameworks.MVC;
    using Model.Rooms;
    using Utils;
    using Utils.Behaviours.States;
    using Utils.Input;
    using Utils.Input.Events;
    using Views.BaseCamps;
    using Views.Rooms;
    using Zaltanix.Core.Game.UI.Menu;

    public class BuildingState : State
    {
        [Inject(Id = "mainCamera")] private CameraBoxedZoom _camera;
        [Inject] protected UIController _ui;
        [Inject] private zaltanix.ui.MenuProvider _menuProvider;
        [Inject] private BaseCampController _baseCampController;
        [Inject] private RoomController _roomsController;
        [Inject] private RoomBuilderController _roomBuilder;
        [Inject] private StatesController _statesController;
        
        private MainMenu _mainMenu;
        private BuildingMenu _buildingMenu;
        private BuildMenu _buildMenu;
        private BaseCampMenu _baseCampMenu;
        private RoomModel _placeholderRoom;
        private RoomDynamicModel _placeholderRoomData;
        private RoomView _placeholderRoomView;

        /// <summary>
        /// Must be set before entering, because OnEnter reads it to find a spot and create the
        /// placeholder.
        /// </summary>
        public RoomStaticModel RoomToBuild { get; set; }

        protected override void OnEnter()
        {
            _ui.TransitionTo(UIController.EState.Building);

            // Menus arrive through callbacks, so each field is set only once its menu has been
            // provided.
            _menuProvider.GetMenu<BuildingMenu>("UI_BuildingMenu", menu =>
            {
                _buildingMenu = menu;
                _buildingMenu.Initialize();
                _buildingMenu.Show();
            });
            _menuProvider.GetMenu<MainMenu>("UI_MainMenu", menu =>
            {
                _mainMenu = (MainMenu)menu;
                _mainMenu.Hide();
            });
            _menuProvider.GetMenu<BuildMenu>("UI_BuildMenu", menu =>
            { 
                _buildMenu = (BuildMenu)menu;
                _buildMenu.Hide();
            });
            _menuProvider.GetMenu<BaseCampMenu>("UI_BaseCampMenu", menu =>
            {
                _baseCampMenu = (BaseCampMenu)menu;
                _baseCampMenu.Hide();
            });
            
            Vector2 newPosition = _baseCampController.FindBestPositionForBuilding(_baseCampController.View.Model, RoomToBuild);
            // Both coordinates must differ from -1 for placement to go ahead. A result such as (5,
            // -1) falls through to management mode.
            if (newPosition.x != -1.0f && newPosition.y != -1.0f)
            {
                _placeholderRoom = _baseCampController.CreateRoomPlaceholder(_baseCampController.View.Model, RoomToBuild, newPosition);
                if (_placeholderRoom == null)
                {
                    Debug.Log("Failed to create placeholder room for " + RoomToBuild + " at " + newPosition);
                }

                if (!_baseCampController.PlaceRoom(_baseCampController.View.Model, _placeholderRoom, newPosition, true))
                {
                    Debug.Log("Failed to place new room " + _placeholderRoom.Id);
                }
                
                // The camera target is the cell's world position plus half a cell; for example, a
                // cell width of 3 adds 1.5 to x. The target z is copied from the camera's current
                // z, so MoveTo shifts only x and y.
                Vector3 cameraPosition = _baseCampController.View.mouseToGrid.ConvertToWorldPosition(newPosition);
                cameraPosition.x += _baseCampController.View.mouseToGrid.CellWidth / 2.0f;
                cameraPosition.y += _baseCampController.View.mouseToGrid.CellHeight / 2.0f;
                cameraPosition.z = _camera.Camera.transform.position.z;
                
                // Moving the camera toward the new position.
                _camera.MoveTo(cameraPosition, 1.0f);
                _roomBuilder.Show(new RoomBuilder(_placeholderRoom));
                _ui.ShowBuildingGrid();
            }
            else
            {
                Debug.LogWarning("Base is not properly built to allow another room!!");
                _baseCampController.View.EnterManagementMode();
            }
            
            // These steps run in both branches: doors are cleaned, in-progress visuals are hidden
            // and view events are unsubscribed.
            _baseCampController.BaseDoorsSystem.CleanDoors(_baseCampController.View.Model);
            _baseCampController.View.HideBuildingInProgressVisuals();
            _baseCampController.View.UnsubscribeToEvents();
        }

        protected override void OnExit()
        {
            _buildingMenu.Hide();

            _roomBuilder.FreeView();

            // The placeholder is dropped from the model only when the current state id is
            // "Management". Any other transition leaves it placed.
            if (_statesController.CurrentStateId == "Management")
            {
                _baseCampController.RemoveRoomPlaceholder(_baseCampController.View.Model, _placeholderRoom);
            }
            
            // Base props are refreshed whether or not the placeholder was removed.
            _baseCampController.RefreshBaseProps(_baseCampController.View.Model);

            _ui.HideBuildingGrid();

            _baseCampController.View.UnsubscribeToEvents();
            _baseCampController.View.RefreshBuildingInProgressVisuals();
        }

        protected override void OnClickOnGrid(ClickOnGridEvent e)
        {
            Debug.Log("<Building> == Click");
        }
        
        protected override void OnLongClickOnGrid(LongClickOnGridEvent e)
        {
            Debug.Log("<Building> == Long click");
        }

        /// <summary>
        /// Does nothing until the building menu callback has set _buildingMenu.
        /// </summary>
        public void ToggleSaveButton(bool toggle)
        {
            if (_buildingMenu != null)
            {
                _buildingMenu.SaveButton.interactable = toggle;
            }
        }
    }
}
