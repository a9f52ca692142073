using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Views.Rooms;
using Zenject;
using Grid = Zaltanix.Zombies.Utils.Data.GridWithBorder<Zaltanix.Zombies.Model.Rooms.ExteriorWall>;

using UnityEngine;

namespace Zaltanix.Zombies.Systems
{
	/// <summary>
	/// Keeps one exterior wall per grid cell for the base camp, adding and removing walls and their
	/// views as rooms change around them.
	/// </summary>
	public class ExteriorWallsSystem
	{
		[Inject] private BaseCampController	_baseCampController;
		[Inject] private RoomController		_roomsController;
		[Inject] private RoomSystem			_roomSystem;

		[Inject] private GameStaticModel		_gameStaticModel;



		/// <summary>
		/// Holds the walls with an extra border of cells around the base camp, so walls can sit
		/// just outside the rooms. Lookups use inner (base-camp) or global (bordered) coordinates.
		/// </summary>
		private Grid _wallsGrid;



		public bool IsInitialized { get; private set; }



		public ExteriorWallsSystem()
		{
		}



		public ExteriorWall Get( int x, int y ) => _wallsGrid.GetInside( x, y );



		public void Initialize( int width, int height, int leftBorder, int topBorder, int rightBorder, int bottomBorder )
		{
			// The grid takes its borders as top, right, bottom, left, so the arguments are passed
			// in a different order from this method's parameters.
			_wallsGrid = new Grid( width, height, topBorder, rightBorder, bottomBorder, leftBorder );
		}



		// Update all of walls and its surroundings.
		public bool RefreshSurroundingWalls( BaseCamp baseCamp )
		{
			// Every cell is refreshed even after a failure; the result is false if any cell
			// failed.
			bool walls = true;
			for( int y = 0; y < baseCamp.Height; y++ )
			{
				for( int x = 0; x < baseCamp.Width; x++ )
				{
					if( !RefreshSurroundingWalls( baseCamp, x, y ) )
					{
						walls = false;
					}
				}
			}

			return walls;
		}



		public bool RefreshSurroundingWalls( BaseCamp baseCamp, Vector2 innerPosition ) => 
			RefreshSurroundingWalls( baseCamp, (int)innerPosition.x, (int)innerPosition.y );


		// Update walls and its surroundings, the grid coordinates are relative to the base camp, the source room inside, outside or on the floors is not important.
		public bool RefreshSurroundingWalls( BaseCamp baseCamp, int innerX, int innerY )
		{
			if( !_baseCampController.IsSectorGridCoordinatesValid( baseCamp, innerX, innerY ) )
				return false;

			// It's beneath the ground level
			if( innerY < baseCamp.GroundLevel )
				return true;

			// Neighbours are found in global coordinates because a side or top wall may fall in
			// the border. The && stops at the first failed side, so the remaining sides are not
			// refreshed.
			Vector2 roomPosition = _wallsGrid.ConvertToGlobalCoordinates( innerX, innerY );
			return RefreshExteriorWalls( baseCamp, roomPosition.Left() ) &&
					RefreshExteriorWalls( baseCamp, roomPosition.Right() ) &&
					RefreshExteriorWalls( baseCamp, roomPosition.Top() );
		}



		private bool RefreshExteriorWalls( BaseCamp baseCamp, Vector2 wallPosition ) => 
			RefreshExteriorWalls( baseCamp, (int)wallPosition.x, (int)wallPosition.y );



		private bool RefreshExteriorWalls( BaseCamp baseCamp, int globalX, int globalY )
		{
			if( globalY < baseCamp.GroundLevel )
				return true;

			// A position outside the grid, border included, counts as a failure.
			if( globalX < 0 || globalX >= _wallsGrid.TotalWidth )
				return false;

			if( globalY < 0 || globalY >= _wallsGrid.TotalHeight )
				return false;

			Vector2 innerPosition = _wallsGrid.ConvertToInnerCoordinates( globalX, globalY );
			RoomModel roomModel = _baseCampController.GetRoom( baseCamp, innerPosition );
			if( roomModel != null )
			{
				// There is already a room so there's no need for a wall
				var oldWallModel = _wallsGrid[innerPosition];
				if( oldWallModel != null )
				{
					_roomsController.FreeView( oldWallModel );
					_wallsGrid.SetInside( innerPosition, null );
				}
				return true;
			}

			bool needsWall = NeedsAWall( baseCamp, innerPosition );

			// By default there should be no wall
			var wallModel = _wallsGrid.Get( globalX, globalY );
			if( needsWall )
			{
				// It needs a wall that's not set. Registers the wall in the system.
				if( wallModel == null )
				{
					// The id is built from inner coordinates, so each cell gets its own id; inner
					// (3, 5) gives "Exterior_Wall_3_5".
					var roomStaticModel = _gameStaticModel.GetRoom( "exterior_wall" );
					wallModel = _roomSystem.CreateRoomPlaceholder( roomStaticModel, innerPosition ) as ExteriorWall;
					wallModel.Id = $"Exterior_Wall_{innerPosition.x}_{innerPosition.y}";
					_wallsGrid.Set( globalX, globalY, wallModel );
				}
			}
			else if( wallModel != null ) // It doesn't need one but there is one. Frees the wall
			{
				// The local wallModel still holds the removed wall, so its view can be freed
				// further down.
				_wallsGrid.Set( globalX, globalY, null );
			}

			// Update wall view
			if( needsWall ) // It needs a wall, making sure it's visible and positioned correctly.
			{
				// Wall reused will keep the same view
				RoomView view = _roomsController.FindView( wallModel );
				if( view == null )
				{
					view = _roomsController.Show( wallModel, _baseCampController.View.transform );
				}
				else
				{
					view.UpdateView( wallModel );
				}

				// Needs a wall, makes sure it's visible and positioned correctly.
				Vector3 worldPosition = _baseCampController.View.mouseToGrid.ConvertToWorldPosition( innerPosition.x, innerPosition.y );
				view.transform.position = worldPosition;
			}
			else if( wallModel != null ) // It doesn't need one but it could have one, free it if there is one.
			{
				RoomView view = _roomsController.FindView( wallModel );
				if( view != null )
				{
					_roomsController.FreeView( view );
				}
			}

			return true;
		}



		/// <summary>
		/// No wall on a room or below ground. At ground level a wall needs a room to its left or
		/// right; above ground a room below also counts.
		/// </summary>
		private bool NeedsAWall( BaseCamp baseCamp, Vector2 gridPosition )
		{
			// Surrounding coordinates that are important
			bool hasLeft = baseCamp.HasRoom( gridPosition.Left() ); // Check left and right
			bool hasRight = baseCamp.HasRoom( gridPosition.Right() );
			bool hasBottom = baseCamp.HasRoom( gridPosition.Bottom() ); // Check below

			if( baseCamp.HasRoom( gridPosition ) )
				return false;

			// It's beneath the ground level
			if( gridPosition.y < baseCamp.GroundLevel )
				return false;

			if( gridPosition.y == baseCamp.GroundLevel && !hasLeft && !hasRight )
				return false;


			if( !hasBottom && !hasLeft && !hasRight )
				return false;

			return true;
		}



		private bool HasNeighbour( BaseCamp baseCamp, Vector2 wallPosition ) => 
			HasNeighbour( baseCamp, (int)wallPosition.x, (int)wallPosition.y );



		private bool HasNeighbour( BaseCamp baseCamp, int x, int y )
		{
			Vector2 roomPosition = _wallsGrid.ConvertToInnerCoordinates( x, y );
			RoomModel roomModel = _baseCampController.GetRoom( baseCamp, roomPosition );

			// Invisible rooms do not count as neighbours.
			return roomModel != null && !(roomModel is InvisibleRoomModel);
		}



		public bool HasWall( BaseCamp baseCamp, Vector2 roomPosition )
		{
			// roomPosition is in inner coordinates and is converted to global before the lookup.
			return _wallsGrid.Get( _wallsGrid.ConvertToGlobalCoordinates( roomPosition ) ) != null;
		}



		public bool HasWall( BaseCamp baseCamp, int x, int y )
		{
			return _wallsGrid.Get( _wallsGrid.ConvertToGlobalCoordinates( x, y ) ) != null;
		}
	}
}
