/*
 * Drag handle for placing a room from the edit menu. Initialize stores the room and menu and
 * labels the button, and OnDrag moves DraggedObject by each pointer delta. OnEndDrag asks the menu
 * for the sector under the input, builds the room there, snaps the handle back, and has the menu
 * check the base camp.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.Sounds;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Injection;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Zenject;
using UnityEngine.EventSystems;

namespace Zaltanix.Zombies.Views.Rooms
{
    public class RoomButtonView : View<RoomModel>
    {
		public TextMeshProUGUI RoomNameText;
        private EditMenu _editMenu;

        public RectTransform DraggedObject;
        private Vector3 _draggedObjectStartPosition;
        private RoomModel _room;

        public RoomButtonView()
        {
        }

        public void Initialize(RoomModel room, EditMenu editMenu)
        {
            _room = room;
            RoomNameText.SetText(_room.Template.building_static_id);
            _editMenu = editMenu;
        }

        public void OnDrag(BaseEventData eventData)
        {
            PointerEventData pointerEventData = eventData as PointerEventData;
            // Adds the pointer's movement since the last event to the local position, so the
            // handle follows the drag.
            DraggedObject.localPosition = DraggedObject.localPosition + new Vector3(pointerEventData.delta.x, pointerEventData.delta.y);
        }

        public void OnEndDrag()
        {
            Views.Rooms.Sectors.SectorView sectorView = _editMenu.GetLastSectorViewFromInputPlane();
            if (sectorView != null)
            {
                _editMenu.BuildRoom(_room, sectorView.GlobalGridX, sectorView.GlobalGridY);
            }

            DraggedObject.localPosition = _draggedObjectStartPosition;
            _editMenu.CheckBaseCamp();
        }

        protected override void Show(RoomModel model)
        {
            // Flattens z to 0 and resets the scale to one whenever a model is shown.
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
            transform.localScale = new Vector3(1, 1, 1);
        }
    }
}
