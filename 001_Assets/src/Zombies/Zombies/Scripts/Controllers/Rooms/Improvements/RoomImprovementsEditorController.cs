/*
 * Runs an edit session for the improvements inside one room. Initialize finds the room's view,
 * snapshots its improvements grid, turns that grid on, lays pooled sector markers over every input
 * cell and hooks selection callbacks onto each improvement view. The selected view is held in
 * _improvementView and mirrored into the edit menu, which follows it. SaveChanges commits the
 * session according to the state the game came from, and CancelChanges puts every improvement back
 * where the snapshot had it. OnHideMenu and HideVisualGrid return the markers to the pool.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Obstacles;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using Zaltanix.Zombies.Views.Rooms.Sectors;
using zaltanix.ui;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

using Zaltanix.Zombies.Systems;

public class RoomImprovementsEditorController : MonoBehaviour
{
    [Inject] private RoomImprovementsController _roomImprovementsController;
    [Inject] private BaseCampController _baseCampController;
    [Inject] private RoomSystem _roomSystem;
    [Inject] private RoomController _roomController;
    [Inject] private RoomImprovementsSectorController _roomImprovementsSectorController;
    [Inject] private AudioSystem _audioSystem;
    [Inject] private OneShotFXSystem _fxSystem;
    [Inject] private MenuProvider _menuProvider;
    [Inject] private StatesController _statesController;

    /// <summary>
    /// Transforms of the sector markers placed by CreateGagdetSectionOnGrid; the list is cleared in
    /// OnHideMenu.
    /// </summary>
    private List<Transform> _gadgetsSectorGrid;
    /// <summary>
    /// Snapshot taken in Initialize; CancelChanges reads each cell's indices as the original X and
    /// Y of the improvement stored there.
    /// </summary>
    private RoomImprovement[,] _roomBackup;
    private RoomImprovementView _improvementView;
    private RoomView _roomView;
    private EditImprovementsMenu _editImprovementMenu;

    public RoomView Initialize(RoomModel room, string targetGagdet)
    {
        _gadgetsSectorGrid = new List<Transform>();

        _roomImprovementsSectorController.Initialize();

        _menuProvider.GetMenu<EditImprovementsMenu>("UI_EditImprovementsMenu", (menu) =>
        {
            _editImprovementMenu = menu;
        });

        _roomView = _roomController.FindView(room);

        // When the room has no view, Initialize logs and returns null before any snapshot, grid or
        // callbacks are set up.
        if (_roomView == null)
        {
            Debug.Log("RoomView for target room doesn't exist!!");
            return null;
        }

        // A non-null id preselects the first improvement view whose template id matches; with no
        // match nothing is selected.
        if (targetGagdet != null)
        {
            _improvementView = _roomView.RoomImprovementViews.Find(x => x.Model.Template.id == targetGagdet);

            if (_improvementView != null)
                OnImprovementSelected(_improvementView);
        }

        // The snapshot copies cell references, not improvement objects, so it keeps which
        // improvement sat in each cell even if their X and Y change later.
        _roomBackup = new RoomImprovement[_roomView.Model.ImprovementsGrid.GetLength(0), _roomView.Model.ImprovementsGrid.GetLength(1)];

        for (int i = 0; i < _roomBackup.GetLength(0); i++)
            for (int j = 0; j < _roomBackup.GetLength(1); j++)
                _roomBackup[i, j] = _roomView.Model.ImprovementsGrid[i, j];

        _roomView.EnableImprovementsGrid();

        var mouseToGrid = _roomView.mouseToGrid;

        // The input grid has twice as many cells in each direction as the room has units: a 3 by 2
        // room gives 24 cells, and ShowVisualGrid places one marker per cell.
        mouseToGrid.Initialize(room.Width * 2, room.Height * 2);
        mouseToGrid.SubscribeToEvents();

        ShowVisualGrid(mouseToGrid, _roomView);

        // The callbacks are assigned, not added, so any handler set on these views before is
        // replaced.
        foreach (var improView in _roomView.RoomImprovementViews)
        {
            improView.OnSelect = OnImprovementSelected;
            improView.OnDeselect = OnImprovementDeselected;
        }

        return _roomView;
    }

    /// <summary>
    /// The new selection is stored before DeselectAll, because DeselectAll skips only the view held
    /// in _improvementView.
    /// </summary>
    void OnImprovementSelected(RoomImprovementView improvementView)
    {
        _improvementView = improvementView;
        DeselectAll();

        _editImprovementMenu.ObjectInSceneToFollow = improvementView;
    }

    void OnImprovementDeselected()
    {
        _improvementView = null;
        DeselectAll();

        _editImprovementMenu.ObjectInSceneToFollow = null;
    }

    /// <summary>
    /// Each other view's OnDeselect is detached while it is deselected, so any callback raised then
    /// does not reach OnImprovementDeselected and clear the current selection. It is reattached
    /// afterwards.
    /// </summary>
    void DeselectAll()
    {
        if (_roomView == null)
            return;

        foreach (var roomImp in _roomView.RoomImprovementViews)
        {
            if (roomImp != _improvementView)
            {
                roomImp.OnDeselect = null;
                roomImp.Deselect();
                roomImp.OnDeselect = OnImprovementDeselected;
            }
        }
    }

    /// <summary>
    /// Walks every row and column and places a marker at the bottom-left corner of each cell, in
    /// world space.
    /// </summary>
    public void ShowVisualGrid(MouseToGrid grid, RoomView roomView)
    {
        for (int row = 0; row < grid.Rows; row++)
            for (int col = 0; col < grid.Columns; col++)
                CreateGagdetSectionOnGrid(roomView, grid.ConvertToWorldPosition(col, row, MouseToGrid.EPivotType.BottomLeft));
    }

    public void HideVisualGrid()
    {
        _roomImprovementsSectorController.FreeAllViews();
    }

    /// <summary>
    /// Takes a sector from the pool, parents it to the room so it moves with it, and records it in
    /// the marker list.
    /// </summary>
    void CreateGagdetSectionOnGrid(RoomView roomView, Vector3 position)
    {
        var sector = _roomImprovementsSectorController.Pool.Provide();

        sector.transform.SetParent(roomView.transform);
        sector.transform.position = position;

        _gadgetsSectorGrid.Add(sector.transform);
    }

    /// <summary>
    /// Unlike HideVisualGrid, this also clears the marker list and turns the room's improvements
    /// grid off.
    /// </summary>
    public void OnHideMenu(RoomView roomView)
    {
        _gadgetsSectorGrid.Clear();

        roomView.DisableImprovementsGrid();

        _roomImprovementsSectorController.FreeAllViews();
    }

    /// <summary>
    /// Commits the edit by PreviousStateId. From Building, the room is created in the base camp
    /// with its template, position and main improvement, along with an effect and a sound. From
    /// RoomInfo, the room's internal layout is updated by its id. Any other state only turns the
    /// grid off.
    /// </summary>
    public void SaveChanges(RoomView roomView)
    {
        switch (_statesController.PreviousStateId)
        {
            case "Building":
                Vector3 roomGridPosition = _baseCampController.View.mouseToGrid.ConvertToWorldPosition(roomView.Model.X, roomView.Model.Y);

                roomGridPosition.x += _baseCampController.View.mouseToGrid.CellWidth * roomView.Model.Width / 2f;
                roomGridPosition.y += _baseCampController.View.mouseToGrid.CellHeight * roomView.Model.Height / 2f;

                _fxSystem.Play("FX_BuildRoom", roomView.transform.position);

                _audioSystem.Play("UI-BuildRoom");

                _baseCampController.CreateRoom(_baseCampController.View.Model, roomView.Model.Template, roomView.Model.X, roomView.Model.Y, roomView.Model.MainImprovement);
                break;

            case "RoomInfo":
                _roomSystem.UpdateInternalLayout(roomView.Model.Id);
                break;
        }

        roomView.DisableImprovementsGrid();
    }

    /// <summary>
    /// Restores the snapshot: each filled backup cell (i, j) moves that improvement's model and
    /// view back to i, j and rewrites the grid. Example: A backed up at (1, 0) and now at (3, 2)
    /// gets X 1, Y 0. Cell (3, 2) is emptied only if it still holds A, since another restored
    /// improvement may already sit there, and cell (1, 0) gets A again.
    /// </summary>
    public void CancelChanges(RoomView roomView)
    {
        var roomModel = roomView.Model;

        if (_improvementView != null)
            _improvementView.Deselect();

        for (int i = 0; i < _roomBackup.GetLength(0); i++)
            for (int j = 0; j < _roomBackup.GetLength(1); j++)
            {
                if (_roomBackup[i, j] != null)
                {
                    var improvFinded = _roomImprovementsController.FindView(_roomBackup[i, j]);

                    if (improvFinded != null)
                    {
                        int x = improvFinded.Model.X, y = improvFinded.Model.Y;

                        improvFinded.Model.X = i;
                        improvFinded.Model.Y = j;
                        improvFinded.UpdateView(improvFinded.Model);
                        improvFinded.SetPivotPosition(new Vector2(i, j));

                        if (roomView.Model.ImprovementsGrid[x, y] == _roomBackup[i, j])
                            roomView.Model.ImprovementsGrid[x, y] = null;
                        roomView.Model.ImprovementsGrid[i, j] = _roomBackup[i, j];
                }
            }
        }


        switch (_statesController.PreviousStateId)
        {
            // A room cancelled straight after building is removed, the base props are refreshed
            // and the underground tile is shown again over its area, using the model captured at
            // the start.
            case "Building":
                _baseCampController.RemoveRoom(_baseCampController.View.Model, roomView.Model, true);
                _baseCampController.RefreshBaseProps(_baseCampController.View.Model);
                _baseCampController.ShowUndergroundTile(_baseCampController.View.Model, roomModel.X, roomModel.Y, roomModel.Width, roomModel.Height);
                break;
        }

        DeselectAll();
        HideVisualGrid();
    }

    /// <summary>
    /// Selects the improvement under a clicked cell. Bounds are checked on the float values, which
    /// are then truncated, so (2.7, 1.2) in a 3 by 2 grid reads cell (2, 1). An out-of-range
    /// position logs a warning; an empty cell or an improvement without a view does nothing.
    /// </summary>
    public void EditImprovementOnClick(RoomModel roomToShow, Vector2 position)
    {
        if (position.x >= roomToShow.ImprovementsGrid.GetLength(0) || position.x < 0 ||
            position.y >= roomToShow.ImprovementsGrid.GetLength(1) || position.y < 0)
        {
            Debug.LogWarning("Invalid position for target room's ImprovementsGrid! " + position);
            return;
        }

        RoomImprovement roomImprovement = roomToShow.ImprovementsGrid[(int)position.x, (int)position.y];

        if (roomImprovement == null)      // there is no improvement for this place in grid, do nothing.
            return;

        RoomImprovementView viewToSelect = _roomImprovementsController.FindView(roomImprovement);

        if (viewToSelect == null)          // improvement view not found, do nothing.
            return;

        // The field is set after Select, so it holds this view even if a callback raised by Select
        // changed it.
        viewToSelect.Select();

        _improvementView = viewToSelect;
    }
}
