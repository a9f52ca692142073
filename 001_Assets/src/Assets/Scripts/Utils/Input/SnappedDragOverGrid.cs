/*
 * Lets a multi-cell object be dragged with the left mouse button and snaps it to the cells of a
 * grid supplied by MouseToGrid. Initialize must run first, because Update does nothing while
 * MouseToGrid is null. Each frame Update tries drag start, then drag, then drag end, and stops at
 * the first step that handles input. A drag records which cell of the footprint was grabbed, then
 * moves the object so that cell stays under the pointer, but only where the whole footprint stays
 * inside the grid. While dragging it turns off camera panning, and restores it afterwards.
 */
using Zaltanix.Core;
using Zaltanix.Zombies.Utils.Input;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Input
{
    public class SnappedDragOverGrid : MonoBehaviour
    {
        /// <summary>
        /// Grid coordinates passed to the start, move and end events.
        /// </summary>
        public delegate void PositionEvent(Vector2 gridPosition);

        [HeaderAttribute("Parameters")] public bool focusOnDragEnd;
        public bool allowBorderScroll = true;

        /// <summary>
        /// Static, so it is shared by every instance: while one object is being dragged, clicks on
        /// the others start no drag.
        /// </summary>
        private static bool _someoneIsDragging;
        private float _width;
        private float _height;
        private float _totalWidth;
        private float _totalHeight;
        private int _rows;
        private int _columns;

        [HeaderAttribute("Movement")] [SerializeField] private bool _smoothMovement;
        [SerializeField] private float _movementDuration;
        [SerializeField] private AnimationCurve _movementSpeed;

        [Inject(Id = "mainCamera")] private CameraBoxedZoom _camera;

        /// <summary>
        /// Each event starts with an empty static handler, so Invoke never finds a null delegate
        /// even with no subscribers.
        /// </summary>
        public event PositionEvent OnPositionChanged = DefaultAction;
        public event PositionEvent OnDragStart = DefaultAction;
        public event PositionEvent OnDragEnd = DefaultAction;

        public System.Func<bool> OnEndDragAction = null;

        private bool _simulatedInitialClick;
        public MouseToGrid MouseToGrid { get; private set; }
        public bool DragStarted { get; private set; }
        public Vector2 GridPosition { get; private set; }

        private Vector3 _offset;
        private Vector3 _initialClickOffset;
        /// <summary>
        /// Grid offset from the object's own cell to the grabbed cell. For example, a click on cell
        /// (7,4) of an object at cell (5,3) stores (2,1).
        /// </summary>
        private Vector2 _initialGridOffset;
        private Vector3 _originPosition;
        /// <summary>
        /// Bounds of the rectangle last used for hit-testing; OnDrawGizmos also reads them.
        /// </summary>
        private float _left, _right, _top, _bottom;

        /// <summary>
        /// Whether the camera could move before the drag began, so the drag only turns movement
        /// back on if it was on before.
        /// </summary>
        private bool _cameraWasMovable;

        private Tween _movementTween;

        private static void DefaultAction(Vector2 gridPosition)
        {
        }

        public bool IgnoreInputDuringThisFrame { get; set; }
        /// <summary>
        /// Makes the next Update behave as if the button had just been pressed at the current
        /// pointer position.
        /// </summary>
        public void EnterDragMode()
        {
            _simulatedInitialClick = true;
        }

        /// <summary>
        /// Footprint size is columns by rows cells. The cell size is read once, so later changes to
        /// MouseToGrid cell size are not picked up.
        /// </summary>
        public void Initialize(MouseToGrid mouseToGrid, int columns, int rows)
        {
            MouseToGrid = mouseToGrid;
            _width = mouseToGrid.CellWidth;
            _height = mouseToGrid.CellHeight;

            _columns = columns;
            _rows = rows;

            _totalWidth = _width * columns;
            _totalHeight = _height * rows;

            // Offset is the left bottom corner
            _offset = -Vector3.right * _width / 2 - Vector3.up * _height / 2;


            GridPosition = mouseToGrid.ConvertToGridPositionRounded(transform.position);
        }

        private void Update()
        {
            if (MouseToGrid == null)
            {
                return;
            }

            // Skips exactly one frame of input and then clears the flag itself.
            if (IgnoreInputDuringThisFrame)
            {
                IgnoreInputDuringThisFrame = false;
                return;
            }
            
            if (HandleDragStart())
                return;

            if (HandleDrag())
                return;

            if (HandleDragEnd())
                return;
            
            HandleNoDrag();
        }

        private bool HandleDragStart()
        {
            // Returns true for any press, even one outside the footprint. Dragging therefore only
            // starts being handled on the next frame.
            if (UnityEngine.Input.GetMouseButtonDown(0) || _simulatedInitialClick)
            {
                _simulatedInitialClick = false;
                var clickedPosition = MouseToGrid.WorldPosition;

                _left = transform.position.x + _offset.x;
                _right = _left + _totalWidth;
                _bottom = transform.position.y + _offset.y;
                _top = _bottom + _totalHeight;

                // A press outside the footprint cancels a drag in progress and gives control of
                // the camera back.
                if (clickedPosition.x < _left ||
                    clickedPosition.x > _right ||
                    clickedPosition.y < _bottom ||
                    clickedPosition.y > _top)
                {
                    if (DragStarted)
                    {
                        _someoneIsDragging = false;
                        if (_camera != null)
                        {
                            if (_cameraWasMovable)
                            {
                                _camera.EnableMovement();
                            }
                            _camera.DisableBorderScroll();
                        }
                    }
                    DragStarted = false;
                }
                else if (!_someoneIsDragging)
                {
                    DragStarted = true;
                    _someoneIsDragging = true;
                    _initialClickOffset = clickedPosition - transform.position;

                    var initialGridPosition = MouseToGrid.ConvertToGridPositionRounded(transform.position);
                    var initialClickGridPosition = MouseToGrid.ConvertToGridPositionRounded(clickedPosition);
                    // The grab offset is taken between rounded cells, so it keeps the grabbed cell
                    // under the pointer for the whole drag.
                    _initialGridOffset = initialClickGridPosition - initialGridPosition;

                    if (_camera != null)
                    {
                        _cameraWasMovable = _camera.CanMove;
                        _camera.DisableMovement();
                        
                        if (allowBorderScroll)
                        {
                            _camera.EnableBorderScroll();
                        }
                        else
                        {
                            _camera.DisableBorderScroll();
                        }
                    }

                    var gridPosition = MouseToGrid.HoveredCell - _initialGridOffset;
                    GridPosition = gridPosition;
                    // GridPosition is set before the event, so a handler that reads GridPosition
                    // gets the new value.
                    OnDragStart.Invoke(gridPosition);
                }

                return true;
            }

            return false;
        }

        private bool HandleDrag()
        {
            if (UnityEngine.Input.GetMouseButton(0) && DragStarted)
            {
                var clickedPosition = MouseToGrid.WorldPosition;

                // Calculate future hovered cell
                _originPosition = MouseToGrid.ConvertToWorldPosition(
                    MouseToGrid.ConvertToGridPositionRounded(transform.position) -
                    _initialGridOffset
                );
                _left = _originPosition.x + _offset.x;
                _right = _left + _width;
                _bottom = _originPosition.y + _offset.y;
                _top = _bottom + _height;

                // Check if mouse changed target cell
                if (clickedPosition.x < _left ||
                    clickedPosition.x > _right ||
                    clickedPosition.y < _bottom ||
                    clickedPosition.y > _top)
                {
                    var gridPosition = MouseToGrid.HoveredCell - _initialGridOffset;
                    // A move that would put any footprint cell off the grid is ignored, and the
                    // object stays where it was.
                    if (FitsInPosition(gridPosition))
                    {
                        var newPosition = MouseToGrid.ConvertToWorldPosition(gridPosition);
                        if (_smoothMovement)
                        {
                            // Kills the previous tween first so two DOMove tweens never fight over
                            // the position.
                            _movementTween?.Kill();
                            _movementTween = transform.DOMove(newPosition, _movementDuration).SetEase(_movementSpeed);
                        }
                        else
                        {
                            transform.position = newPosition;
                        }

                        // The event fires only when the cell actually changes, not on every snap.
                        if (gridPosition.x != GridPosition.x ||
                            gridPosition.y != GridPosition.y)
                        {
                            GridPosition = gridPosition;
                            OnPositionChanged.Invoke(GridPosition);
                        }
                    }
                }

                return true;
            }

            return false;
        }

        private bool HandleDragEnd()
        {
            // In the release frame GetMouseButton is already false, so HandleDrag does not take it
            // and control reaches this method.
            if (UnityEngine.Input.GetMouseButtonUp(0) && DragStarted)
            {
                if (_camera != null)
                {
                    if (_cameraWasMovable)
                    {
                        _camera.EnableMovement();
                    }
                    _camera.DisableBorderScroll();
                }

                DragStarted = false;
                _someoneIsDragging = false;
                // GridPosition comes from the hovered cell, limited by MouseToGrid, when that cell
                // is valid, and otherwise from the object's rounded position. The transform itself
                // is not moved here.
                if (MouseToGrid.IsValidCoordinates(MouseToGrid.HoveredCell - _initialGridOffset))
                {
                    GridPosition =
                        MouseToGrid.CalculatePositionInsideLimits(MouseToGrid.HoveredCell - _initialGridOffset);
                }
                else
                {
                    GridPosition = MouseToGrid.ConvertToGridPositionRounded(transform.position);
                }

                Debug.Log($"Hovered: {MouseToGrid.HoveredCell} Initial offset: {_initialGridOffset} Final: {GridPosition}");

                if (focusOnDragEnd)
                {
                    if (_camera != null)
                    {
                        // Aims the camera at the centre of the footprint's bottom-left cell and
                        // keeps the camera's own z.
                        var finalPosition = transform.position + Vector3.right * _width / 2 +
                                            Vector3.up * _height / 2;
                        finalPosition.z = _camera.Camera.transform.position.z;

                        _camera.MoveTo(finalPosition, true);
                    }
                }

                OnDragEnd.Invoke(GridPosition);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps the gizmo rectangle following the object while no drag is running.
        /// </summary>
        private void HandleNoDrag()
        {
            _left = transform.position.x + _offset.x;
            _right = _left + _totalWidth;
            _bottom = transform.position.y + _offset.y;
            _top = _bottom + _totalHeight;
        }

        /// <summary>
        /// Every cell in the columns-by-rows footprint, with gridPosition as its bottom-left cell,
        /// must be inside the limits. With zero rows or columns it returns true.
        /// </summary>
        private bool FitsInPosition(Vector2 gridPosition)
        {
            for (var i = 0; i < _rows; i++)
            {
                for (var j = 0; j < _columns; j++)
                {
                    // The casts to int truncate, so fractional grid positions round toward zero.
                    if (!MouseToGrid.IsInsideLimits((int) gridPosition.x + j, (int) gridPosition.y + i))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void OnDrawGizmos()
        {
            // Green while dragging, grey otherwise.
            if (DragStarted)
            {
                Gizmos.color = Color.green;
            }
            else
            {
                Gizmos.color = Color.gray;
            }

            // _offset.z is always 0, so the outline lies at the object's own depth.
            var v1 = new Vector3(_left, _bottom, transform.position.z + _offset.z);
            var v2 = new Vector3(_right, _bottom, transform.position.z + _offset.z);
            var v3 = new Vector3(_right, _top, transform.position.z + _offset.z);
            var v4 = new Vector3(_left, _top, transform.position.z + _offset.z);

            Gizmos.DrawLine(v1, v2);
            Gizmos.DrawLine(v2, v3);
            Gizmos.DrawLine(v3, v4);
            Gizmos.DrawLine(v4, v1);

            Gizmos.DrawSphere(v1, 0.2f);
            Gizmos.DrawSphere(v2, 0.2f);
            Gizmos.DrawSphere(v3, 0.2f);
            Gizmos.DrawSphere(v4, 0.2f);
        }
    }
}
