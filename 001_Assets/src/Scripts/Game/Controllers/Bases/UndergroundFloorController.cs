using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Model.BaseCamps;
using UnityEngine;
using Zenject;

public class UndergroundFloorController : MonoBehaviour
{
    [Inject]
    private BaseCampController _baseCampController;
    public ObjectPool UndergroundTilePool;
    public float TileZDepth = -4;
    
    private GameObject[,] _tilesGrid;
    private bool _initiliazed;

    /// <summary>
    /// Runs only once. Later calls are ignored even with a different base camp or sector size.
    /// Toggle must not be called before this.
    /// </summary>
    public void Initialize(BaseCamp baseCamp, Vector2 sectorDimensions)
    {
        if(_initiliazed)
            return;
        // Tiles cover only the rows below GroundLevel, from 0 to GroundLevel-1, across the full
        // width.
        _tilesGrid = new GameObject[baseCamp.Width, baseCamp.GroundLevel];
        for (int y = 0; y < baseCamp.GroundLevel; y++)
        {
            for (int x = 0; x < baseCamp.Width; x++)
            {
                var worldPosition = _baseCampController.View.mouseToGrid.ConvertToWorldPosition(x, y);
                _tilesGrid[x, y] = UndergroundTilePool.Provide();
                _tilesGrid[x, y].transform.position = worldPosition;
            }
        }

        _initiliazed = true;
    }

    /// <summary>
    /// Toggles the visibility of an underground tile here to prevent unnecessary map spaces
    /// </summary>
    /// <param name="x"> X coordinate of the tile to toggle</param>
    /// <param name="y"> Y coordinate of the tile to toggle</param>
    /// <returns> returns false if the tile is outside the map dimensions </returns>
    public bool Toggle(int x, int y, bool toggle)
    {
        // Out-of-range coordinates are rejected with false instead of throwing.
        if (x < 0 || x >= _tilesGrid.GetLength(0))
            return false;
        if (y < 0 || y >= _tilesGrid.GetLength(1))
            return false;
        _tilesGrid[x, y].SetActive(toggle);

        return true;
    }
}
