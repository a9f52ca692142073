/*
 * Drag handle for one listed room. OnDrag moves the dragged rectangle by the pointer's delta.
 * OnEndDrag asks the UI controller for the sector under the pointer, passes that sector's grid
 * cell to BuildRoom, snaps the handle back and checks the camp's validity again.
 */
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Views.Rooms.Sectors;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zaltanix.Zombies.Test
{
    public class TestBuildUIRoomController : MonoBehaviour
    {
        [SerializeField] public TextMeshProUGUI RoomNameText;

        private int _roomIndex;
        private TestBuildUIController TestBuildUIController;

        public RectTransform DraggedObject;
        private Vector3 _draggedObjectStartPosition;
        public void Initialize(RoomModel room, int index, TestBuildUIController testBuildUIController)
        {
            _roomIndex = index;
            // The label joins the room id and the index, for example id junkyard with index 2
            // gives junkyard_2.
            RoomNameText.SetText(room.Id + "_" + _roomIndex);
            TestBuildUIController = testBuildUIController;
        }

        public void OnDrag(BaseEventData eventData)
        {
            PointerEventData pointerEventData = eventData as PointerEventData;

            DraggedObject.localPosition += new Vector3(pointerEventData.delta.x, pointerEventData.delta.y);
        }

        public void OnEndDrag()
        {
            SectorView sectorView = TestBuildUIController.GetLastSectorViewFromInputPlane();

            if (sectorView != null)
            {
                TestBuildUIController.BuildRoom(_roomIndex, sectorView.GlobalGridX, sectorView.GlobalGridY);
                TestBuildUIController.Show();
            }

            // _draggedObjectStartPosition is never assigned here, so it keeps its default of zero
            // and the handle returns to its parent's origin.
            DraggedObject.localPosition = _draggedObjectStartPosition;

            // Runs whether or not a sector was hit.
            TestBuildUIController.CheckBaseCamp();
        }
    }
}
