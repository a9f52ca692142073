/*
 * Drives the editor for moving a room in the base camp. Show finds the RoomView for the builder's
 * room and places this object and four arrow containers around the room's grid footprint. It then
 * takes the room out of the camp model, places it back as a preview, and listens to the view's
 * SnappedDragOverGrid. Each position change re-places the preview at the new cell, swaps the
 * underground tiles, and colours the room valid or invalid. SaveChanges commits the move only when
 * IsChangeValid passes, CancelChanges removes the preview, and Clean detaches the drag handlers.
 */
using zaltanix.coreserver.model.raw;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.External.Docs;
using Zaltanix.Zombies.External.Utils.Data;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.States.MainScene;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Views.Camps;
using UnityEngine;
using Zenject;
using zaltanix.buildings;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Managers.Building;

namespace Zaltanix.Zombies.Views.Rooms
{
    public class RoomBuilderView : View<RoomBuilder>
    {
        [Header("References")]
        public Transform leftArrowContainer;
        public Transform rightArrowContainer;
        public Transform bottomArrowContainer;
        public Transform topArrowContainer;
        
        [Inject] protected BaseCampController baseCampController;
        [Inject] protected RoomController roomController;
        [Inject] private RoomSystem _roomSystem;
        [Inject] protected BuildingsController _buildingsController;
        [Inject] private RoomBuilderController _roomBuilderController;
        [Inject] private AudioSystem _audioSystem;

        private BuildingState _buildingState;
        private MouseToGrid _mouseToGrid;
        protected SnappedDragOverGrid dragger;
        
        /// <summary>
        /// Keeps the view that was being edited before the latest Show replaced EditedRoomView.
        /// </summary>
        private RoomView _previousEditedRoomView;
        private Vector2 _originalPosition;
        /// <summary>
        /// The grid cell the preview currently covers. OnPositionChanged restores that cell's
        /// underground tile before moving on, and CancelChanges restores the same cell.
        /// </summary>
        private Vector2 _lastGridPosition;
        /// <summary>
        /// True from Show until Clean; position changes that arrive outside that window are
        /// ignored.
        /// </summary>
        private bool _isEditing;

        public RoomView EditedRoomView { get; private set; }

        protected override void Show(RoomBuilder model)
        {
            _mouseToGrid = baseCampController.View.mouseToGrid;
            _isEditing = true;
            // Saved before the lookup below overwrites EditedRoomView.
            _previousEditedRoomView = EditedRoomView;

            // Find the matching view for this model and use that.
            EditedRoomView = roomController.FindView(model.room);

            // Returns before any camp change or drag subscription when the room has no view.
            if (EditedRoomView == null)
            {
                Debug.LogWarning("Could not find view for room " + model.room + " while trying to show the room editor.");
                return;
            }

            dragger = EditedRoomView.GetComponent<SnappedDragOverGrid>();

            // Puts this object at the world position of the room's grid origin cell.
            transform.position = _mouseToGrid.ConvertToWorldPosition(model.room.X, model.room.Y);

            int builderRoomX = base.Model.room.X;
            int builderRoomY = base.Model.room.Y;
            int builderRoomWidth = base.Model.room.Width;
            int builderRoomHeight = base.Model.room.Height;

            // Each arrow is placed from the room's grid rectangle; the Calculate methods below
            // show how the edge midpoint is picked.
            leftArrowContainer.position = CalculateLeftArrowPosition(builderRoomX, builderRoomY, builderRoomWidth, builderRoomHeight);
            rightArrowContainer.position = CalculateRightArrowPosition(builderRoomX, builderRoomY, builderRoomWidth, builderRoomHeight);
            bottomArrowContainer.position = CalculateBottomArrowPosition(builderRoomX, builderRoomY, builderRoomWidth, builderRoomHeight);
            topArrowContainer.position = CalculateTopArrowPosition(builderRoomX, builderRoomY, builderRoomWidth, builderRoomHeight);

            string name;
            if (model.room is Orchard)
            {
                name = "orchard";
            }
            else
            {
                name = model.room.Width + "x" + model.room.Height;
            }

            EditedRoomView.MakeMovable();
            EditedRoomView.Select();

            // The room is removed from the camp model first and then placed again at its own X and
            // Y with the final flag false, so the camp holds it as a preview while it is dragged.
            baseCampController.RemoveRoom(baseCampController.View.Model, EditedRoomView.Model);

            // The dragger's current cell starts as both the original and the last position, so the
            // first move restores the underground tile under the room's starting footprint.
            _originalPosition = dragger.GridPosition;
            _lastGridPosition = _originalPosition;
            baseCampController.PlaceRoom(baseCampController.View.Model, base.Model.room, (int)model.room.X, (int)model.room.Y, false); // PLACE the room as a PRE-VIEW
            baseCampController.RefreshExteriorWalls(baseCampController.View.Model); // to see WALLS in Editor

            // Sets the valid or invalid overlay for the starting position before any drag happens.
            bool valid = IsChangeValid();
            UpdateOverlay(valid);

            // Handlers are attached only after all the state above is set up.
            dragger.OnDragEnd += OnDragEnd;
            dragger.OnPositionChanged += OnPositionChanged;
        }

        public override void Clean()
        {
            // Handlers come off the same dragger they were added to, and clearing _isEditing makes
            // any late position event a no-op.
            EditedRoomView.DisableImprovementsGrid();

            dragger.OnDragEnd -= OnDragEnd;
            dragger.OnPositionChanged -= OnPositionChanged;

            _isEditing = false;
        }

        /// <summary>
        /// Commits the move only when IsChangeValid passes; otherwise it logs, leaves the camp
        /// model unchanged and returns false.
        /// </summary>
        public bool SaveChanges(bool goingToImprovement)
        {
            if (IsChangeValid())
            {
                // Do the actual model logic here.
                baseCampController.RemoveRoom(baseCampController.View.Model, EditedRoomView.Model);

                // The cell comes from the room view's world position, rounded to the grid, not
                // from _lastGridPosition.
                Vector2 currentGridPosition = _mouseToGrid.ConvertToGridPositionRounded(EditedRoomView.transform.position);

                // When going on to improvements, the room model is placed again with the final
                // flag true; otherwise a new room is created from the model's template at that
                // cell.
                if (goingToImprovement)
                {
                    baseCampController.PlaceRoom(baseCampController.View.Model, EditedRoomView.Model, currentGridPosition, true);
                }
                else
                {
                    baseCampController.CreateRoom(baseCampController.View.Model, EditedRoomView.Model.Template, currentGridPosition);
                }

                // After the layout changes, walls, connectivity and the path are refreshed before
                // the builder view is released.
                baseCampController.RefreshExteriorWalls(baseCampController.View.Model);
                baseCampController.CheckLayoutConnectivity(baseCampController.View.Model);
                baseCampController.UpdatePath();

                _roomBuilderController.FreeView();

                return true; 
            }

            Debug.Log("Invalid change, so changes should not be saved.");
            return false;
        }

        /// <summary>
        /// Removes the preview, redraws the walls and restores the underground tile under the
        /// footprint at the last dragged cell.
        /// </summary>
        public void CancelChanges()
        {
            baseCampController.RemoveRoom(baseCampController.View.Model, base.Model.room);
            baseCampController.RefreshExteriorWalls(baseCampController.View.Model);
            baseCampController.ShowUndergroundTile(baseCampController.View.Model, _lastGridPosition, EditedRoomView.Model.Width, EditedRoomView.Model.Height);     
        }

        /// <summary>
        /// Checks foundations at the dragger's current cell, then reachability, then fit, and
        /// returns false at the first check that fails; subclasses may override it.
        /// </summary>
        public virtual bool IsChangeValid()
        {
            // Connectivity is recalculated before any of the checks run.
            baseCampController.CheckLayoutConnectivity(baseCampController.View.Model);

            Vector2 newGridPosition = dragger.GridPosition;

            if (!baseCampController.CheckRoomFoundations(baseCampController.View.Model, EditedRoomView.Model.Building.Template, newGridPosition))
            {
                return false;
            }

            if (!baseCampController.CanBeReached(baseCampController.View.Model, EditedRoomView.Model))
            {
                return false;
            }

            if (!baseCampController.FitsIn(baseCampController.View.Model, EditedRoomView.Model, newGridPosition))
            {
                return false;
            }

            return true;
        }

        private void UpdateOverlay(bool isValid)
        {
            if (isValid)
            {
                EditedRoomView.AsValid();
            }
            else
            {
                EditedRoomView.AsInvalid();
            }
        }

        private void OnDragEnd(Vector2 gridPosition)
        {
        }

        /// <summary>
        /// Each move plays the move sound and re-places the preview at the new cell, so the camp
        /// model always holds the room where it is drawn.
        /// </summary>
        private void OnPositionChanged(Vector2 gridPosition)
        {
            if (!_isEditing)
            {
                return;
            }

            _audioSystem.Play("UI-MoveBuilding",
                AudioSystem.ECategory.Effects,
                1f,
                AudioSystem.EPlayMode.Normal,
                AudioSystem.EPriority.High);

            baseCampController.RemoveRoom(baseCampController.View.Model, base.Model.room);
            baseCampController.PlaceRoom(baseCampController.View.Model, base.Model.room, gridPosition, false);
            baseCampController.RefreshExteriorWalls(baseCampController.View.Model);

            // Tiles are shown at the old cell before they are hidden at the new one, so where the
            // two footprints overlap the new footprint ends up hidden.
            baseCampController.ShowUndergroundTile(baseCampController.View.Model, _lastGridPosition, base.Model.room.Width, base.Model.room.Height);
            baseCampController.HideUndergroundTile(baseCampController.View.Model, gridPosition, base.Model.room.Width, base.Model.room.Height);

            EditedRoomView.RefreshImprovements();
            
            UpdateOverlay(IsChangeValid());

            // Updated only after both tile calls have used the previous cell.
            _lastGridPosition = gridPosition;

            transform.position = _mouseToGrid.ConvertToWorldPosition(gridPosition.x, gridPosition.y);
        }

        /// <summary>
        /// Uses the leftmost column at row y + floor(height / 2). For height 4 that is row y+2 with
        /// a BottomLeft pivot; for height 3 it is row y+1 with a MiddleLeft pivot, so both even and
        /// odd heights land on the midpoint of the edge.
        /// </summary>
        private Vector3 CalculateLeftArrowPosition(int x, int y, int width, int height)
        {
            int intermediateXPosition = 0;
            int intermediateYPosition = Mathf.FloorToInt(height / 2f);

            MouseToGrid.EPivotType pivotType = (height) % 2 == 0 ? MouseToGrid.EPivotType.BottomLeft : MouseToGrid.EPivotType.MiddleLeft;
            Vector3 position = _mouseToGrid.ConvertToWorldPosition(x + intermediateXPosition, y + intermediateYPosition, pivotType);

            return position;
        }

        /// <summary>
        /// Same row choice as the left arrow, on column x + width - 1; for width 3 that is column
        /// x+2.
        /// </summary>
        private Vector3 CalculateRightArrowPosition(int x, int y, int width, int height)
        {
            int intermediateXPosition = width - 1;
            int intermediateYPosition = Mathf.FloorToInt(height / 2f);

            MouseToGrid.EPivotType pivotType = (height) % 2 == 0 ? MouseToGrid.EPivotType.BottomRight : MouseToGrid.EPivotType.MiddleRight;

            Vector3 position = _mouseToGrid.ConvertToWorldPosition(x + intermediateXPosition, y + intermediateYPosition, pivotType);

            return position;
        }

        /// <summary>
        /// Uses row y at column x + floor(width / 2). For width 4 that is column x+2 with a
        /// BottomLeft pivot; for width 5 it is column x+2 with a BottomMiddle pivot.
        /// </summary>
        private Vector3 CalculateBottomArrowPosition(int x, int y, int width, int height)
        {
            int intermediateXPosition = Mathf.FloorToInt(width / 2f);
            int intermediateYPosition = 0;

            MouseToGrid.EPivotType pivotType = (width) % 2 == 0 ? MouseToGrid.EPivotType.BottomLeft : MouseToGrid.EPivotType.BottomMiddle;

            Vector3 position = _mouseToGrid.ConvertToWorldPosition(x + intermediateXPosition, y + intermediateYPosition, pivotType);

            return position;
        }

        /// <summary>
        /// Same column choice as the bottom arrow, on row y + height - 1, with TopLeft for even
        /// widths and TopMiddle for odd ones.
        /// </summary>
        private Vector3 CalculateTopArrowPosition(int x, int y, int width, int height)
        {
            int intermediateXPosition = Mathf.FloorToInt(width / 2f);
            int intermediateYPosition = height - 1;

            MouseToGrid.EPivotType pivotType = (width) % 2 == 0 ? MouseToGrid.EPivotType.TopLeft : MouseToGrid.EPivotType.TopMiddle;

            Vector3 position = _mouseToGrid.ConvertToWorldPosition(x + intermediateXPosition, y + intermediateYPosition, pivotType);

            return position;
        }
    }
}
