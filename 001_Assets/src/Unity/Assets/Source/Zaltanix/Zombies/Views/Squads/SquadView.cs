/*
 * Drives the squad button. Show collects the CharacterView of each non-null member and hooks the
 * DraggableWidget handlers to this view. Dragging over the base camp grid highlights the hovered
 * room. Releasing over a valid sector sends the whole squad, through SquadController, to the
 * middle sector of the room under the input plane. Selecting paints the border and highlights
 * every base camp room, and Clean restores the widget and deselects if needed.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;
using Zaltanix.Zombies.Utils.Entities.Skill;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Views.Squads
{
    public class SquadView : View<Squad>, ISelectableAction, ISelectable
    {
        public DraggableWidget draggableWidget;
        public TransformByDistance transformByDistance;
        Vector3 _draggedImageStartPosition;
        [SerializeField] Image _backgroundBorder;
        private Action<ISelectableAction> _onSelectCallback;
        /// <summary>
        /// The same list is cleared and refilled on each Show rather than replaced, so earlier
        /// references to it see the new contents.
        /// </summary>
        public List<CharacterView> Characters { get; private set; }

        [Inject] SquadController _squadController;
        [Inject] BaseCampController _baseCampController;
        [Inject] CharactersController _charactersController;
        [Inject] RoomController _roomController;

        private bool _isbeingDragged;
        private bool _isSelected;
        private RoomModel _previousHighlughtedRoom;
        [Inject] IAnalyticsProvider _analytics;

        protected override void Show(Squad model)
        {
            if (Characters == null)
            {
                Characters = new List<CharacterView>();
            }
            else
            {
                Characters.Clear();
            }
            
            // Empty slots are skipped, so Characters can be shorter than the squad's array.
            // Example: members [a, null, b] give two views.
            for (int i = 0; i < model.Characters.Length; i++)
            {
                if (model.Characters[i] == null)
                {
                    continue;
                }

                CharacterView characterView = _charactersController.FindView(model.Characters[i]);
                Characters.Add(characterView);
            }

            _isbeingDragged = false;
            draggableWidget.OnDragStart = OnBeginDrag;
            draggableWidget.OnDragged = OnDrag;
            draggableWidget.OnDragEnd = OnEndDrag;
            draggableWidget.OnClick = OnClick;
        }

        public override void Clean()
        {
            draggableWidget.enabled = true;
            transform.localScale = Vector3.one;
            draggableWidget.gameObject.SetActive(true);
            
            if (_isSelected)
            {
                Deselect();
            }
            
            _onSelectCallback = null;
            base.Clean();
        }

        /// <summary>
        /// There is no cooldown gate here; every drag start enables grid tracking before the select
        /// callback runs. The callback is invoked once, and again if this view then reports itself
        /// selected.
        /// </summary>
        public void OnBeginDrag(PointerEventData data)
        {
            _isbeingDragged = true;
            _baseCampController.ToggleMouseToGridLogic(true);

            if (transformByDistance != null)
            {
                transformByDistance.Enable();
            }
            
            if (_onSelectCallback != null)
            {
                _onSelectCallback(this);

                if (IsSelected)
                {
                    _onSelectCallback(this); 
                }
            }
        }

        /// <summary>
        /// Highlights only when the hovered room changes, and clears the highlight once the pointer
        /// leaves every room.
        /// </summary>
        public void OnDrag(PointerEventData data)
        {
            if (_isbeingDragged)
            {
                Vector2 hoveredCell = _baseCampController.View.mouseToGrid.HoveredCell;
                RoomModel target = _baseCampController.GetRoom(_baseCampController.View.Model, hoveredCell);
                
                if (target == null)
                {
                    HidePreviousHighlight();
                    return;    
                }
                
                if (target == _previousHighlughtedRoom)
                {
                    return;    
                }
                
                HidePreviousHighlight();
                HighlightRoom(target);
            }
        }

        public void OnEndDrag(PointerEventData data)
        {
            if (_isbeingDragged)
            {
                _isbeingDragged = false;

                // The drop is accepted by sector validity, but the room comes from the input plane
                // rather than the hovered cell. The analytic is sent even if no room view is
                // returned.
                if (_baseCampController.IsValidSector(_baseCampController.View.mouseToGrid.HoveredCell))
                {
                    RoomView roomView = _baseCampController.GetLastRoomFromInputPlane();
                    ActivateActionOnRoom(roomView);
                    SendDragMovementAnalytic();
                }

                // Clears the base camp's own hovered-room highlight and stops grid tracking,
                // whether or not the drop was accepted.
                _baseCampController.View.HighlightHoveredRoom(false);
                _baseCampController.ToggleMouseToGridLogic(false);

                if (transformByDistance != null)
                {
                    transformByDistance.Disable();
                }

                HidePreviousHighlight();
            }
        }

        public void OnClick(PointerEventData data)
        {
            if (!_isbeingDragged && _onSelectCallback != null)
            {
                _onSelectCallback(this);
            }
        }

        /// <summary>
        /// Moves every squad member to the grid coordinates of the room's middle sector. A null
        /// view is ignored.
        /// </summary>
        public void ActivateActionOnRoom(RoomView roomView)
        {
            if (roomView != null)
            {
                Vector2 targetPosition = roomView.Model.ReturnMiddleSectorCoordsInGrid();
                _squadController.MoveAllSquadToPositionInGrid(targetPosition);
            }
        }

        public void SetOnSelectCallback(Action<ISelectableAction> onSelectCallback)
        {
            _onSelectCallback = onSelectCallback;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
        }

        public void Select()
        {
            _isSelected = true;
            _backgroundBorder.color = new Color32(43, 255, 78, 255);
            HighlightAllRooms();
        }

        public void Deselect()
        {
            _isSelected = false;
            _backgroundBorder.color = Color.white;
            TurnOffAllRooms();
        }
        
        /// <summary>
        /// When the remembered room has no view, the method returns without forgetting it, so the
        /// next call tries again.
        /// </summary>
        private void HidePreviousHighlight()
        {
            if (_previousHighlughtedRoom == null)
            {
                return;
            }

            RoomView previousHighlightedRoomView = _roomController.FindView(_previousHighlughtedRoom);

            if (previousHighlightedRoomView == null)
            {
                return;
            }
            
            previousHighlightedRoomView.TurnOffHighlight();

            _previousHighlughtedRoom = null;
        }

        /// <summary>
        /// Squads do no per-room target check, so any non-null room gets the valid highlight. A
        /// room without a view leaves the remembered room unchanged.
        /// </summary>
        private void HighlightRoom(RoomModel targetRoom)
        {
            RoomView targetRoomView = _roomController.FindView(targetRoom);

            if (targetRoomView == null)
            {
                return;
            }

            if (targetRoom != null)
            {
                targetRoomView.HighlightAsValid();
            }
            else
            {
                targetRoomView.HighlightAsInvalid();
            }

            _previousHighlughtedRoom = targetRoom;
        }

        /// <summary>
        /// Unlike the skill button, this has no null guards: the base camp view, its model and
        /// RoomList must all exist when Select or Deselect runs. After the loop, the last room in
        /// the list is the remembered one.
        /// </summary>
        private void HighlightAllRooms()
        {
            foreach (var room in _baseCampController.View.Model.RoomList)
            {
                HighlightRoom(room);
            }
        }

        private void TurnOffAllRooms()
        {
            foreach (var room in _baseCampController.View.Model.RoomList)
            {
                RoomView roomView = _roomController.FindView(room);

                if (roomView == null)
                {
                    continue;
                }

                roomView.TurnOffHighlight();
            }
        }
        
        /// <summary>
        /// Sends the same DRAG_MOVEMENT design event as the skill button, with empty parameters.
        /// </summary>
        void SendDragMovementAnalytic()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            List<string> categories = new List<string>() { "Gameplay", "Movement" };

            DesignEvent designEvent = new DesignEvent(
                eventName: "DRAG_MOVEMENT",
                parameters: data,
                categories: categories);

            _analytics.SendEvent(designEvent);
        }
    }
}
