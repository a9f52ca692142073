/*
 * Links the test build scene's UI to the base camp. Drag handlers call this class to find the
 * sector under the pointer, place rooms through TestBuild and redraw the camp. CheckBaseCamp tests
 * the displayed layout, enables or disables the builder button, and gates OnBuilderButtonClicked,
 * which swaps the editor layout for the builder layout. Show and IsValidBaseCamp both use the
 * model currently held by BaseCampController.View, not a camp stored in this class.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Views.Rooms.Sectors;
using DoozyUI;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Test
{
    public class TestBuildUIController : MonoBehaviour
    {
        public enum ETestBuildMode { Builder, Editor }
        private ETestBuildMode _mode;
        public TestBuild TestBuild;

        [SerializeField] public UIButton BuilderButton;
        [SerializeField] public Transform RoomsInventory;
        [SerializeField] public GameObject RoomPrefab;

        [Inject] public BaseCampController BaseCampController;

        private bool _pressed = false;
        /// <summary>
        /// Starts as true, so builder mode can be entered before the first CheckBaseCamp call.
        /// </summary>
        private bool _isValidBaseCamp = true;

        private void Update()
        {
        }

        private void OnEditorButtonClicked()
        {
            _mode = ETestBuildMode.Editor;
            RefreshInventory();
        }

        private void OnBuilderButtonClicked()
        {

            if (_isValidBaseCamp)
            {
                _mode = ETestBuildMode.Builder;
                // DoozyUI's UIManager finds layouts by name, so these strings must match UI
                // elements in the scene.
                DoozyUI.UIManager.HideUiElement("TestBuild_EditorLayout");
                DoozyUI.UIManager.ShowUiElement("TestBuild_BuilderLayout");
            }
        }
        public void RefreshInventory()
        {

        }

        public void BuildRoom(int roomIndex, int x, int y)
        {

        }

        public void Show()
        {
            BaseCampController.Show(BaseCampController.View.Model);
        }

        public void ToggleMouseToGridLogic (bool toogle)
        {
            BaseCampController.ToggleMouseToGridLogic(toogle);
        }

		public SectorView GetLastSectorViewFromInputPlane()
        {
			return BaseCampController.GetLastSectorViewFromInputPlane();
		}
        public void CreateRoom(string type, int x, int y)
        {
            // The type string must match one of the case labels in TestBuild.BuildRoomFromUI, or
            // nothing is built.
            TestBuild.BuildRoomFromUI(type, x , y);
        }

        public void CheckBaseCamp()
        {
            _isValidBaseCamp = IsValidBaseCamp();
            if (_isValidBaseCamp)
            {
                BuilderButton.EnableButtonClicks();
            }
            else
            {
                BuilderButton.DisableButtonClicks();
            }
            RefreshInventory();
        }
        public bool IsValidBaseCamp()
        {
            return BaseCampController.IsValidLayout(BaseCampController.View.Model);
        }
    }
}
