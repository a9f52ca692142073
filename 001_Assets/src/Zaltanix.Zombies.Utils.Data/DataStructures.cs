using UnityEngine;

namespace Zaltanix.Zombies.Utils.Data
{
    /// <summary>
    /// A math2d grid with borders (positive or negative)
    /// </summary>
    public class GridWithBorder<T>
    {
        /// <summary>
        /// The grid reference
        /// </summary>
        private T[,] _grid;

        /// <summary>
        /// Total width of the grid in reference to grid positions ([0, 0] is placed on bottom left corner on the grid - be it an inner or border cell)
        /// </summary>
        public int TotalWidth { get; private set; }
    
        /// <summary>
        /// Total height of the grid in reference to grid positions ([0, 0] is placed on bottom left corner on the grid - be it an inner or border cell)
        /// </summary>
        public int TotalHeight { get; private set; }

        /// <summary>
        /// Width of the grid (without borders)
        /// </summary>
        public int Width { get; private set; }
    
        /// <summary>
        /// Height of the grid (without borders)
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// Top border count
        /// </summary>
        public int TopBorder { get; private set; }

        /// <summary>
        /// Bottom border count
        /// </summary>
        public int BottomBorder { get; private set; }

        /// <summary>
        /// Left border count
        /// </summary>
        public int LeftBorder { get; private set; }

        /// <summary>
        /// Right border count
        /// </summary>
        public int RightBorder { get; private set; }

        /// <summary>
        /// Count of all the cells in the grid
        /// </summary>
        public int Count { get { return _grid.GetLength(0) * _grid.GetLength(1); } }

        /// <summary>
        /// Instantiates a new grid
        /// </summary>
        /// <param name="width">Width of the grid</param>
        /// <param name="height">Height of the grid</param>
        /// <param name="topBorder">Width of the grid border at top</param>
        /// <param name="rightBorder">Width of the grid border at right</param>
        /// <param name="bottomBorder">Width of the grid border at bottom</param>
        /// <param name="leftBorder">Width of the grid border at left</param>
        public GridWithBorder(int width, int height, int topBorder, int rightBorder, int bottomBorder, int leftBorder)
        {
            Width = width;
            Height = height;
            TopBorder = topBorder;
            RightBorder = rightBorder;
            BottomBorder = bottomBorder;
            LeftBorder = leftBorder;
            // Borders widen the storage. Width 10, LeftBorder 2 and RightBorder 1 give TotalWidth
            // 13. A negative total makes the array allocation throw.
            TotalWidth = width + leftBorder + rightBorder;
            TotalHeight = height + topBorder + bottomBorder;
            // Storage is indexed [x, y] in global coordinates. Index 0 of each dimension is the
            // outermost left or bottom border cell.
            _grid = new T[TotalWidth, TotalHeight];
        }

        /// <summary>
        /// Converts asked coordinates to inner coordinates
        /// This allows to ask for cell values from [0, 0] to [width - 1, height - 1]
        /// </summary>
        /// <param name="position">Position to convert to inner</param>
        public Vector2 ConvertToInnerCoordinates(Vector2 position)
        {
            // The int cast truncates toward zero, so 2.9 becomes 2 and -0.5 becomes 0.
            return ConvertToInnerCoordinates((int)position.x, (int)position.y);
        }

        /// <summary>
        /// Converts asked coordinates to inner coordinates
        /// This allows to ask for cell values from [0, 0] to [width - 1, height - 1]
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <returns>The converted coordinates</returns>
        public Vector2 ConvertToInnerCoordinates(int x, int y)
        {
            // With LeftBorder 2 and BottomBorder 1, global (2, 1) becomes inner (0, 0). Border
            // cells get negative inner coordinates.
            return new Vector2(x - LeftBorder, y - BottomBorder);
        }

        /// <summary>
        /// Converts asked coordinates to global positions (including borders)
        /// </summary>
        /// <param name="position">Position to convert to global</param>
        public Vector2 ConvertToGlobalCoordinates(Vector2 position)
        {
            return ConvertToGlobalCoordinates((int)position.x, (int)position.y);
        }

        /// <summary>
        /// Converts asked coordinates to global positions (including borders)
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <returns>The converted coordinates</returns>
        public Vector2 ConvertToGlobalCoordinates(int x, int y)
        {
            // Inverse of ConvertToInnerCoordinates. With LeftBorder 2 and BottomBorder 1, inner
            // (0, 0) becomes global (2, 1).
            return new Vector2(x + LeftBorder, y + BottomBorder);
        }

        /// <summary>
        /// Gets a value in the grid. The coordinates are treated in reference to the [0, 0] start of the inner cells of the grid
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        public T this[int x, int y]
        {
            get
            {
                var coords = ConvertToGlobalCoordinates(x, y);
                // No bounds check here. Inner coordinates beyond the borders throw
                // IndexOutOfRangeException, unlike Get and Set. Inner x down to -LeftBorder still
                // reaches the left border cells.
                return _grid[(int)coords.x, (int)coords.y];
            }
            set
            {
                var coords = ConvertToGlobalCoordinates(x, y);
                _grid[(int)coords.x, (int)coords.y] = value;
            }
        }

        /// <summary>
        /// Gets a value in the grid. The coordinates are treated in reference to the [0, 0] start of the inner cells of the grid
        /// </summary>
        /// <param name="position">Position in the grid</param>
        public T this[Vector2 position]
        {
            // Fractional positions are truncated toward zero before the lookup.
            get { return this[(int)position.x, (int)position.y]; }
            set { this[(int)position.x, (int)position.y] = value; }
        }

        /// <summary>
        /// Gets a value in the grid. The coordinates are treated in reference to the [0, 0] start of the inner cells of the grid
        /// </summary>
        /// <param name="position">Position in the grid</param>
        public T GetInside(Vector2 position)
        {
            return GetInside((int)position.x, (int)position.y);
        }

        /// <summary>
        /// Gets a value in the grid. The coordinates are treated in reference to the [0, 0] start of the inner cells of the grid
        /// </summary>
        /// <param name="x">X coordinate</param> 
        /// <param name="y">Y coordinate</param>
        public T GetInside(int x, int y)
        {
            // Behaves exactly like the indexer, including throwing for positions outside the
            // stored area.
            return this[x, y];
        }

        /// <summary>
        /// Sets a value in the grid. The coordinates are treated in reference to the [0, 0] start of the inner cells of the grid
        /// </summary>
        /// <param name="position">Position in the grid</param>
        /// <param name="value">Value to set</param> 
        public void SetInside(Vector2 position, T value)
        {
            SetInside((int)position.x, (int)position.y, value);
        }

        /// <summary>
        /// Sets a value in the grid. The coordinates are treated in reference to the [0, 0] start of the inner cells of the grid
        /// </summary>
        /// <param name="x">X coordinate</param> 
        /// <param name="y">Y coordinate</param>
        /// <param name="value">Value to set</param> 
        public void SetInside(int x, int y, T value)
        {
            // Same bounds behaviour as the indexer: out of range positions throw.
            this[x, y] = value;
        }

        /// <summary>
        /// Gets a value in the grid. The coordinates are treated in reference to the [0, 0] start of the grid (including borders)
        /// </summary>
        /// <param name="position">Position in the grid</param>
        public T Get(Vector2 position)
        {
            return Get((int)position.x, (int)position.y);
        }

        /// <summary>
        /// Gets a value in the grid. The coordinates are treated in reference to the [0, 0] start of the grid (including borders)
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        public T Get(int x, int y)
        {
            // Out of range global coordinates return default(T) instead of throwing. Callers
            // cannot tell a missing cell from a stored default value.
            if (x < 0 || x >= TotalWidth) return default(T);
            if (y < 0 || y >= TotalHeight) return default(T);
            return _grid[x, y];
        }

        /// <summary>
        /// Sets a value in the grid. The coordinates are treated in reference to the [0, 0] start of the grid (including borders)
        /// </summary>
        /// <param name="position">Position in the grid</param>
        public void Set(Vector2 position, T value)
        {
            Set((int)position.x, (int)position.y, value);
        }

        /// <summary>
        /// Sets a value in the grid. The coordinates are treated in reference to the [0, 0] start of the grid (including borders)
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        public void Set(int x, int y, T value)
        {
            // Writes outside the stored area are silently dropped.
            if (x < 0 || x >= TotalWidth) return;
            if (y < 0 || y >= TotalHeight) return;
            _grid[x, y] = value;
        }

        /// <summary>
        /// Returns the length of a dimension in the grid
        /// </summary>
        /// <param name="dimension">Dimension to get the length of (0 for x, 1 for y, others unusable)</param>
        /// <returns>Length of the specified dimension</returns>
        public int GetLength (int dimension)
        {
            // Dimension 0 gives TotalWidth and 1 gives TotalHeight. Any other value makes
            // Array.GetLength throw IndexOutOfRangeException.
            return _grid.GetLength(dimension);
        }

        /// <summary>
        /// Clones this grid
        /// </summary>
        public GridWithBorder<T> Clone()
        {
            // The constructor's fresh array is replaced by a shallow copy. Reference-type elements
            // are shared with the source grid.
            return new GridWithBorder<T>(Width, Height, TopBorder, RightBorder, BottomBorder, LeftBorder)
            {
                _grid = _grid.Clone() as T[,]
            };
        }
    }
}
