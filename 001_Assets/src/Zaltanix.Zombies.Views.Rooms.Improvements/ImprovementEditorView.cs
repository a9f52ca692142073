/*
 * Lets the player move and rotate a room improvement on its room's grid, with direction arrows and
 * a valid or invalid tint on every colorable child. Show finds the room view and improvement view
 * through the two controllers, puts the improvement view under this editor and moves the editor to
 * the model's current cell. Select hooks the drag callbacks of the required SnappedDragOverGrid
 * and takes the improvement out of the room grid. Each cell change then updates the model, the
 * arrows and the tint and posts a message-bus event. Deselect unhooks the callbacks and saves only
 * when the current cell is placeable, while CancelChanges restores the original cell and rotation.
 */
using Zaltanix.Assets.Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;
using Zaltanix.Zombies.Utils.Input;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Views.Rooms.Improvements
{
    using Events;

    /// <summary>
    /// The required component guarantees that GetComponent in Initialize finds the drag helper.
    /// </summary>
    [RequireComponent(typeof(SnappedDragOverGrid))]
    public class ImprovementEditorView : View<ImprovementEditor>, IInitializable, ISelectable, IStateValidable
    {
        // -------------------------------------------------------
        // Inspector variables

        [SerializeField]
        private GameObject _arrowsContainer = null;

        /// <summary>
        /// Each arrow is switched on by RefreshArrows only while the neighbouring cell in its
        /// direction lies inside the mouse grid.
        /// </summary>
        [SerializeField]
        private GameObject _topArrow = null;

        [SerializeField]
        private GameObject _rightArrow = null;

        [SerializeField]
        private GameObject _bottomArrow = null;

        [SerializeField]
        private GameObject _leftArrow = null;

        /// <summary>
        /// Tints painted on every collected IColorable by AsValid and AsInvalid.
        /// </summary>
        [Header("Parameters")]

        [SerializeField]
        private Color _validColor;

        [SerializeField]
        private Color _invalidColor;


        /// <summary>
        /// Audio clip names handed to the AudioSystem; PlaySound skips a null or empty name, so
        /// leaving one blank silences that action.
        /// </summary>
        [SerializeField]
        private string _selectSound;

        [SerializeField]
        private string _deselectSound;

        [SerializeField]
        private string _changePositionSound;

        [SerializeField]
        private string _rotateSound;

        // -------------------------------------------------------
        // Injections

        [Inject]
        private IAssertionSystem _assertionSystem = null;

        [Inject]
        private RoomController _roomController = null;

        [Inject]
        private RoomImprovementsController _improvementsController = null;

        [Inject]
        private IMessageBus _messageBus;

        [Inject]
        private AudioSystem _audioSystem = null;

        // -------------------------------------------------------
        // Variables

        private bool _isInitialized = false;

        /// <summary>
        /// Looked up once in Initialize and kept for the lifetime of the component.
        /// </summary>
        private SnappedDragOverGrid _snappedDragOverGrid = null;

        /// <summary>
        /// Collected with inactive children included, so hidden parts are tinted and reset too.
        /// </summary>
        private IColorable[] _colorables;

        private MouseToGrid _grid;

        private RoomView _roomView;

        private RoomImprovementView _improvementView;

        /// <summary>
        /// Parent the improvement view had before MakeChild; RestoreParent hands the view back to
        /// it.
        /// </summary>
        private Transform _oldImprovementParent = null;

        // -------------------------------------------------------
        // Protected methods
        // -------------------------------------------------------

        protected override void Show(ImprovementEditor model)
        {
            // Initialize returns at once after its first run, so Show can be called for each new
            // model.
            Initialize();

            var roomView = _roomController.FindView(model.Room);
            // When the assertion reports the room view as missing, Show stops here and the grid,
            // position and tint are left as they were.
            if (_assertionSystem.IsEqual(null, roomView, "Failed to find room view."))
            {
                return;
            }

            _roomView = roomView;
            _grid = roomView.mouseToGrid;

            // Binds the drag helper to this room's grid; Select binds it again with the same
            // arguments before enabling it.
            _snappedDragOverGrid.Initialize(_grid, 1, 1);


            // Only the editor is moved here; the improvement view follows it once it becomes a
            // child below.
            PositionAt(transform, model.CurrentPosition, _grid);



            var improvementView = _improvementsController.FindView(model.Improvement);
            if (_assertionSystem.IsEqual(null, improvementView, "Failed to find view for improvement"))
            {
                return;
            }

            // SetParent keeps the world position by default, so the improvement stays where it is
            // on screen and then moves with the editor.
            MakeChild(improvementView);
            _improvementView = improvementView;

            RefreshArrows(_grid, model.CurrentPosition);


            // The first tint comes from IsValid, which runs the same placement rules as dragging
            // uses.
            if (IsValid)
            {
                AsValid();
            }
            else
            {
                AsInvalid();
            }
        }

        /// <summary>
        /// Gives the improvement view back to its earlier parent so it no longer moves with the
        /// editor.
        /// </summary>
        public override void Clean()
        {
            RestoreParent(_improvementView);
        }

        /// <summary>
        /// Guarded by _isInitialized so the component lookups and colorable setup run once.
        /// </summary>
        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            _snappedDragOverGrid = GetComponent<SnappedDragOverGrid>();

            _colorables = GetComponentsInChildren<IColorable>(true);
            

            foreach (var colorable in _colorables)
            {
                colorable.Initialize();
            }

            _isInitialized = true;
        }

        /// <summary>
        /// Removal from the original cell only succeeds if that cell still holds this instance.
        /// Example: shown at (2,0), Select removes it from (2,0), a drag goes to (3,0), then on
        /// deselect the removal at (2,0) returns false and the placement at (3,0) decides the
        /// result.
        /// </summary>
        public bool SaveChanges()
        {
            // Restore parent to detach from editor view
            RestoreParent(_improvementView);

            // Remove from old position
            RemoveImprovementAt(Model.Improvement, Model.Room, Model.OriginalPosition);

            // Save new position
            return PlaceImprovementAt(Model.Improvement, Model.Room, Model.CurrentPosition);
        }

        /// <summary>
        /// Puts the improvement back where it started: the view is snapped to the original cell,
        /// the grid entry moves back and the rotation is restored. Returns true whatever the
        /// placement result was.
        /// </summary>
        public bool CancelChanges()
        {
            // Restore parent to detach from editor view
            RestoreParent(_improvementView);
            // Runs after the view is detached, so the view itself is positioned rather than the
            // editor.
            PositionAt(_improvementView.transform, Model.OriginalPosition, _grid);

            // Remove from selected position
            RemoveImprovementAt(Model.Improvement, Model.Room, Model.CurrentPosition);

            // Put back to original position
            PlaceImprovementAt(Model.Improvement, Model.Room, Model.OriginalPosition);

            // Rotate also plays the rotate sound.
            Rotate(Model.OriginalRotation);
            // Rotate returns without changing the model when no improvement view is attached, so
            // this line still resets the model's rotation.
            Model.CurrentRotation = Model.OriginalRotation;

            // Put previous values so they don't get created on next Show event
            Model.CurrentPosition = Model.OriginalPosition;

            return true;
        }

        /// <summary>
        /// The int casts truncate toward zero, so (2.7, -0.5) becomes (2, 0) and passes the bounds
        /// checks.
        /// </summary>
        private bool PositionAt(Transform element, Vector2 gridPosition, MouseToGrid grid)
        {
            return PositionAt(element, (int)gridPosition.x, (int)gridPosition.y, grid);
        }

        /// <summary>
        /// Checks the cell against the grid's Columns and Rows. An out-of-range cell leaves the
        /// element where it is and returns false; otherwise the element jumps to the cell's world
        /// position.
        /// </summary>
        public bool PositionAt(Transform element, int x, int y, MouseToGrid grid)
        {
            if (x < 0)
            {
                return false;
            }

            if (y < 0)
            {
                return false;
            }

            if (x >= grid.Columns)
            {
                return false;
            }

            if (y >= grid.Rows)
            {
                return false;
            }

            var worldPosition = grid.ConvertToWorldPosition(x, y);

            element.position = worldPosition;

            return true;
        }

        /// <summary>
        /// Mouse-grid bounds only; RefreshArrows uses it to decide which arrows to show.
        /// </summary>
        private bool IsValidPosition(MouseToGrid grid, Vector2 gridPosition)
        {
            return IsValidPosition(grid, (int)gridPosition.x, (int)gridPosition.y);
        }

        private bool IsValidPosition(MouseToGrid grid, int x, int y)
        {
            if (x < 0)
            {
                return false;
            }

            if (y < 0)
            {
                return false;
            }

            if (x >= grid.Columns)
            {
                return false;
            }

            if (y >= grid.Rows)
            {
                return false;
            }

            return true;
        }

        private bool IsValidPosition(RoomModel room, Vector2 gridPosition)
        {
            return IsValidPosition(room, (int)gridPosition.x, (int)gridPosition.y);
        }

        /// <summary>
        /// Bounds come from the room's ImprovementsGrid array, with dimension 0 as x and dimension
        /// 1 as y, not from the mouse grid's Columns and Rows.
        /// </summary>
        private bool IsValidPosition(RoomModel room, int x, int y)
        {
            if (x < 0)
            {
                return false;
            }

            if (x >= room.ImprovementsGrid.GetLength(0))
            {
                return false;
            }

            if (y < 0)
            {
                return false;
            }

            if (y >= room.ImprovementsGrid.GetLength(1))
            {
                return false;
            }

            return true;
        }

        private bool IsValidPositionToPlace(RoomImprovement improvement, RoomModel room, Vector2 gridPosition)
        {
            return IsValidPositionToPlace(improvement, room, (int)gridPosition.x, (int)gridPosition.y);
        }

        /// <summary>
        /// A cell is placeable when it is inside the room grid and is either empty or already holds
        /// this same instance (reference equality). The improvement's vertical rule must hold as
        /// well.
        /// </summary>
        private bool IsValidPositionToPlace(RoomImprovement improvement, RoomModel room, int x, int y)
        {
            // Must be with grid boundaries
            if (!IsValidPosition(room, x, y))
            {
                return false;
            }

            // Must be an empty space or have the current reference
            var currentValue = room.ImprovementsGrid[x, y];
            // Accepting its own instance lets the improvement be placed back on the cell it
            // already occupies.
            var isInstanceReference = improvement == currentValue;
            var isEmpty = currentValue == null;
            if (!isEmpty && !isInstanceReference)
            {
                return false;
            }

            // Must place in defined space
            switch (improvement.Position)
            {
                // Ground improvements may only use row 0, Ceiling ones only rows 1 and up, and any
                // other Position value adds no row rule. Example: a Ceiling improvement at (3,0)
                // is rejected.
                case RoomImprovement.EPosition.Ground:
                    if (y > 0)
                    {
                        return false;
                    }
                    break;

                case RoomImprovement.EPosition.Ceiling:
                    if (y < 1)
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }
        
        /// <summary>
        /// Remove improvement instance from room's grid.
        /// </summary>
        public bool RemoveImprovementAt(RoomImprovement improvement, RoomModel room, Vector2 gridPosition)
        {
            return RemoveImprovementAt(improvement, room, (int)gridPosition.x, (int)gridPosition.y);
        }

        /// <summary>
        /// Remove improvement instance from room's grid.
        /// </summary>
        public bool RemoveImprovementAt(RoomImprovement improvement, RoomModel room, int x, int y)
        {
            // Must be within grid boundaries
            if (!IsValidPosition(room, x, y))
            {
                return false;
            }

            var improvementAtPosition = room.ImprovementsGrid[x, y];

            // Must be the same instance to delete
            if (improvementAtPosition != improvement)
            {
                return false;
            }

            room.RemoveImprovement(x, y);

            return true;
        }

        /// <summary>
        /// Place improvement instance into room's grid.
        /// </summary>
        public bool PlaceImprovementAt(RoomImprovement improvement, RoomModel room, Vector2 gridPosition)
        {
            return PlaceImprovementAt(improvement, room, (int)gridPosition.x, (int)gridPosition.y);
        }

        /// <summary>
        /// Place improvement instance into room's grid.
        /// </summary>
        public bool PlaceImprovementAt(RoomImprovement improvement, RoomModel room, int x, int y)
        {
            // Make sure position is clear
            var isValidPosition = IsValidPositionToPlace(improvement, room, x, y);
            if (_assertionSystem.IsFalse(isValidPosition, $"Trying to place improvement at invalid position {x},{y}"))
            {
                return false;
            }

            // It is, good to go
            return room.PlaceImprovement(improvement, x, y);
        }

        /// <summary>
        /// Does nothing and returns false until Show has attached an improvement view.
        /// </summary>
        public bool Rotate(RoomImprovement.EOrientation rotation)
        {
            if (_improvementView == null)
            {
                return false;
            }

            _improvementView.Rotate(rotation);
            Model.CurrentRotation = rotation;
            PlaySound(_rotateSound);

            return true;
        }

        /// <summary>
        /// Toggles between Left and Right; any orientation other than Left turns to Left.
        /// </summary>
        public bool Rotate()
        {
            if (Model.CurrentRotation == RoomImprovement.EOrientation.Left)
            {
                return Rotate(RoomImprovement.EOrientation.Right);
            }
            else
            {
                return Rotate(RoomImprovement.EOrientation.Left);
            }
        }

        // -------------------------------------------------------
        // Private methods
        // -------------------------------------------------------

        private void OnPositionChanged(Vector2 gridPosition)
        {
            OnPositionChanged((int)gridPosition.x, (int)gridPosition.y);
        }

        /// <summary>
        /// Called by the drag helper while selected. The cell is stored even when it is not
        /// placeable, so IsValid and Deselect always see the latest cell. Because Select removed
        /// the improvement from the grid, its starting cell counts as empty here.
        /// </summary>
        private void OnPositionChanged(int x, int y)
        {
            Model.CurrentPosition = new Vector2(x, y);

            RefreshArrows(_grid, x, y);

            if (IsValidPositionToPlace(Model.Improvement, Model.Room, x, y))
            {
                AsValid();
                _messageBus.Notify<ImprovementEditorViewPositionChangedEvent>(new ImprovementEditorViewPositionChangedEvent(this, x, y, true));
            }
            else
            {
                AsInvalid();
                _messageBus.Notify<ImprovementEditorViewPositionChangedEvent>(new ImprovementEditorViewPositionChangedEvent(this, x, y, false));
            }

            PlaySound(_changePositionSound);
        }

        private void OnDragEnd(Vector2 gridPosition)
        {
            OnDragEnd((int)gridPosition.x, (int)gridPosition.y);
        }

        /// <summary>
        /// Re-checks the cell and re-tints without changing CurrentPosition, then posts the
        /// end-drag event with the validity flag.
        /// </summary>
        private void OnDragEnd(int x, int y)
        {
            if (IsValidPositionToPlace(Model.Improvement, Model.Room, x, y))
            {
                AsValid();
                _messageBus.Notify<ImprovementEditorViewEndDragEvent>(new ImprovementEditorViewEndDragEvent(this, x, y, true));
            }
            else
            {
                AsInvalid();
                _messageBus.Notify<ImprovementEditorViewEndDragEvent>(new ImprovementEditorViewEndDragEvent(this, x, y, false));
            }
        }

        private void RefreshArrows(MouseToGrid grid, int x, int y)
        {
            RefreshArrows(grid, new Vector2(x, y));
        }

        /// <summary>
        /// Uses the Vector2 neighbour helpers Left, Right, Top and Bottom. Each arrow checks only
        /// the neighbour's bounds, not whether that cell is occupied.
        /// </summary>
        private void RefreshArrows(MouseToGrid grid, Vector2 gridPosition)
        {
            _leftArrow.SetActive(IsValidPosition(grid, gridPosition.Left()));
            _rightArrow.SetActive(IsValidPosition(grid, gridPosition.Right()));
            _topArrow.SetActive(IsValidPosition(grid, gridPosition.Top()));
            _bottomArrow.SetActive(IsValidPosition(grid, gridPosition.Bottom()));
        }

        /// <summary>
        /// Records the current parent first so RestoreParent can undo the move.
        /// </summary>
        private void MakeChild(RoomImprovementView improvementView)
        {
            _oldImprovementParent = improvementView.transform.parent;
            improvementView.transform.SetParent(transform);
        }

        private void RestoreParent(RoomImprovementView improvementView)
        {
            improvementView.transform.SetParent(_oldImprovementParent);
            
        }

        private void PlaySound(string soundName)
        {
            if (string.IsNullOrEmpty(soundName))
            {
                return;
            }

            _audioSystem.Play(soundName);
        }


        #region ISelectable implementation

        public bool IsSelected { get; private set; } = false;

        /// <summary>
        /// Shows the arrows, enables dragging and subscribes the two drag callbacks. It then frees
        /// the improvement's cell in the room grid and announces selection with the cell and
        /// whether it was placeable.
        /// </summary>
        public void Select()
        {
            // Show arrows
            _arrowsContainer.SetActive(true);
            IsSelected = true;

            // Enable drag
            _snappedDragOverGrid.enabled = true;
            _snappedDragOverGrid.Initialize(_grid, 1, 1);
            _snappedDragOverGrid.OnPositionChanged += OnPositionChanged;
            _snappedDragOverGrid.OnDragEnd += OnDragEnd;

            // Override selected position to see if came from another valid position
            var isValidPositionToPlace = IsValidPositionToPlace(Model.Improvement, Model.Room, Model.CurrentPosition);

            // Temporaly remove from current place
            var x = (int)Model.CurrentPosition.x;
            var y = (int)Model.CurrentPosition.y;
            // Removes only if the cell holds this instance, leaving the cell free while dragging.
            RemoveImprovementAt(Model.Improvement, Model.Room, (int)x, (int)y);

            PlaySound(_selectSound);
            _messageBus.Notify<ImprovementEditorViewSelectedEvent>(new ImprovementEditorViewSelectedEvent(this, x, y, isValidPositionToPlace));
        }

        /// <summary>
        /// Unsubscribes the drag callbacks registered by Select and plays the deselect sound.
        /// Changes are saved only when the current cell is placeable. Otherwise nothing is written
        /// to the room grid, so the improvement stays out of it since Select, and the editor is
        /// tinted invalid.
        /// </summary>
        public void Deselect()
        {
            // Hide arrows
            _arrowsContainer.SetActive(false);
            IsSelected = false;

            // Disable drag
            _snappedDragOverGrid.enabled = false;
            _snappedDragOverGrid.OnPositionChanged -= OnPositionChanged;
            _snappedDragOverGrid.OnDragEnd -= OnDragEnd;

            PlaySound(_deselectSound);

            // Get data for deselection
            var x = (int)Model.CurrentPosition.x;
            var y = (int)Model.CurrentPosition.y;

            // Save changes if can place
            if (IsValidPositionToPlace(Model.Improvement, Model.Room, x, y))
            {
                // If its ok, save it
                SaveChanges();
                // SaveChanges has already detached the improvement view from this editor at this
                // point.
                _messageBus.Notify<ImprovementEditorViewDeselectedEvent>(new ImprovementEditorViewDeselectedEvent(this, x, y, true));
            }
            else
            {
                // If it was invalid, just put some color so user can see it
                AsInvalid();
                _messageBus.Notify<ImprovementEditorViewDeselectedEvent>(new ImprovementEditorViewDeselectedEvent(this, x, y, false));
            }
        }
        #endregion

        #region IStateValidable implementation

        /// <summary>
        /// Evaluated on each read against the model's current cell and the live room grid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return IsValidPositionToPlace(Model.Improvement, Model.Room, Model.CurrentPosition);
            }
        }
        #endregion

        #region IStateValidable implementation

        public void AsValid()
        {
            foreach (var colorable in _colorables)
            {
                colorable.Paint(_validColor);
            }
        }

        public void AsInvalid()
        {
            foreach (var colorable in _colorables)
            {
                colorable.Paint(_invalidColor);
            }
        }
        #endregion

        #region ISelectable implementation

        /// <summary>
        /// Paints every colorable back to the InitialColor it reports, dropping the valid or
        /// invalid tint.
        /// </summary>
        public void ResetState()
        {
            foreach (var colorable in _colorables)
            {
                // Then gray back to original color
                colorable.Paint(colorable.InitialColor);
            }
        }
        #endregion
    }
}
