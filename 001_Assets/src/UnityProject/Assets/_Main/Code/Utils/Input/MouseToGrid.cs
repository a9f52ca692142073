/*
 * Maps points on the sibling InputPlane to cells of a _columns by _rows grid and maps cells back
 * to world points. It also republishes plane clicks as grid clicks. Initialize, called from Start,
 * reads the plane's size, divides it into cells and subscribes to the plane click events. Clicks
 * from this object's own plane are floored to cell indices and sent on as ClickOnGridEvent or
 * LongClickOnGridEvent with this component as the sender. Both directions rotate points around
 * transform.position between the plane's tilt and a frame where the grid lies on world x and z.
 * The grid's origin corner is at the minimum x and z.
 */
using System;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Input
{
    [RequireComponent(typeof(InputPlane))]
    public class MouseToGrid : MonoBehaviour, IEventSubscriber
    {
        /// <summary>
        /// Chooses which point within a cell ConvertToWorldPosition returns, as offsets along
        /// reference-frame x (left to right) and z (bottom to top).
        /// </summary>
        public enum EPivotType
        {
            BottomLeft,
            BottomMiddle,
            BottomRight,
            MiddleLeft,
            Middle,
            MiddleRight,
            TopLeft,
            TopMiddle,
            TopRight,
        }

        /// <summary>
        /// Any negative component fails IsValidCoordinates, so this value reads as "no cell".
        /// </summary>
        private static readonly Vector2 InvalidGridPosition = new Vector2(-1f, -1f);

        public Vector2 HoveredCell
        {
            get
            {
                // The plane stays null until Initialize or OnDrawGizmos runs.
                if (_plane == null)
                {
                    return InvalidGridPosition;
                }

                if (!_plane.IsMouseInside)
                {
                    return InvalidGridPosition;
                }

                var cellPosition = ConvertToGridPositionRounded(_plane.MousePosition);

                return cellPosition;
            }
        }

        public Vector3 WorldPosition => _plane.MousePosition;

        [SerializeField] private int _rows;
        [SerializeField] private int _columns;

        [SerializeField] private EPivotType _pivot = EPivotType.Middle;

        [Inject] private IMessageBus _messageBus;

        private InputPlane _plane;

        public int Rows => _rows;
        public int Columns => _columns;

        public float CellWidth { get; private set; }
        public float CellHeight { get; private set; }

        /// <summary>
        /// Cell size comes from the plane's size, so the grid always spans the whole plane. Counts
        /// are expected to be positive, because zero gives a non-finite cell size. Example: width
        /// 10 with 5 columns gives CellWidth 2.
        /// </summary>
        public void Initialize(int columns, int rows)
        {
            _plane = GetComponent<InputPlane>();
            _rows = rows;
            _columns = columns;

            CellWidth = _plane.Width / _columns;
            CellHeight = _plane.Height / _rows;

            SubscribeToEvents();
        }

        public Vector2 ConvertToGridPositionRounded(Vector3 planePosition)
        {
            return ConvertToGridPositionRounded(planePosition.x, planePosition.y, planePosition.z);
        }

        public Vector2 ConvertToGridPosition(Vector3 planePosition)
        {
            return ConvertToGridPosition(planePosition.x, planePosition.y, planePosition.z);
        }

        public Vector2 ConvertToGridPositionRounded(float worldX, float worldY, float worldZ)
        {
            var gridPosition = ConvertToGridPosition(worldX, worldY, worldZ);
            // Uses floor rather than rounding, so -0.5 becomes -1 and points before the grid stay
            // negative. A point at 3.9 falls in cell 3.
            gridPosition.x = Mathf.FloorToInt(gridPosition.x);
            gridPosition.y = Mathf.FloorToInt(gridPosition.y);
            return gridPosition;
        }

        /// <summary>
        /// Returns fractional cell coordinates. Example: position at the origin, width 10 and 5
        /// columns give CellWidth 2 and halfWidth 5, so a point at x = 3 maps to (3 + 5) / 2 = 4,
        /// and x = -5 maps to 0.
        /// </summary>
        public Vector2 ConvertToGridPosition(float worldX, float worldY, float worldZ)
        {
            var worldPosition = new Vector3(worldX, worldY, worldZ);
            var referencePosition = ConvertToPlaneReferencePoint(worldPosition);

            // Since CellWidth is the width divided by the number of columns, this is half the
            // plane's width, so index 0 starts at the grid's minimum edge.
            var halfWidth = _columns * CellWidth / 2f;
            var halfHeight = _rows * CellHeight / 2f;

            var gridX = (referencePosition.x - transform.position.x + halfWidth) / CellWidth;
            var gridY = (referencePosition.z - transform.position.z + halfHeight) / CellHeight;

            return new Vector2(gridX, gridY);
        }

        public Vector3 ConvertToWorldPosition(Vector2 gridPosition)
        {
            return ConvertToWorldPosition(gridPosition.x, gridPosition.y);
        }

        public Vector3 ConvertToWorldPosition(float gridX, float gridY)
        {
            return ConvertToWorldPosition(gridX, gridY, _pivot);
        }

        public Vector3 ConvertToWorldPosition(Vector2 gridPosition, EPivotType pivot)
        {
            return ConvertToWorldPosition(gridPosition.x, gridPosition.y, pivot);
        }

        /// <summary>
        /// Inverse of ConvertToGridPosition plus a pivot offset. Example: with the numbers above,
        /// gridX 4 gives x = 8 - 5 = 3 at the cell's left edge, and the Middle pivot adds 1, giving
        /// 4. Height is always transform.position.y before rotating back.
        /// </summary>
        public Vector3 ConvertToWorldPosition(float gridX, float gridY, EPivotType pivot)
        {
            var halfWidth = _columns * CellWidth / 2f;
            var halfHeight = _rows * CellHeight / 2f;

            var x = transform.position.x + gridX * CellWidth - halfWidth;
            var y = transform.position.y;
            var z = transform.position.z + gridY * CellHeight - halfHeight;

            var referencePosition = ApplyPivotOffset(x, y, z, pivot);

            return ConvertFromPlaneReferencePoint(referencePosition);
        }

        /// <summary>
        /// Checks only that coordinates are not negative, with no upper bound; use IsInsideLimits
        /// to also check against Columns and Rows.
        /// </summary>
        public static bool IsValidCoordinates(Vector2 coordinates)
        {
            if (coordinates.x < 0f)
            {
                return false;
            }

            if (coordinates.y < 0f)
            {
                return false;
            }

            return true;
        }

        public static bool IsValidCoordinates(int x, int y)
        {
            if (x < 0)
            {
                return false;
            }

            if (y < 0)
            {
                return false;
            }

            return true;
        }

        public bool IsInsideLimits(int x, int y)
        {
            if (x < 0)
            {
                return false;
            }

            if (x >= Columns)
            {
                return false;
            }

            if (y < 0)
            {
                return false;
            }

            if (y >= Rows)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works on fractional positions, e.g. x = 4.9 with 5 columns is inside and x = 5 is not.
        /// </summary>
        public bool IsInsideLimits(Vector2 gridPosition)
        {
            if (gridPosition.x < 0f)
            {
                return false;
            }

            if (gridPosition.x >= Columns)
            {
                return false;
            }

            if (gridPosition.y < 0f)
            {
                return false;
            }

            if (gridPosition.y >= Rows)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clamps each axis into the grid. With 5 columns, 7.3 becomes 4 and -2 becomes 0, while an
        /// in-range fraction such as 4.5 stays unchanged.
        /// </summary>
        public Vector2 CalculatePositionInsideLimits(Vector2 gridPosition)
        {
            if (gridPosition.x < 0f)
            {
                gridPosition.x = 0f;
            }

            if (gridPosition.x >= _columns)
            {
                gridPosition.x = _columns - 1;
            }

            if (gridPosition.y < 0f)
            {
                gridPosition.y = 0f;
            }

            if (gridPosition.y >= _rows)
            {
                gridPosition.y = _rows - 1;
            }

            return gridPosition;
        }

        public bool IsSubscribed { get; private set; }

        public void SubscribeToEvents()
        {
            // Without an injected bus nothing is registered and IsSubscribed stays false, which
            // also colours the editor grid red.
            if (IsSubscribed || _messageBus == null)
            {
                return;
            }

            IsSubscribed = true;

            _messageBus.Subscribe<Events.ClickOnPlaneEvent>(OnClickEvent);
            _messageBus.Subscribe<Events.LongClickOnPlaneEvent>(OnLongClickEvent);
        }

        public void UnSubscribeToEvents()
        {
            if (!IsSubscribed || _messageBus == null)
            {
                return;
            }

            IsSubscribed = false;

            _messageBus.UnSubscribe<Events.ClickOnPlaneEvent>(OnClickEvent);
            _messageBus.UnSubscribe<Events.LongClickOnPlaneEvent>(OnLongClickEvent);
        }

        private Vector3 ApplyPivotOffset(float x, float y, float z, EPivotType pivotType)
        {
            return ApplyPivotOffset(new Vector3(x, y, z), pivotType);
        }

        /// <summary>
        /// Offsets are added in the reference frame, before ConvertFromPlaneReferencePoint applies
        /// the plane's tilt. Example: Middle adds half a cell on x and on z, and TopRight adds a
        /// whole cell on each.
        /// </summary>
        private Vector3 ApplyPivotOffset(Vector3 worldPosition, EPivotType pivotType)
        {
            switch (pivotType)
            {
                case EPivotType.BottomLeft:
                    return worldPosition;
                case EPivotType.BottomMiddle:
                    return worldPosition + Vector3.right * CellWidth / 2f;
                case EPivotType.BottomRight:
                    return worldPosition + Vector3.right * CellWidth;
                case EPivotType.MiddleLeft:
                    return worldPosition + Vector3.forward * (CellHeight / 2f);
                case EPivotType.Middle:
                    return worldPosition + Vector3.right * CellWidth / 2f + Vector3.forward * CellHeight / 2f;
                case EPivotType.MiddleRight:
                    return worldPosition + Vector3.right * CellWidth + Vector3.forward * CellHeight / 2f;
                case EPivotType.TopLeft:
                    return worldPosition + Vector3.forward * CellHeight;
                case EPivotType.TopMiddle:
                    return worldPosition + Vector3.right * CellWidth / 2f + Vector3.forward * CellHeight;
                case EPivotType.TopRight:
                    return worldPosition + Vector3.right * CellWidth + Vector3.forward * CellHeight;
                default:
                    return worldPosition;
            }
        }

        /// <summary>
        /// Removes the old pivot's offset, taken as its offset from zero, and then adds the new
        /// one. Example: going from BottomLeft to Middle adds half a cell on each axis.
        /// </summary>
        private Vector3 ChangePivot(Vector3 worldPosition, EPivotType oldPivot, EPivotType newPivot)
        {
            var offsetOldPivotOffset = ApplyPivotOffset(Vector3.zero, oldPivot);

            worldPosition -= offsetOldPivotOffset;

            return ApplyPivotOffset(worldPosition, newPivot);
        }
        
        private void OnClickEvent(IMessageBusEvent messageBusEvent)
        {
            if (!(messageBusEvent is Events.ClickOnPlaneEvent e))
            {
                return;
            }

            // Ignores clicks from other InputPlanes, so several grids on one bus each react only
            // to their own plane.
            if (e.InputPlane != _plane)
            {
                return;
            }

            // The event's Position is the plane's MousePosition at click time, converted to
            // floored cell indices; the result may lie outside the grid.
            Vector2 gridPosition = ConvertToGridPositionRounded(e.Position);

            _messageBus.Notify<Events.ClickOnGridEvent>(new Events.ClickOnGridEvent(this, gridPosition));
        }

        private Vector3 ConvertToPlaneReferencePoint(Vector3 planePosition)
        {
            // The same rotation InputPlane uses, with this object's position as the pivot.
            // ConvertFromPlaneReferencePoint below applies the reverse rotation, so the two undo
            // each other.
            var rotation = Quaternion.FromToRotation(_plane.Up, Vector3.up);

            return ExtensionMethods.RotateAround(planePosition, transform.position, rotation);
        }

        private Vector3 ConvertFromPlaneReferencePoint(Vector3 referencePosition)
        {
            var rotation = Quaternion.FromToRotation(Vector3.up, _plane.Up);

            return ExtensionMethods.RotateAround(referencePosition, transform.position, rotation);
        }
        
        private void OnLongClickEvent(IMessageBusEvent e)
        {
            if (!(e is Events.LongClickOnPlaneEvent longClickEvent))
            {
                return;
            }

            // Same plane filter as for short clicks.
            if (longClickEvent.InputPlane != _plane)
            {
                return;
            }

            var gridPosition = ConvertToGridPositionRounded(longClickEvent.Position);
            _messageBus.Notify<Events.LongClickOnGridEvent>(new Events.LongClickOnGridEvent(this, gridPosition));
        }

        void Start()
        {
            Initialize(_columns, _rows);
        }

        #region Editor

        void OnDrawGizmos()
        {
            // Refetches the plane and cell size on every draw, so the grid shows in edit mode
            // before Start has run.
            _plane = GetComponent<InputPlane>();

            CellWidth = _plane.Width / _columns;
            CellHeight = _plane.Height / _rows;

            var halfWidth = _columns * CellWidth / 2f;
            var halfHeight = _rows * CellHeight / 2f;

            // Blue means the grid is subscribed to the bus, and red means it is not.
            if (IsSubscribed)
            {
                Gizmos.color = Color.blue;
            }
            else
            {
                Gizmos.color = Color.red;
            }

            // Draws columns + 1 lines along the plane's Forward axis and, below, rows + 1 lines
            // along Right, so every cell gets a closed outline.
            for (int x = 0; x <= _columns; x++)
            {
                var from = transform.position + _plane.Right * (x * CellWidth - halfWidth) +
                           _plane.Forward * -halfHeight;
                var to = transform.position + _plane.Right * (x * CellWidth - halfWidth) +
                         _plane.Forward * (_rows * CellHeight - halfHeight);

                Gizmos.DrawLine(from, to);
            }

            for (int y = 0; y <= _rows; y++)
            {
                var from = transform.position +
                           _plane.Right * -halfWidth + _plane.Forward * (y * CellHeight - halfHeight);
                var to = transform.position + _plane.Right * (_columns * CellWidth - halfWidth) +
                         _plane.Forward * (y * CellHeight - halfHeight);

                Gizmos.DrawLine(from, to);
            }

            for (int row = 0; row < _rows; row++)
            {
                for (int column = 0; column < _columns; column++)
                {
                    // Yellow cubes mark the point ConvertToWorldPosition returns for each cell
                    // under the current pivot.
                    var position = ConvertToWorldPosition(column, row);
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawCube(position, Vector3.one * 0.1f);
                }
            }

            var mouseCoordinates = HoveredCell;

            // HoveredCell returns (-1, -1) when the plane is missing or the mouse is outside it,
            // and no highlight is drawn then.
            if (IsValidCoordinates(mouseCoordinates))
            {
                // Cell edges relative to the centre. Example: cell x 4 with CellWidth 2 and
                // halfWidth 5 spans 3 to 5.
                var min_x = mouseCoordinates.x * CellWidth - halfWidth;
                var max_x = (mouseCoordinates.x + 1f) * CellWidth - halfWidth;
                var min_z = mouseCoordinates.y * CellHeight - halfHeight;
                var max_z = (mouseCoordinates.y + 1f) * CellHeight - halfHeight;

                var leftBottom = transform.position + _plane.Right * min_x + _plane.Forward * min_z;
                var rightBottom = transform.position + _plane.Right * max_x + _plane.Forward * min_z;
                var rightTop = transform.position + _plane.Right * max_x + _plane.Forward * max_z;
                var leftTop = transform.position + _plane.Right * min_x + _plane.Forward * max_z;

                Gizmos.color = Color.magenta;

                Gizmos.DrawLine(leftBottom, rightBottom);
                Gizmos.DrawLine(rightBottom, rightTop);
                Gizmos.DrawLine(rightTop, leftTop);
                Gizmos.DrawLine(leftTop, leftBottom);

                var cellPosition = ConvertToWorldPosition(HoveredCell);
                Gizmos.DrawCube(cellPosition, Vector3.one * 0.2f);
            }
        }

        #endregion
    }
}
