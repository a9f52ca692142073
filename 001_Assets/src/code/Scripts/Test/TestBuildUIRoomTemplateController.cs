/*
 * Drag handle for a room template. Dragging moves it by the pointer's delta. Dropping it on a
 * sector asks the UI controller to create a room of RoomType at that sector's grid cell and redraw
 * the camp, and then the handle snaps back.
 */
using Zaltanix.Zombies.Views.Rooms.Sectors;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zaltanix.Zombies.Test
{
    public class TestBuildUIRoomTemplateController : MonoBehaviour
    {
        /// <summary>
        /// Must equal one of the case labels in TestBuild.BuildRoomFromUI, such as stairs or
        /// orchard.
        /// </summary>
        public string RoomType;
        public TestBuildUIController TestBuildUIController;
        public RectTransform DraggedObject;
        private Vector3 _draggedObjectStartPosition;

        public void OnDrag(BaseEventData eventData)
        {
            PointerEventData pointerEventData = eventData as PointerEventData;

            DraggedObject.localPosition += new Vector3(pointerEventData.delta.x, pointerEventData.delta.y);
        }

        public void OnEndDrag()
        {
            SectorView sectorView = this.TestBuildUIController.GetLastSectorViewFromInputPlane();

            if (sectorView != null)
            {
                this.TestBuildUIController.CreateRoom(RoomType, sectorView.GlobalGridX, sectorView.GlobalGridY);
                this.TestBuildUIController.Show();
            }

            DraggedObject.localPosition = _draggedObjectStartPosition;
        }
    }
}
