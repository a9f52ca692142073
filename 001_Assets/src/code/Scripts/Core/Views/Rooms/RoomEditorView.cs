/*
 * Edits one base-camp room at a time. Show finds the room's view, hooks into its
 * SnappedDragOverGrid and places this editor over the room. A drag step in OnPositionChanged
 * removes the room from the camp model and places it at the new cell, parking it in limbo if
 * placement fails. It then refreshes walls, underground tiles and the valid/invalid overlay, and
 * rescans the grid so other rooms are saved or given their own editor. A drag end saves through
 * SaveChanges, CancelChanges restores the original cell, and Clean undoes what Show set up.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Views.BaseCamps;

using UnityEngine;
using DG.Tweening;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Constants;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Services;
using Zenject;
using Zaltanix.Zombies.Assets;
using Zaltanix.Zombies.Model.Player;
using ModestTree;

namespace Zaltanix.Zombies.Views.Rooms
{
	public class RoomEditorView : View<RoomEditor>
	{
		[Header("References")]
		public Transform leftArrowContainer;
		public Transform rightArrowContainer;
		public Transform bottomArrowContainer;
		public Transform topArrowContainer;

		[Inject]
		protected BaseCampController baseCampController;
		[Inject]
		protected RoomController roomController;
		[Inject]
		protected RoomEditorController roomEditorController;
		[Inject]
		private AudioSystem _audioSystem;
    [Inject]
    protected DiContainer _zenject;

    public delegate void RoomEditorViewEvent(RoomEditorView view);
		/// <summary>
		/// Both start as a no-op so they can be invoked without a null check.
		/// </summary>
		public RoomEditorViewEvent OnSaved = DefaultAction;
		public RoomEditorViewEvent OnMoved = DefaultAction;

		protected RoomView EditedRoomView { get; private set; }
		protected SnappedDragOverGrid dragger;

		private Vector2 _originalGridPosition;
		private RoomView _previousEditedRoomView;
		private bool _isEditing;

		/// <summary>
		/// Cell of the previous drag step; OnPositionChanged restores its underground tiles and
		/// CancelChanges reveals them.
		/// </summary>
		private Vector2 _lastGridPosition;
		private bool _isFocused;
		/// <summary>
		/// Cleared only when OnDragEnd consumes it, so exactly one drag end skips the save.
		/// </summary>
		private bool _ignoreInput;
		
		// Caches
		private MouseToGrid _mouseToGrid;

		private static void DefaultAction(RoomEditorView view) { }

		/// <summary>
		/// Reads this editor's transform, which Show and OnPositionChanged keep over the room, so
		/// SaveChanges commits the last cell reached by dragging.
		/// </summary>
		public Vector2 GridPosition
		{
			get
			{
				return baseCampController.View.mouseToGrid.ConvertToGridPositionRounded(transform.position);
			}
		}

		public void EnterDragMode()
		{
			dragger.EnterDragMode();
		}

		public void IgnoreInputDuringThisFrame()
		{
			_ignoreInput = true;
		}

		protected override void Show(RoomEditor model)
		{
			_mouseToGrid = baseCampController.View.mouseToGrid;

			_isEditing = true;
			_previousEditedRoomView = EditedRoomView;
			EditedRoomView = roomController.FindView(model.room);

			// When the view is missing, _isEditing is already true but no dragger is assigned or
			// subscribed.
			if(EditedRoomView == null)
			{
				Debug.LogWarning( "Could not find view for room " + model.room + " while trying to show the room editor." );
				return;
			}

			dragger = EditedRoomView.GetComponent<SnappedDragOverGrid>();

			EditedRoomView.Select();

			Vector2 position = new Vector2( EditedRoomView.Model.X, EditedRoomView.Model.Y );
			Vector3 worldPosition = _mouseToGrid.ConvertToWorldPosition( position );

			transform.position = worldPosition;

			if( model.focused )
			{
				Focus();
			}
			else
			{
				LoseFocus();
			}

			
			_originalGridPosition = dragger.GridPosition;
			_lastGridPosition = _originalGridPosition;
			// Clean removes these handlers; a second Show without Clean would add them again and
			// each drag event would run twice.
			dragger.OnDragEnd += OnDragEnd;
			dragger.OnPositionChanged += OnPositionChanged;
			UpdateOverlay( IsChangeValid( dragger.GridPosition ) );
		}

		public override void Clean()
		{
			leftArrowContainer.gameObject.SetActive(false);
			rightArrowContainer.gameObject.SetActive(false);
			bottomArrowContainer.gameObject.SetActive(false);
			topArrowContainer.gameObject.SetActive(false);

			dragger.OnDragEnd -= OnDragEnd;
			dragger.OnPositionChanged -= OnPositionChanged;

			EditedRoomView.ResetState();
			EditedRoomView.Deselect();

			_isEditing = false;
		}

		/// <summary>
		/// Returns false only when IsChangeValid fails, leaving the editor open; a missing Model
		/// counts as done. Passing false commits without raising OnSaved.
		/// </summary>
		public bool SaveChanges(bool triggerEvent = true)
		{
			// In case the potential parent controller kills this view
			if (Model == null)
			{
				// However, the view is already out of edit anyway so we return true
				// so the potential parent controller can continue
				return true;
			}

			var gridPosition = GridPosition;
			bool isChangeValid = IsChangeValid(gridPosition);

			if (isChangeValid)
			{
				// Removing and placing again at GridPosition makes the camp model match the final
				// drag cell before the editor is freed.
				baseCampController.RemoveRoom(baseCampController.View.Model, EditedRoomView.Model, false);
				baseCampController.PlaceRoom(baseCampController.View.Model, EditedRoomView.Model, GridPosition, false);
				roomEditorController.FreeView(this);
        
        EditedRoomView.MakeStatic();
        EditedRoomView.HideBuildingInProgressVisuals();
        if (triggerEvent)
        {
          OnSaved(this);
        }
				return true;
			}

			return false;
		}

		/// <summary>
		/// Restores the room model and transform to the cell saved in Show, gives back the
		/// underground tiles at the last dragged cell, and frees the editor without raising
		/// OnSaved.
		/// </summary>
		public void CancelChanges()
		{
			Vector3 worldOriginalPosition = _mouseToGrid.ConvertToWorldPosition(_originalGridPosition);

			EditedRoomView.Model.X = (int)_originalGridPosition.x;
			EditedRoomView.Model.Y = (int)_originalGridPosition.y;
			EditedRoomView.transform.position = worldOriginalPosition;

			baseCampController.ShowUndergroundTile(baseCampController.View.Model, _lastGridPosition, EditedRoomView.Model.Width, EditedRoomView.Model.Height);

      roomEditorController.FreeView(this);
		}

		/// <summary>
		/// Checks foundations, fit and reachability in that order, returning false at the first
		/// failure; only the first two use gridPosition.
		/// </summary>
		public bool IsChangeValid(Vector2 gridPosition)
		{
			baseCampController.CheckLayoutConnectivity(baseCampController.View.Model);

			// check foundation positions to ensure that we don't have walls exposed
			if (!baseCampController.CheckRoomFoundations(baseCampController.View.Model, EditedRoomView.Model.Building.Template, gridPosition))
			{
				return false;
			}

			if (!baseCampController.FitsIn(baseCampController.View.Model, EditedRoomView.Model, gridPosition))
			{
				return false;
			}

			// Check wether this point can be reached in all directions (no cut off areas)
			if (!baseCampController.CanBeReached(baseCampController.View.Model, EditedRoomView.Model))
			{
				return false;
			}

			return true;
		}

		public bool IsBeingEdited()
		{
			return _isEditing;
		}

		private void OnDragEnd(Vector2 gridPosition)
		{
			if (_ignoreInput)
			{
				_ignoreInput = false;
				return;
			}

			SaveChanges(); 
		}

		/// <summary>
		/// Steps that arrive while not editing, or that reach a cell with a negative coordinate or
		/// one above the camp's Width or Height, change nothing.
		/// </summary>
		private void OnPositionChanged(Vector2 gridPosition)
		{
			if(!_isEditing)
			{
				Debug.Log("RoomModel editor is not in edit mode, so it won't change position");
				return;
			}
			
			// If is outside of the base.
			if(gridPosition.x < 0 || gridPosition.x > baseCampController.View.Model.Width) return;
			if(gridPosition.y < 0 || gridPosition.y > baseCampController.View.Model.Height) return;
			
			// Removes 
			baseCampController.RemoveRoom(baseCampController.View.Model, Model.room, false);
			var result = baseCampController.PlaceRoom(baseCampController.View.Model, Model.room, gridPosition, false);
			
			if (!result)
			{
				// We save the room to limbo
				baseCampController.PutRoomInLimbo(baseCampController.View.Model, Model.room.Id, gridPosition);
			}

			_audioSystem.Play("UI-MoveBuilding", AudioSystem.ECategory.UI, 1, AudioSystem.EPlayMode.ONE_SHOT, AudioSystem.EPriority.MIDDLE);
			baseCampController.RefreshExteriorWalls(baseCampController.View.Model);
			// Show runs before Hide so that cells shared by the old and new footprints end up
			// hidden rather than revealed.
			baseCampController.ShowUndergroundTile( baseCampController.View.Model, _lastGridPosition, Model.room.Width, Model.room.Height );
			baseCampController.HideUndergroundTile( baseCampController.View.Model, gridPosition, Model.room.Width, Model.room.Height );
			EditedRoomView.RefreshImprovements();

			bool isValid = IsChangeValid(dragger.GridPosition);
			UpdateOverlay(isValid);

			// Focus here places the arrows from the room model and makes the room movable.
			if(!_isFocused)
			{
				Focus();
			}

			// Here we generallize the change
			Vector3 worldPosition = _mouseToGrid.ConvertToWorldPosition(gridPosition);
			transform.position = worldPosition;

			_lastGridPosition = gridPosition;

			bool limboPending = false;
			while(limboPending)
			{
				limboPending = CheckLimbo();
			}
			// Every camp cell is then rechecked so other rooms affected by the move are saved or
			// opened for editing.
			CheckRoomsPosition();
			OnMoved(this);
		}

		private void UpdateOverlay(bool isValid)
		{
			if(isValid)
			{
				EditedRoomView.AsValid();
			}
			else
			{
				EditedRoomView.AsInvalid();
			}
		}

		public void Focus()
		{
			leftArrowContainer.gameObject.SetActive(true);
			rightArrowContainer.gameObject.SetActive(true);
			bottomArrowContainer.gameObject.SetActive(true);
			topArrowContainer.gameObject.SetActive(true);

			int x = Model.room.X;
			int y = Model.room.Y;
			int width = Model.room.Width;
			int height = Model.room.Height;

			leftArrowContainer.position = CalculateLeftArrowPosition( x, y, width, height );
			rightArrowContainer.position = CalculateRightArrowPosition( x, y, width, height );
			bottomArrowContainer.position = CalculateBottomArrowPosition( x, y, width, height );
			topArrowContainer.position = CalculateTopArrowPosition( x, y, width, height );
			EditedRoomView.MakeMovable();
			_isFocused = true;
		}

		public void LoseFocus()
		{
			leftArrowContainer.gameObject.SetActive(false);
			rightArrowContainer.gameObject.SetActive(false);
			bottomArrowContainer.gameObject.SetActive(false);
			topArrowContainer.gameObject.SetActive(false);
			_isFocused = false;
		}

		/// <summary>
		/// Left arrow: column 0, middle row. Height 3 gives row 1 with MiddleLeft, the centre of
		/// that cell; height 4 gives row 2 with BottomLeft, the edge between rows 1 and 2, again
		/// the vertical centre.
		/// </summary>
		private Vector3 CalculateLeftArrowPosition(int x, int y, int width, int height)
		{
			int gridX = 0;
			int gridY = Mathf.FloorToInt(height / 2f);
			MouseToGrid.EPivotType pivot = (height % 2 == 0) ? MouseToGrid.EPivotType.BottomLeft : MouseToGrid.EPivotType.MiddleLeft;

			Vector3 worldPosition = _mouseToGrid.ConvertToWorldPosition(x + gridX, y + gridY, pivot);

			return worldPosition;
		}

		/// <summary>
		/// Same vertical rule, in column width - 1 with right-side pivots.
		/// </summary>
		private Vector3 CalculateRightArrowPosition(int x, int y, int width, int height)
		{
			int gridX = width - 1;
			int gridY = Mathf.FloorToInt(height / 2f);

			MouseToGrid.EPivotType pivot = (height % 2 == 0) ? MouseToGrid.EPivotType.BottomRight : MouseToGrid.EPivotType.MiddleRight;
			Vector3 worldPosition = _mouseToGrid.ConvertToWorldPosition(x + gridX, y + gridY, pivot);

			return worldPosition;
		}

		/// <summary>
		/// Bottom arrow: row 0, middle column. Width 5 gives column 2 with BottomMiddle; width 4
		/// gives column 2 with BottomLeft, the line between columns 1 and 2.
		/// </summary>
		private Vector3 CalculateBottomArrowPosition(int x, int y, int width, int height)
		{
			int gridX = Mathf.FloorToInt(width / 2f);
			int gridY = 0;
			MouseToGrid.EPivotType pivot = (width % 2 == 0) ? MouseToGrid.EPivotType.BottomLeft : MouseToGrid.EPivotType.BottomMiddle;

			Vector3 worldPosition = _mouseToGrid.ConvertToWorldPosition(x + gridX, y + gridY, pivot);

			return worldPosition;
		}

		/// <summary>
		/// Same horizontal rule, in row height - 1 with top pivots.
		/// </summary>
		private Vector3 CalculateTopArrowPosition(int x, int y, int width, int height)
		{
			int gridX = Mathf.FloorToInt(width / 2f);
			int gridY = height - 1;
			MouseToGrid.EPivotType pivot = (width % 2 == 0) ? MouseToGrid.EPivotType.TopLeft : MouseToGrid.EPivotType.TopMiddle;

			Vector3 worldPosition = _mouseToGrid.ConvertToWorldPosition(x + gridX, y + gridY, pivot);

			return worldPosition;
		}

		/// <summary>
		/// Places the first limbo room whose Id is missing from the camp model and that PlaceRoom
		/// accepts at its stored cell, then refreshes walls and the edited room's visuals and
		/// returns false. A refused room goes back into limbo and the walk goes on; true means
		/// nothing was placed.
		/// </summary>
		private bool CheckLimbo()
		{
			var limbo = baseCampController.GetLimbo( baseCampController.View.Model );
			foreach( var pair in limbo )
			{
				RoomModel roomLimbo = baseCampController.GetRoomFromLimbo( baseCampController.View.Model, pair.Value );

				if( baseCampController.View.Model.GetRoomById( pair.Key.Id ) == null )
				{
					bool result = baseCampController.PlaceRoom( baseCampController.View.Model, roomLimbo, pair.Value, true );
					if(!result)
					{
						baseCampController.PutRoomInLimbo( baseCampController.View.Model, roomLimbo.Id, pair.Value );
						continue;
					}

					baseCampController.RefreshExteriorWalls( baseCampController.View.Model );
					EditedRoomView.RefreshImprovements();
					EditedRoomView.RefreshBuildingInfo();
					UpdateOverlay( true );
					return false;
				}
			}
			return true;
		}

		private void CheckRoomsPosition()
		{
			for( int x = 0 ; x < baseCampController.View.Model.Width ; ++x )
			{
				for( int y = 0 ; y < baseCampController.View.Model.Height ; ++y )
				{
					CheckRoomPosition( x, y );
				}
			}
		}

		private void CheckRoomPosition( RoomModel room, Vector2 gridPosition )
		{
			CheckRoomPosition( room, (int) gridPosition.x, (int) gridPosition.y );
		}

		private void CheckRoomPosition( RoomModel room, int x, int y )
		{
			bool[,] checkedMatrix = new bool[baseCampController.View.Model.Width, baseCampController.View.Model.Height];
			CheckRoomPosition( room, x, y, checkedMatrix );
		}

		/// <summary>
		/// Depth-first walk: each cell is checked and marked once, then the walk moves to the rooms
		/// found at x - 1, x + Width, y + Height and y - 1; a null room or an out-of-range cell
		/// ends that branch.
		/// </summary>
		private void CheckRoomPosition( RoomModel room, int x, int y, bool[,] checkedMatrix )
		{
			if( room == null ) return;
			if( x < 0 || x >= checkedMatrix.GetLength( 0 ) ) return;
			if( y < 0 || y >= checkedMatrix.GetLength( 1 ) ) return;
			if( checkedMatrix[x, y] == true ) return;

			CheckRoomPosition( x, y );
			checkedMatrix[x, y] = true;

			// left
			RoomModel neighbour = baseCampController.GetRoom( baseCampController.View.Model, (int) x - 1, y );
			CheckRoomPosition( neighbour, x - 1, y, checkedMatrix );
			// right
			neighbour = baseCampController.GetRoom( baseCampController.View.Model, (int) x + room.Width, y );
			CheckRoomPosition( neighbour, x + room.Width, y, checkedMatrix );
			// top
			neighbour = baseCampController.GetRoom( baseCampController.View.Model, (int) x, y + room.Height );
			CheckRoomPosition( neighbour, x, y + room.Height, checkedMatrix );
			// bottom
			neighbour = baseCampController.GetRoom( baseCampController.View.Model, (int) x, y - 1 );
			CheckRoomPosition( neighbour, x, y - 1, checkedMatrix );
		}

		private bool CheckRoomPosition( Vector2 gridPosition )
		{
			return CheckRoomPosition( (int) gridPosition.x, (int) gridPosition.y );
		}

		/// <summary>
		/// True for an empty cell or the edited room. A room that passes IsRoomPositionValid and is
		/// open in another editor is saved there and that result returned; a failing room gets an
		/// unfocused editor unless it has one. Otherwise false.
		/// </summary>
		private bool CheckRoomPosition( int x, int y )
		{
			RoomModel room = baseCampController.GetRoom( baseCampController.View.Model, (int) x, y );
			if( room == null ) return true;
			if (room.Id == Model.room.Id) return true;

			if( IsRoomPositionValid( room ) )
			{
				var editor = roomEditorController.Find( i => i.room == room );
				if(editor == this) return true;

				if( editor != null )
				{
					return editor.SaveChanges();
				}
			}
			else
			{
				var editor = roomEditorController.Find( i => i.room == room );
				if( editor == null )
				{
					RoomEditor model = new RoomEditor( room, false );
					editor = roomEditorController.Show( model );
				}
			}

			return false;
		}

		/// <summary>
		/// Valid only when the foundations check passes at the room's model X and Y and that cell
		/// is reachable.
		/// </summary>
		private bool IsRoomPositionValid( RoomModel room )
		{
			bool isEnough = baseCampController.CheckRoomFoundations( baseCampController.View.Model, room.Building.Template, room.X, room.Y );
			bool isReachable = baseCampController.View.Model.IsReachable( room.X, room.Y );

			return isEnough && isReachable;
		}
	}
}
