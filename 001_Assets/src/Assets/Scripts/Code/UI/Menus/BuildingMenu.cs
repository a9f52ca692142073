/*
 * Finishes or abandons the edit of a room in the base camp builder. Saving asks the room builder
 * view to commit. On failure it shows a notification and refocuses the camera on the room. On
 * success it releases the builder view, then either enters improvement editing for rooms whose
 * main improvement is not a crate, or plays build feedback and returns to management mode.
 * Cancelling and closing revert the edit and return to management mode.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Utils;

using DoozyUI;

using UnityEngine;
using UnityEngine.UI;

using Zenject;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Views.Rooms;

namespace Zaltanix.Zombies.UI.Menus
{
    public class BuildingMenu : Menu
    {
        // References -----------------------------------------------------------------------------
        public Button SaveButton;

        // Injection  -----------------------------------------------------------------------------
        [Inject]
        private BaseCampController _baseCampController;

        [Inject]
        private RoomBuilderController _roomBuilderController;

        [Inject]
        private RoomController _roomController;

        [Inject(Id = "mainCamera")]
        private CameraBoxedZoom _camera;

        [Inject] AudioSystem _audioSystem;

		[Inject] OneShotFXSystem _fxSystem;

        // Events ---------------------------------------------------------------------------------
        public void OnSaveChangesButtonClicked()
        {
            // True only when the room has a main improvement whose TemplateId is neither
            // "fakeCrate" nor "materialCrate". The null test comes first so the && short-circuit
            // never dereferences a missing improvement. For example, a "materialCrate" improvement
            // gives false, so a save takes the build-effect branch.
            bool isNewRoom = _roomBuilderController.View.EditedRoomView.Model.MainImprovement != null && !_roomBuilderController.View.EditedRoomView.Model.MainImprovement.TemplateId.Equals("fakeCrate") && !_roomBuilderController.View.EditedRoomView.Model.MainImprovement.TemplateId.Equals("materialCrate");
            bool success = _roomBuilderController.View.SaveChanges(goingToImprovement: isNewRoom);
            RoomBuilderView roomBuilder = _roomBuilderController.View;
            if (!success)
            {
                // The notification stays for 3.5 seconds and joins the room template id with the
                // base camp's last layout check error.
                DoozyUI.UIManager.ShowNotification("Notification-Zombies", 3.5f, false, "Invalid position", roomBuilder.Model.room.Template.id + " " + _baseCampController.PreviousLayoutCheckError);

                RoomView roomView = roomBuilder.EditedRoomView;
                Vector3 centerPoint = roomView.CalculateCenterPoint();
                // The zoom value scales with room width: a width of 4 gives 4 × 4.75 = 19.
                _camera.FocusOnPoint(centerPoint, roomView.Model.Width * 4.75f, 0.5f, true);
            }
            else
            {
                // The room data for the next mode is still read from the builder view after this
                // call.
                _roomBuilderController.FreeView();
                if (isNewRoom)
                {
                    RoomModel newRoom = _roomBuilderController.View.EditedRoomView.Model;
                    Debug.Log("RoomModel with a main improvement detected! Going to Improvement Edition state.");
                    _baseCampController.View.EnterRoomImprovementsEditMode(newRoom, _roomBuilderController.View.EditedRoomView.Model.MainImprovement.Template.id);
                }
                else
                {
                    // The center is taken before the mode change so the effect spawns on the saved
                    // room.
                    RoomView roomView = roomBuilder.EditedRoomView;
                    Vector3 centerPoint = roomView.CalculateCenterPoint();

                    _audioSystem.Play("UI-BuildRoom");
                    _fxSystem.Play("FX_BuildRoom", centerPoint);

                    _baseCampController.View.EnterManagementMode();
                }  
            }
        }
        public void OnCancelChangesButtonClicked()
        {
            // Same release order as a successful save: revert, free the builder view, then switch
            // mode.
            _roomBuilderController.View.CancelChanges();
            _roomBuilderController.FreeView();
            _baseCampController.View.EnterManagementMode();
        }
        public override void OnCloseButtonClick()
        {
            uo.CleanStackToMainMenu();
			OnCancelChangesButtonClicked();
        }

        // Menu -----------------------------------------------------------------------------------
        protected override void CleanMenu()
        {
        }
        protected override void HideMenu()
        {
        }
        protected override void InitializeMenu()
        {
        }
        protected override void ShowMenu()
        {
        }
    }
}
