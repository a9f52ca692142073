/*
 * Times a character's plunder of one room and shows its progress. StartPlunder marks the room as
 * being plundered and takes a pooled PlunderWidget placed at the room's far grid corner. Update
 * adds frame time until the CharactersController's PlunderDuration is reached, cancelling through
 * StopPlunder as soon as the AI controller attacks or the movement controller moves. On
 * completion, DoPlunder flags the room as plundered, plays a finish effect and a pooled particle
 * at the room's centre, and notifies the gameplay menu and battle result. StopPlunder then
 * releases the room and widget.
 */
using Zaltanix.Core.Game.UI.Bars;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Leaderboards;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Views.Rooms;
using UnityEngine;
using Zaltanix.Zombies.Utils.Behaviours.Particles;
using zaltanix.ui;
using Zenject;

public class PlunderActionLogic : MonoBehaviour
{
    public MovementController movementController;

    public AIEntityController AiController;

    [Inject(Id = "ui_widgets")]
    private PoolByType _uiWidgets;

    [Inject]
    private RoomController _roomController;

    [Inject]
    private BaseCampController _baseCampController;

    [Inject(Id = "battle_fx")]
    private PoolByType _battleFx;

    [Inject]
    MenuProvider _menuProvider;

    [Inject]
    BattleController _battleController;

    [Inject]
    CharactersController _characterController;

    public float CurrentPlunderLapse
    {
        get;

        private set;

    }

    public bool IsPlundering
    {
        get;

        private set;
    }

    public RoomModel RoomToPlunder
    {
        get;

        private set;
    }

    private PlunderWidget _plunderWidget;
    
    public void Initialize()
    {
        // Resets through StopPlunder so the component starts idle, with no room and no widget.
        StopPlunder();
    }

    public void StartPlunder(RoomModel room)
    {
        IsPlundering = true;
        CurrentPlunderLapse = 0;
        RoomToPlunder = room;
        // This flag stays true until StopPlunder clears it, whether the plunder finishes or is
        // interrupted.
        RoomToPlunder.isBeingPlundered = true;

        ShowPlunderWidget();
    }

    public void StopPlunder()
    {
        IsPlundering = false;

        // The null checks let StopPlunder run while idle, as Initialize does before any plunder
        // has started.
        if (RoomToPlunder != null)
        {
            RoomToPlunder.isBeingPlundered = false;
            RoomToPlunder = null;
        }

        if (_plunderWidget != null)
        {
            _plunderWidget.Hide();
            _plunderWidget = null;
        }
    }

    private void DoPlunder()
    {
        // This relies on RoomToPlunder and _plunderWidget still being set, which is why
        // StopPlunder comes last.
        RoomToPlunder.hasBeenPlundered = true;
        _plunderWidget.ShowPlunderWidgetFinishFx();
        var roomView = _roomController.FindView(RoomToPlunder);
        roomView.Deselect();
        ShowWarehouseFX(roomView);
        _menuProvider.GetMenuNow<GameplayMenu>("UI_GameplayMenu").OnWarehousePlundered(roomView);
        _battleController.UpdateBattleResult();
        StopPlunder();
    }

    private void ShowWarehouseFX(RoomView roomView)
    {
        var initialX = roomView.Model.X;
        var initialZ = roomView.Model.Y;
        var pos = _baseCampController.View.mouseToGrid.ConvertToWorldPosition(initialX, initialZ);
        // Width and Height in cells times cell size give half the room's extent, e.g. a 4x2 room
        // with 1-unit cells shifts 2 in x and 1 in y.
        pos.x += roomView.Model.Width/2f*_baseCampController.View.mouseToGrid.CellWidth;
        pos.y += roomView.Model.Height/2f*_baseCampController.View.mouseToGrid.CellHeight;
        pos.z = -2.7f;

        ObjectPool pool = _battleFx.FindPool("GetWarehouse");
        var reward = pool.Provide().GetComponent<OneShotParticle>();
        reward.transform.SetParent(transform.parent);
        reward.transform.localScale = Vector3.one;
        reward.transform.position = pos;
        reward.pool = pool;
        reward.Play();
    }

    public void ShowPlunderWidget()
    {
        ObjectPool pool = _uiWidgets.FindPool("PlunderWidget");
        _plunderWidget = pool.Provide().GetComponent<PlunderWidget>();

        RoomView roomView = _roomController.FindView(RoomToPlunder);
        
        // Uses the room's opposite corner, its origin plus width and height, rather than its
        // centre.
        var initialX = roomView.Model.X + roomView.Model.Width;
        var initialZ = roomView.Model.Y + roomView.Model.Height;

        var pos = _baseCampController.View.mouseToGrid.ConvertToWorldPosition(initialX, initialZ);

        _plunderWidget.SetPool(pool);
        _plunderWidget.Show(pos);
    }

    private void Update()
    {
        if (!IsPlundering) return;

        // Checked before time is added; any attack or movement cancels the whole plunder, and a
        // later StartPlunder restarts the lapse from 0.
        if (AiController.IsAttacking || movementController.IsOnMovement)
        {
            StopPlunder();
            return;
        }

        CurrentPlunderLapse += Time.deltaTime;

        // E.g. a PlunderDuration of 5 with a lapse of 2 shows 0.4; Clamp01 caps the value at 1 on
        // the frame that overshoots.
        _plunderWidget.SetProgress(Mathf.Clamp01(CurrentPlunderLapse / _characterController.PlunderDuration));

        if (CurrentPlunderLapse >= _characterController.PlunderDuration)
        {
            DoPlunder();
        }
    }
}
