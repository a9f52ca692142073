/*
 * Runs an editing session that adds one new improvement to a room. Initialize saves the room's
 * improvement grid, creates the new improvement view at a free cell, and registers and places it
 * in the model. It then shows one section per grid cell and hooks selection on every improvement
 * in the room. The session ends with SaveChanges, which sends the placement to RoomSystem, or with
 * CancelChanges, which restores the saved grid and frees the new view. OnHideMenu removes the grid
 * sections, and all these calls rely on fields set by an Initialize call that returned a view.
 */
using System.Collections.Generic;
using zaltanix.ui;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Input;
using Zenject;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using UnityEngine;

public class RoomImprovementsBuildController : MonoBehaviour {
	[Inject] private RoomImprovementsController _roomImprovementsController;
	[Inject] private BaseCampController _baseCampController;
	[Inject] private RoomSystem _roomSystem;
	[Inject] private RoomController _roomController;
	[Inject] private RoomImprovementsSectorController _roomImprovementsSectorController;
	[Inject] private GameStaticModel _gameStaticModel;
	[Inject] private MenuProvider _menuProvider;

	/// <summary>
	/// Grid section transforms created for the current session; OnHideMenu empties this list.
	/// </summary>
	private List<Transform> _gadgetsSectorGrid;
	/// <summary>
	/// Snapshot of the room's improvement grid taken by Initialize; CancelChanges restores it cell
	/// by cell.
	/// </summary>
	private RoomImprovement[,] _roomBackup;

	/// <summary>
	/// The improvement the player has currently selected; it starts as the new one and changes in
	/// OnImprovementSelected.
	/// </summary>
	private RoomImprovementView _targetImprovement;
	/// <summary>
	/// The improvement being added in this session; SaveChanges submits it and CancelChanges frees
	/// it.
	/// </summary>
	private RoomImprovementView _buildingImprovement;
	private RoomView _roomToShow;

	/// <summary>
	/// Chooses between RoomSystem's instant creation and its normal creation in SaveChanges.
	/// </summary>
	private bool _shouldBuildInstantly;

	private BuildImprovementsMenu _buildImprovementMenu;

	/// <summary>
	/// Returns the room view being edited, or null when the room has no view, targetRoom is null,
	/// or the room already holds an improvement with that template id; after those early returns
	/// the session is not set up. targetRoom is the improvement template id, used both for the
	/// duplicate check and for the template lookup.
	/// </summary>
	public RoomView Initialize(RoomModel roomToShow, string targetRoom, bool shouldBuildInstantly) {
		_gadgetsSectorGrid = new List<Transform>();
		_roomImprovementsSectorController.Initialize();
		_shouldBuildInstantly = shouldBuildInstantly;

		// Requested before the checks below; the callback stores the menu that later follows the
		// selected improvement.
		_menuProvider.GetMenu<BuildImprovementsMenu>("UI_BuildImprovementsMenu", (menu) => { _buildImprovementMenu = menu; });

		_roomToShow = _roomController.FindView(roomToShow);

		if (_roomToShow == null) {
			Debug.Log("RoomView for target room doesn't exist!!");
			return null;
		}

		if (targetRoom == null) {
			Debug.LogError("TargetRoomModel is null!");
			return null;
		}

		_targetImprovement = _roomToShow.RoomImprovementViews.Find(x => x.Model.Template.id == targetRoom);
		if (_targetImprovement != null) {
			Debug.Log("The selected improvement already exists in this room! Name: " + targetRoom);
			return null;
		}

		//Backup of the room in case player wants to cancel changes
		_roomBackup = new RoomImprovement[_roomToShow.Model.ImprovementsGrid.GetLength(0), _roomToShow.Model.ImprovementsGrid.GetLength(1)];
		for (var i = 0; i < _roomBackup.GetLength(0); i++) {
			for (var j = 0; j < _roomBackup.GetLength(1); j++) {
				_roomBackup[i, j] = _roomToShow.Model.ImprovementsGrid[i, j];
			}
		}

		var roomImprovementTemplate = _gameStaticModel.GetRoomImprovement(targetRoom);
		var roomImprovementModel = new RoomImprovementDynamicModel();
		roomImprovementModel.roomId = roomToShow.Id;
		_targetImprovement = _roomToShow.CreateImprovementView(roomImprovementTemplate, roomImprovementModel);
		// Starts from the new model's own position and asks the room for a free cell; the vector
		// components are truncated to ints for X and Y.
		var availablePositionInGrid = _roomToShow.GetAvailableImprovementPositionInGrid(_targetImprovement.Model.Position);
		_targetImprovement.Model.X = (int)availablePositionInGrid.x;
		_targetImprovement.Model.Y = (int)availablePositionInGrid.y;

		// RegisterAvailableImprovement returns -1 when it cannot register the model, and that case
		// is logged.
		var index = _roomToShow.Model.RegisterAvailableImprovement(_targetImprovement.Model);
		if (index == -1) {
			Debug.LogError("Invalid index for improvement! It won't be registered into room model.");
		}
		_targetImprovement.Model.Index = index;

		_roomToShow.Model.PlaceImprovement(_targetImprovement.Model);
		_targetImprovement.UpdateView(_targetImprovement.Model);
		_targetImprovement.SetPivotPosition(availablePositionInGrid);
		_roomToShow.EnableImprovementsGrid();

		MouseToGrid mouseToGrid = _roomToShow.mouseToGrid;
		// The input grid has two cells per room unit on each axis, so a room 3 wide and 2 high
		// gives 6 by 4 cells and 24 sections in ShowVisualGrid.
		mouseToGrid.Initialize(roomToShow.Width * 2, roomToShow.Height * 2);
		mouseToGrid.SubscribeToEvents();
		ShowVisualGrid(mouseToGrid, _roomToShow);

		// Every improvement in the room, the new one included, reports its selection here so that
		// only one stays selected.
		foreach (var improvement in _roomToShow.RoomImprovementViews) {
			improvement.OnSelect = OnImprovementSelected;
			improvement.OnDeselect = OnImprovementDeselected;
		}

		// The new improvement is both the one being built and the first selection.
		_buildingImprovement = _targetImprovement;
		_targetImprovement.Select();

		return _roomToShow;
	}

	/// <summary>
	/// Makes the tapped improvement the target, deselects all the others and makes the build menu
	/// follow it.
	/// </summary>
	void OnImprovementSelected(RoomImprovementView improvementView) {
		_targetImprovement = improvementView;
		DeselectAll();
		_buildImprovementMenu.ObjectInSceneToFollow = improvementView;

	}

	void OnImprovementDeselected() {
	}

	/// <summary>
	/// Deselects every improvement except the target. OnDeselect is detached around each Deselect
	/// so these deselections skip the handler, then reattached; nothing happens when no room is
	/// shown.
	/// </summary>
	void DeselectAll() {
		if (_roomToShow == null)
			return;

		foreach (var improvement in _roomToShow.RoomImprovementViews) {
			if (improvement != _targetImprovement) {
				improvement.OnDeselect = null;
				improvement.Deselect();
				improvement.OnDeselect = OnImprovementDeselected;
			}
		}
	}

	/// <summary>
	/// Creates one section per cell, with j as the column and i as the row, each placed at that
	/// cell's bottom-left corner in world space.
	/// </summary>
	public void ShowVisualGrid(MouseToGrid grid, RoomView roomView) {
		for (var i = 0; i < grid.Rows; i++) {
			for (var j = 0; j < grid.Columns; j++) {
				var position = grid.ConvertToWorldPosition(j, i, MouseToGrid.EPivotType.BottomLeft);
				CreateGagdetSection(roomView, position);
			}
		}
	}

	/// <summary>
	/// Takes a section from the sector pool, parents it to the room view and keeps its transform in
	/// the list.
	/// </summary>
	void CreateGagdetSection(RoomView view, Vector3 position) {
		var cell = _roomImprovementsSectorController.Pool.Provide();
		var section = cell.transform;
		section.SetParent(view.transform);
		section.position = position;
		_gadgetsSectorGrid.Add(section);
	}

	/// <summary>
	/// Deselects the current target, hides the room's grid and returns all sections through the
	/// sector controller; the local list is only cleared.
	/// </summary>
	public void OnHideMenu(RoomView roomView) {
		if (_targetImprovement != null) {
			_targetImprovement.Deselect();
		}
		_gadgetsSectorGrid.Clear();
		roomView.DisableImprovementsGrid();
		_roomImprovementsSectorController.FreeAllViews();
	}

	/// <summary>
	/// Submits the new improvement's id, index, cell and orientation to RoomSystem, instantly when
	/// the session was opened that way, then deselects all but the current target.
	/// </summary>
	public void SaveChanges(RoomView roomView) {
		roomView.DisableImprovementsGrid();

		_buildingImprovement.Deselect();
		if (_shouldBuildInstantly) {
			_roomSystem.CreateImprovementInstantly(roomView.Model.Id, _buildingImprovement.Model.Id, _buildingImprovement.Model.Data.index, _buildingImprovement.Model.X, _buildingImprovement.Model.Y, _buildingImprovement.Model.Orientation);
		} else {
			_roomSystem.CreateImprovement(roomView.Model.Id, _buildingImprovement.Model.Id, _buildingImprovement.Model.Data.index, _buildingImprovement.Model.X, _buildingImprovement.Model.Y, _buildingImprovement.Model.Orientation);
		}

		DeselectAll();
	}

	/// <summary>
	/// Undoes the session: every cell is emptied and refilled from the backup, and each saved
	/// improvement's view and model move back to its cell. The new improvement is removed from the
	/// view list and the model's array, then returned to its pool.
	/// </summary>
	public void CancelChanges(RoomView roomView) {
		for (var i = 0; i < _roomBackup.GetLength(0); i++) {
			for (var j = 0; j < _roomBackup.GetLength(1); j++) {
				roomView.Model.RemoveImprovement(i, j);
				if (_roomBackup[i, j] != null) {
					// A saved improvement is restored only when its view is still found; otherwise
					// its cell stays empty.
					var improvementView = _roomImprovementsController.FindView(_roomBackup[i, j]);
					if (improvementView != null) {

						//Update view
						improvementView.Model.X = i;
						improvementView.Model.Y = j;
						improvementView.UpdateView(improvementView.Model);
						improvementView.SetPivotPosition(new Vector2(i, j));
						//Update model
						roomView.Model.PlaceImprovement(_roomBackup[i, j], i, j);
					}
				}
			}
		}

		// The slot is looked up by the new improvement's template id, which Initialize made unique
		// among the room's views.
		var roomImprovementIndex = roomView.Model.GetImprovementIndexByTemplateId(_buildingImprovement.Model.TemplateId);
		roomView.RoomImprovementViews.Remove(_buildingImprovement);
		roomView.Model.Improvements[roomImprovementIndex] = null;
		var improvement = _buildingImprovement;
		_roomImprovementsController.FreeView(improvement);
		// Cleared so that DeselectAll below deselects every improvement left in the room.
		_targetImprovement = null;
		DeselectAll();
	}

	/// <summary>
	/// Selects the improvement at the clicked cell only when it is improvementToDeploy. The bounds
	/// check runs on the float position before truncation, so (5.5, 1.2) on a 6-wide grid passes
	/// and selects cell (5, 1), while an x of -0.5 is rejected.
	/// </summary>
	public void EditImprovementOnClick(RoomModel roomToShow, Vector2 position, RoomImprovementView improvementToDeploy) {
		if (position.x >= roomToShow.ImprovementsGrid.GetLength(0) || position.x < 0 || position.y >= roomToShow.ImprovementsGrid.GetLength(1) || position.y < 0) {
			Debug.LogWarning("Invalid position for target room's ImprovementsGrid! " + position);
			return;
		}
		var improvement = roomToShow.ImprovementsGrid[(int)position.x, (int)position.y];
		if (improvement != null) {
			var improvementView = _roomImprovementsController.FindView(improvement);
			if (improvementView != null && improvementView == improvementToDeploy) {
				improvementView.Select();
			}
		}
	}
}
