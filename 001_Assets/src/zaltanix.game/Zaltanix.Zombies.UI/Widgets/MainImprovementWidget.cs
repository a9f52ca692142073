/*
 * Drives a panel for one room's main improvement: its level, description, picture, stat rows, and
 * the buttons to upgrade with materials, upgrade instantly with gems, or finish a running build
 * with gems. Show subscribes to the server's per-second event while the room's building is under
 * construction, then calls Refresh. Refresh stores the room in _room and redraws labels, level,
 * image, buttons, stats and build-time visibility, in that order. Stat rows are pooled SpecField
 * objects tracked in _specFields and handed back to the pool before each redraw. Button
 * confirmations run resource checks through ResourcesController, ask RoomSystem to build, redraw
 * with animation and then fire the optional refresh callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.buildings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using Zenject;
using zaltanix.coreserver.controllers;

namespace Zaltanix.Zombies.UI.Widgets
{

public class MainImprovementWidget : Widget
{
    [SerializeField]
    private FormattedLocalizedLabel _levelLabel = null;

    [SerializeField]
    private GameObject _upgradeNotAvailableArea = null;

    [SerializeField]
    private FormattedLocalizedLabel _mainBuildingLevelRequiredLabel = null;

    [SerializeField]
    private LocalizedLabel _maxLevelReachedLabel = null;

    [SerializeField]
    private LocalizedLabel _underConstructionLabel = null;

    [SerializeField]
    private LocalizedLabel _descriptionLabel = null;

    [SerializeField]
    private Image _image = null;
    
    [Header("Building Related References")]
    [SerializeField]
    private GameObject _buildingTimeWidget = null;

    [SerializeField] 
    private TextMeshProUGUI _buildingTimeLabel = null;
    
    /// <summary>
    /// The walls row is a fixed row kept apart from _specFields, so CleanSpecFields never returns
    /// it to the pool; ShowWallsHealthStat only toggles and fills it.
    /// </summary>
    [Header("Stats")] 
    [SerializeField] 
    private SpecField _wallsSpecField = null;
    
    /// <summary>
    /// This pool supplies every stat row except walls. InitializeWidget must initialize it before
    /// any Show*Stat method calls Provide.
    /// </summary>
    [SerializeField]
    private ObjectPool _specFieldsPool = null;
    
    [Header("Upgrade Buttons")]
    [SerializeField]
    private ConfirmablePriceButton _materiaslUpgradeButton = null;
    
    [SerializeField]
    private ConfirmablePriceButton _gemsUpgradeButton = null;

    [SerializeField] 
    private ConfirmablePriceButton _gemsFinishButton = null;

    public delegate void OnRefresh();

    /// <summary>
    /// The callback is optional and runs after any of the three purchase actions succeeds; while it
    /// is null, a success only redraws this widget.
    /// </summary>
    private OnRefresh _refreshCallback;

    private RoomModel _room;
    /// <summary>
    /// RefreshButtons caches the resource id, material cost and gem price for the next level, but
    /// only when the room can be upgraded. The confirm handlers read these cached values, so they
    /// reflect the last Refresh and not the moment of confirmation.
    /// </summary>
    private string _resourceId;
    private int _resourceCost;
    private int _premiumCost;
    /// <summary>
    /// This list holds the pooled stat rows now on screen. InitializeWidget creates it on first use
    /// and CleanSpecFields empties it.
    /// </summary>
    private List<SpecField> _specFields;
    private DoozyUI.UIElement _uIElement;

    [Inject] private RoomSystem _roomSystem;
    [Inject] private BuildingsController _buildingsController;
    [Inject] private IWarehouse<Building> _buildingWarehouse;
    [Inject] private UIController _ui;
    [Inject] private IAssetProvider _assetProvider;
    [Inject] private ResourcesController _resourcesController;
    [Inject] private BaseCampController _baseCampController;
    [Inject] private IconManager _iconManager;
    [Inject] private RoomController _roomsController;
    [Inject] private RoomSystem _roomsSystem;
    [Inject] private IMessageBusGlobalSubscriber _messageBus;

    public void SetRefreshCallback(OnRefresh refreshCallback)
    {
        _refreshCallback = refreshCallback;
    }

    /// <summary>
    /// On the first call this creates the row list; on later calls it returns rows left from the
    /// previous use to the pool. The final unsubscribe clears any per-second subscription an
    /// earlier Show may have left.
    /// </summary>
    protected override void InitializeWidget()
    {
        if (_specFields == null)
        {
            _specFields = new List<SpecField>();
        }
        else
        {
            CleanSpecFields();
        }
        
        _materiaslUpgradeButton.Initialize();
        _gemsUpgradeButton.Initialize();
        _gemsFinishButton.Initialize();
        _specFieldsPool.Initialize();

        _uIElement = GetComponent<DoozyUI.UIElement>();

        _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(RefreshTimer);
    }

    /// <summary>
    /// This mirrors InitializeWidget. It returns rows to the pool, stops the per-second handler so
    /// RefreshTimer no longer reads _room, and cleans the three buttons.
    /// </summary>
    protected override void CleanWidget()
    {
        CleanSpecFields();

        _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(RefreshTimer);
        
        _materiaslUpgradeButton.Clean();
        _gemsUpgradeButton.Clean();
        _gemsFinishButton.Clean();
    }

    /// <summary>
    /// Each tracked row's GameObject goes back to the pool and the list is emptied. A null list
    /// means InitializeWidget has not run yet, so there is nothing to free.
    /// </summary>
    private void CleanSpecFields()
    {
        if (_specFields == null)
        {
            return;
        }

        foreach (var item in _specFields)
        {
            _specFieldsPool.Free(item.gameObject);
        }
        
        _specFields.Clear();
    }

    /// <summary>
    /// The room is stored first because RefreshButtons, RefreshRoomStats and the button callbacks
    /// read _room rather than the argument. RefreshButtons runs before RefreshRoomStats, which
    /// reads the buttons' IsWaitingConfirmation. RefreshBuildingTime runs last, so its level check
    /// decides whether _buildingTimeWidget ends up visible, whatever RefreshLabels set.
    /// </summary>
    public void Refresh(RoomModel room, bool animated = false)
    {
        _room = room;

        RefreshLabels(room, room.MainImprovement);
        RefreshLevel(room, room.MainImprovement);
        RefreshImage(room, room.MainImprovement);
        RefreshButtons(room, room.MainImprovement);
        RefreshRoomStats(room, room.MainImprovement, animated);
        RefreshBuildingTime(room);
    }

    /// <summary>
    /// Shows the wall improvement's HealthPointsCapacity on the dedicated walls row; a null
    /// argument hides that row instead.
    /// </summary>
    private void ShowWallsHealthStat(RoomImprovement wallImprovement, bool animated = false)
    {
        if (wallImprovement != null)
        {
            Sprite sprite = _iconManager.Get("walls");
            
            _wallsSpecField.gameObject.SetActive(true);
            _wallsSpecField.Enable("AT_WALLS", sprite, Color.white, "AT_WALLS_VALUE", wallImprovement.HealthPointsCapacity, animated);
        }
        else
        {
            _wallsSpecField.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This handles the per-second server event and is also called directly with null; the event
    /// argument is ignored. Each call recomputes the remaining build time toward level Level + 1 of
    /// _room, so Refresh must have set _room beforehand.
    /// </summary>
    private void RefreshTimer(IMessageBusEvent messageBusEvent)
    {
        int remainingTime = _roomsSystem.CalculateBuildRemainingTime(_room.Id, _room.Level + 1);

        _buildingTimeLabel.text = remainingTime.ToReadableTime();
    }

    /// <summary>
    /// Only the first matching state applies, checked in this order: upgradable, at max level,
    /// under construction, then blocked by the main building's level. So a room that reports max
    /// level never shows the construction state, even while building.
    /// </summary>
    private void RefreshLabels(RoomModel room, RoomImprovement improvement)
    {
        // The description key is the upper-cased template id plus a suffix; for example, a
        // template id of abc yields the key ABC_DESCRIPTION.
        _descriptionLabel.key = room.Template.id.ToUpper() + "_DESCRIPTION";
        _descriptionLabel.Localize();

        if (_roomSystem.CanUpgrade(room.Id))
        {
            _upgradeNotAvailableArea.gameObject.SetActive(false);
            _buildingTimeWidget.SetActive(true);

            // Shows the full duration of the next level's build, taken from the building's own
            // level rather than from room.Level.
            _buildingTimeLabel.text = room.Building.GetBuildDuration(room.Building.Level + 1).ToReadableTime();
        }
        else if (_roomSystem.HasReachedMaxLevel(room.Id))
        {
            _upgradeNotAvailableArea.gameObject.SetActive(true);
            _underConstructionLabel.gameObject.SetActive(false);
            _mainBuildingLevelRequiredLabel.gameObject.SetActive(false);
            _maxLevelReachedLabel.gameObject.SetActive(true);
            _buildingTimeWidget.SetActive(false);
        }
        else if (_roomSystem.IsBuilding(room.Id))
        {
            _upgradeNotAvailableArea.gameObject.SetActive(true);
            _mainBuildingLevelRequiredLabel.gameObject.SetActive(false);
            _maxLevelReachedLabel.gameObject.SetActive(false);
            _underConstructionLabel.gameObject.SetActive(true);
            _buildingTimeWidget.SetActive(true);

            // Fills the timer label at once instead of waiting for the next second event.
            RefreshTimer(null);
        }
        else
        {
            _upgradeNotAvailableArea.gameObject.SetActive(true);
            _maxLevelReachedLabel.gameObject.SetActive(false);
            _underConstructionLabel.gameObject.SetActive(false);
            _mainBuildingLevelRequiredLabel.gameObject.SetActive(true);
            // Levels are stored from zero and shown from one, so the required main-building level
            // is shifted by one for display: a requirement of 2 appears as 3.
            _mainBuildingLevelRequiredLabel.Localize(room.Building.GetMainBuildingRequirement(room.Level + 1) + 1);
            _buildingTimeWidget.SetActive(false);
        }
    }

    private void RefreshImage(RoomModel room, RoomImprovement improvement)
    {
        // The sprite path is the fixed rooms folder followed by the template id; for example, id
        // abc loads the sprite named abc from that folder.
        string resourcePath = $"Zaltanix/Zombies/Sprites/Rooms/{room.Template.id}";
        _image.sprite = _assetProvider.ProvideResourceByName<Sprite>(resourcePath);
    }

    private void RefreshLevel(RoomModel room, RoomImprovement improvement)
    {
        // Room levels count from zero, so a room at level 0 shows as level 1.
        _levelLabel.Localize(room.Level + 1);
    }

    private void RefreshButtons(RoomModel room, RoomImprovement roomImprovement)
    {
        // All three buttons are re-initialized on every refresh, before one branch decides which
        // of them are visible.
        _gemsUpgradeButton.Initialize();
        _materiaslUpgradeButton.Initialize();
        _gemsFinishButton.Initialize();

        if (_roomSystem.CanUpgrade(room.Id))
        {
            // The upgrade targets the next level. The resource id, material cost and gem price are
            // cached here for OnMaterialsUpgradeConfirmed and OnGemsUpgradeConfirmed.
            var level = _room.Level + 1;
            _resourceId = _room.Building.GetBuildResource(level);
            _resourceCost = _room.Building.GetBuildCost(level);
            
            _premiumCost = _roomSystem.CalculateBuildPremiumCost(_room.Id, level);

            _gemsUpgradeButton.gameObject.SetActive(true);
            // Besides the confirm action, both other callbacks only re-run Refresh on _room. Any
            // state change they signal therefore redraws the whole widget, including the stat view
            // that RefreshRoomStats picks from IsWaitingConfirmation.
            _gemsUpgradeButton.ShowResourceCost(_premiumCost, "gems", "UI_IMPROVE_NOW", () => OnGemsUpgradeConfirmed(), () => Refresh(_room), () => Refresh(_room));
            
            _materiaslUpgradeButton.gameObject.SetActive(true);
            _materiaslUpgradeButton.ShowResourceCost(_resourceCost, _resourceId, "UI_IMPROVE", () => OnMaterialsUpgradeConfirmed(), () => Refresh(_room), () => Refresh(_room));
            
            _gemsFinishButton.gameObject.SetActive(false);
        }
        else if (_roomSystem.IsBuilding(room.Id))
        {
            // While the room is building, the only offer is to finish early. The remaining time is
            // converted to a gem price with the time-to-premium conversion, the same formula
            // OnGemsFinishConfirmed applies again on confirmation.
            int remainingTime = _roomSystem.CalculateBuildRemainingTime(_room.Id, _room.Level + 1);
            var convertedCost = _buildingsController.resources.CalculateConversionToPremium("time", remainingTime); ;
            
            _gemsUpgradeButton.gameObject.SetActive(false);
            _materiaslUpgradeButton.gameObject.SetActive(false);
            _gemsFinishButton.gameObject.SetActive(true);
            _gemsFinishButton.ShowResourceCost(convertedCost, "gems", "UI_PREMIUM_FINISH_BUTTON", OnGemsFinishConfirmed);
        }
        else
        {
            // When the room can neither be upgraded nor is building, for example at max level or
            // while blocked by the main building, no purchase button is shown.
            _gemsUpgradeButton.gameObject.SetActive(false);
            _materiaslUpgradeButton.gameObject.SetActive(false);
            _gemsFinishButton.gameObject.SetActive(false);
        }
    }

    private void RefreshRoomStats(RoomModel room, RoomImprovement improvement, bool animated = false)
    {
        // Previous rows go back to the pool before new ones are taken, so repeated refreshes do
        // not pile up rows.
        CleanSpecFields();

        // Only the first non-null Walls improvement is shown, because the loop stops there.
        foreach (var item in room.Improvements)
        {
            if (item == null)
            {
                continue;
            }

            if (item.Type == RoomImprovement.EType.Walls)
            {
                ShowWallsHealthStat(item, animated);
                break;
            }
        }

        var mainImprovement = _room.MainImprovement;
        // While either upgrade button waits for confirmation, each stat compares the current level
        // with the next one; otherwise only current values are shown.
        if (_gemsUpgradeButton.IsWaitingConfirmation || _materiaslUpgradeButton.IsWaitingConfirmation)
        {
            int currentLevel = _room.Level;
            int upgradeLevel = _room.Level + 1;

            ShowProductionStatUpgrade(_room, mainImprovement, currentLevel, upgradeLevel, animated);
            ShowStorageStatUpgrade(_room, mainImprovement, currentLevel, upgradeLevel, animated);
            ShowHealthStatUpgrade(_room, mainImprovement, currentLevel, upgradeLevel, animated);
            ShowDamageStatUpgrade(_room, mainImprovement, currentLevel, upgradeLevel, animated);
            ShowAttackSpeedStatUpgrade(_room, mainImprovement, currentLevel, upgradeLevel, animated);
            ShowAttackRangeStatUpgrade(_room, mainImprovement, currentLevel, upgradeLevel, animated);
        }
        else
        {
            ShowProductionStat(_room, mainImprovement);
            ShowStorageStat(_room, mainImprovement);
            ShowHealthStat(_room, mainImprovement);
            ShowDamageStat(_room, mainImprovement);
            ShowAttackSpeedStat(_room, mainImprovement);
            ShowAttackRangeStat(_room, mainImprovement);
        }
    }

    private void RefreshBuildingTime(RoomModel room)
    {
        // The widget is hidden only when the room sits exactly at MaxLevel. Every other level
        // shows it, overriding the state RefreshLabels chose.
        if (room.Level == room.MaxLevel)
        {
            _buildingTimeWidget.SetActive(false);
        }
        else
        {
            _buildingTimeWidget.SetActive(true);
        }
    }

    /// <summary>
    /// The total is the template's base value for the given level plus the bonus of every non-null
    /// Upgrade improvement, so the bonus part is the same for both levels being compared. Example:
    /// hp of 100 at level 0 and 150 at level 1, with two upgrades of 20 each, gives 140 and 190. A
    /// null improvement or a negative level yields 0.
    /// </summary>
    private int CalculateTotalHealth(RoomModel room, RoomImprovement improvement, int level)
    {
        if (improvement == null || level < 0)
        {
            return 0;
        }
        
        int total = improvement.Template.hp[level];
        foreach (var item in room.Improvements)
        {
            if (item == null)
            {
                continue;
            }

            if (item.Type != RoomImprovement.EType.Upgrade)
            {
                continue;
            }

            total += item.HealthPointsCapacity;
        }

        return total;
    }

    /// <summary>
    /// Same pattern as CalculateTotalHealth, using the damage table and each Upgrade improvement's
    /// DamageAmount.
    /// </summary>
    private int CalculateTotalDamage(RoomModel room, RoomImprovement improvement, int level)
    {
        if (improvement == null || level < 0)
        {
            return 0;
        }
        
        int total = improvement.Template.damage[level];
        foreach (var item in room.Improvements)
        {
            if (item == null)
            {
                continue;
            }

            if (item.Type != RoomImprovement.EType.Upgrade)
            {
                continue;
            }

            total += item.DamageAmount;
        }

        return total;
    }

    /// <summary>
    /// Same pattern again, using the attack_speed table and each Upgrade improvement's AttackSpeed,
    /// summed as floats.
    /// </summary>
    private float CalculateTotalAttackSpeed(RoomModel room, RoomImprovement improvement, int level)
    {
        if (improvement == null || level < 0)
        {
            return 0f;
        }

        float total = improvement.Template.attack_speed[level];
        foreach (var item in room.Improvements)
        {
            if (item == null)
            {
                continue;
            }

            if (item.Type != RoomImprovement.EType.Upgrade)
            {
                continue;
            }

            total += item.AttackSpeed;
        }

        return total;
    }

    /// <summary>
    /// Same pattern again, using the range_attack table and each Upgrade improvement's
    /// RangeOfAttack.
    /// </summary>
    private float CalculateTotalAttackRange(RoomModel room, RoomImprovement improvement, int level)
    {
        if (improvement == null || level < 0)
        {
            return 0f;
        }

        float total = improvement.Template.range_attack[level];
        foreach (var item in room.Improvements)
        {
            if (item == null)
            {
                continue;
            }

            if (item.Type != RoomImprovement.EType.Upgrade)
            {
                continue;
            }

            total += item.RangeOfAttack;
        }

        return total;
    }

    /// <summary>
    /// Unlike the other totals, this needs no improvement: the base is the room's production amount
    /// for that level, plus each Upgrade improvement's ProductionBoost.
    /// </summary>
    private float CalculateTotalProduction(RoomModel room, int level)
    {
        if (level < 0)
        {
            return 0f;
        }
        
        float total = 0;
        total += room.GetProductionAmount(level);
        foreach (var item in room.Improvements)
        {
            if (item == null)
            {
                continue;
            }

            if (item.Type != RoomImprovement.EType.Upgrade)
            {
                continue;
            }

            total += item.ProductionBoost;
        }

        return total;
    }

    /// <summary>
    /// Storage is the room's own value for that level, with no improvement bonuses added.
    /// </summary>
    private float CalculateTotalStorage(RoomModel room, RoomImprovement improvement, int level)
    {
        return room.GetResourceStorage(level);
    }

    /// <summary>
    /// A total of exactly zero adds no row. Each shown row is taken from the pool and recorded in
    /// _specFields so that CleanSpecFields can return it later.
    /// </summary>
    private void ShowHealthStat(RoomModel room, RoomImprovement improvement)
    {
        int value = CalculateTotalHealth(room, improvement, room.Level);
        if (value == 0)
        {
            return;
        }

        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        Sprite sprite = _iconManager.Get("Health");
        specField.Enable("AT_HP", sprite, Color.white, "AT_HP_VALUE", value);
        
        _specFields.Add(specField);
    }

    private void ShowDamageStat(RoomModel room, RoomImprovement improvement)
    {
        int value = CalculateTotalDamage(room, improvement, room.Level);
        if (value == 0)
        {
            return;
        }
        
        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        Sprite sprite = _iconManager.Get("Damage");
        specField.Enable("AT_DAMAGE", sprite, Color.white, "AT_DAMAGE_VALUE", value);
        
        _specFields.Add(specField);
    }

    /// <summary>
    /// Float stats are skipped at zero or below, unlike health and damage, which are skipped only
    /// at exactly zero.
    /// </summary>
    private void ShowAttackSpeedStat(RoomModel room, RoomImprovement improvement)
    {
        if (improvement == null)
        {
            return;
        }
        
        float value = CalculateTotalAttackSpeed(room, improvement, room.Level);
        if (value <= 0f)
        {
            return;
        }
        
        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        Sprite sprite = _iconManager.Get("DamagePerSecond");
        specField.Enable("AT_ATTACK_DURATION", sprite, Color.white, "AT_ATTACK_DURATION_VALUE", value);
        
        _specFields.Add(specField);
    }

    private void ShowAttackRangeStat(RoomModel room, RoomImprovement improvement)
    {
        float value = CalculateTotalAttackRange(room, improvement, room.Level);
        if (value <= 0f)
        {
            return;
        }

        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        Sprite sprite = _iconManager.Get("AttackRange");
        specField.Enable("AT_RANGE", sprite, Color.white, "AT_RANGE_VALUE", value);
        
        _specFields.Add(specField);
    }

    private void ShowProductionStat(RoomModel room, RoomImprovement improvement)
    {
        float value = CalculateTotalProduction(room, room.Level);
        if (value <= 0f)
        {
            return;
        }

        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        // The icon is the resource this building produces at its current level; the storage row
        // uses the same icon.
        Sprite sprite = _iconManager.Get(room.Building.GetResourceProduced(room.Level));
        specField.Enable("AT_PRODUCTION", sprite, Color.white, "AT_PRODUCTION_VALUE", value);

        _specFields.Add(specField);
    }

    private void ShowStorageStat(RoomModel room, RoomImprovement improvement)
    {
        float value = CalculateTotalStorage(room, improvement, room.Level);
        if (value <= 0f)
        {
            return;
        }

        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        Sprite sprite = _iconManager.Get(room.Building.GetResourceProduced(room.Level));
        specField.Enable("AT_RESOURCE_CAPACITY", sprite, Color.white, "AT_RESOURCE_CAPACITY_VALUE", value);

        _specFields.Add(specField);
    }

    /// <summary>
    /// Compares the total at currentLevel with the total at upgradeLevel, and adds a row when
    /// either is non-zero. The SpecField also gets currentLevel and a maximum: the improvement's
    /// MaxLevel, or the room's MaxLevel when there is no improvement.
    /// </summary>
    private void ShowHealthStatUpgrade(RoomModel room, RoomImprovement improvement, int currentLevel, int upgradeLevel,
                                       bool animated)
    {
        int currentValue = CalculateTotalHealth(room, improvement, currentLevel);
        int upgradeValue = CalculateTotalHealth(room, improvement, upgradeLevel);
        int maxValue = (improvement != null) ? improvement.MaxLevel : room.MaxLevel;
        
        if (currentValue == 0 && upgradeValue == 0)
        {
            return;
        }
        
        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        Sprite sprite = _iconManager.Get("Health");
        specField.Enable("AT_HP", sprite, Color.white, "AT_HP_VALUE", currentValue, upgradeValue, currentLevel,
            maxValue, animated);

        _specFields.Add(specField);
    }

    private void ShowDamageStatUpgrade(RoomModel room, RoomImprovement improvement, int currentLevel, int upgradeLevel,
                                       bool animated)
    {
        int currentValue = CalculateTotalDamage(room, improvement, currentLevel);
        int upgradeValue = CalculateTotalDamage(room, improvement, upgradeLevel);
        int maxValue = (improvement != null) ? improvement.MaxLevel : room.MaxLevel;

        if (currentValue == 0 && upgradeValue == 0)
        {
            return;
        }
        
        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        Sprite sprite = _iconManager.Get("Damage");
        specField.Enable("AT_DAMAGE", sprite, Color.white, "AT_DAMAGE_VALUE", currentValue, upgradeValue, currentLevel,
            maxValue, animated);

        _specFields.Add(specField);
    }

    private void ShowAttackSpeedStatUpgrade(RoomModel room, RoomImprovement improvement, int currentLevel,
                                            int upgradeLevel, bool animated)
    {
        float currentValue = CalculateTotalAttackSpeed(room, improvement, currentLevel);
        float upgradeValue = CalculateTotalAttackSpeed(room, improvement, upgradeLevel);
        int maxValue = (improvement != null) ? improvement.MaxLevel : room.MaxLevel;

        if (currentValue <= 0f && upgradeValue <= 0f)
        {
            return;
        }
        
        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        Sprite sprite = _iconManager.Get("DamagePerSecond");
        specField.Enable("AT_ATTACK_DURATION", sprite, Color.white, "AT_ATTACK_DURATION_VALUE", currentValue, upgradeValue, currentLevel,
            maxValue, animated);

        _specFields.Add(specField);
    }

    private void ShowAttackRangeStatUpgrade(RoomModel room, RoomImprovement improvement, int currentLevel, int upgradeLevel,
                                            bool animated)
    {
        float currentValue = CalculateTotalAttackRange(room, improvement, currentLevel);
        float upgradeValue = CalculateTotalAttackRange(room, improvement, upgradeLevel);
        int maxValue = (improvement != null) ? improvement.MaxLevel : room.MaxLevel;

        if (currentValue <= 0f && upgradeValue <= 0f)
        {
            return;
        }
        
        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        Sprite sprite = _iconManager.Get("AttackRange");
        specField.Enable("AT_RANGE", sprite, Color.white, "AT_RANGE_VALUE", currentValue, upgradeValue, currentLevel,
            maxValue, animated);

        _specFields.Add(specField);
    }

    private void ShowProductionStatUpgrade(RoomModel room, RoomImprovement improvement, int currentLevel,
                                           int upgradeLevel, bool animated)
    {
        float currentValue = CalculateTotalProduction(room, currentLevel);
        float upgradeValue = CalculateTotalProduction(room, upgradeLevel);
        int maxValue = (improvement != null) ? improvement.MaxLevel : room.MaxLevel;

        if (currentValue <= 0f && upgradeValue <= 0f)
        {
            return;
        }
        
        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        // The icon lookup uses room.Level, not upgradeLevel, so the row keeps the current
        // resource's icon.
        Sprite sprite = _iconManager.Get(room.Building.GetResourceProduced(room.Level));
        specField.Enable("AT_PRODUCTION", sprite, Color.white, "AT_PRODUCTION_VALUE", currentValue, upgradeValue, currentLevel,
            maxValue, animated);
        
        _specFields.Add(specField);
    }

    private void ShowStorageStatUpgrade(RoomModel room, RoomImprovement improvement, int currentLevel,
                                        int upgradeLevel, bool animated)
    {
        float currentValue = CalculateTotalStorage(room, improvement, currentLevel);
        float upgradeValue = CalculateTotalStorage(room, improvement, upgradeLevel);
        int maxValue = (improvement != null) ? improvement.MaxLevel : room.MaxLevel;

        if (currentValue <= 0f && upgradeValue <= 0f)
        {
            return;
        }
        
        var obj = _specFieldsPool.Provide();
        var specField = obj.GetComponent<SpecField>();

        Sprite sprite = _iconManager.Get(room.Building.GetResourceProduced(room.Level));
        specField.Enable("AT_RESOURCE_CAPACITY", sprite, Color.white, "AT_RESOURCE_CAPACITY_VALUE", currentValue, upgradeValue, currentLevel,
            maxValue, animated);

        _specFields.Add(specField);
    }

    /// <summary>
    /// The per-second timer starts only while the room's building reports that it is building;
    /// otherwise it is removed, so reopening for a finished room stops the updates. Refresh runs
    /// after that choice.
    /// </summary>
    public void Show(RoomModel room, bool instant = false)
    {
        if (_uIElement != null)
        {
            _uIElement.Show(instant);
        }
        
        if (room != null && room.Building.IsBuilding)
        {
            _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(RefreshTimer);
        }
        else
        {
            _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(RefreshTimer);
        }
        
        Refresh(room);
    }

    public void Hide(bool instant = false)
    {
        if (_uIElement != null)
        {
            _uIElement.Hide(instant);
        }
    }

    /// <summary>
    /// Requests the next-level build; if that fails, nothing is redrawn. On success it redraws with
    /// animation. It then asks BuildingsController for the remaining time of that build and starts
    /// the building action on the matching room view in the base camp.
    /// </summary>
    private bool Upgrade(RoomModel room)
    {
        bool success = _roomSystem.Build(room.Id, room.Level + 1);
        if (!success)
        {
            return false;
        }

        Refresh(room, true);

        int remainingTime = _buildingsController.CalculateBuildRemainingTime(_room.Building.Id, _room.Level + 1);
        var roomView = _baseCampController.GetRoomInBaseById(_room.Id);
        roomView.StartBuildingAction(remainingTime);

        return true;
    }

    /// <summary>
    /// Builds instantly through RoomSystem, passing the room's current level, and redraws with
    /// animation only when that succeeds.
    /// </summary>
    private bool UpgradeNow(RoomModel room)
    {
        bool success = _roomSystem.BuildInstantly(room.Id, room.Level);
        if (!success)
        {
            return false;
        }

        Refresh(room, true);
        return true;
    }

    private bool Finish()
    {
        return true;
    }

    /// <summary>
    /// Completes the running build at once, updates the room's view through RoomController, then
    /// redraws the widget.
    /// </summary>
    private bool FinishNow(RoomModel room)
    {
        bool success = _roomSystem.FinishBuildInstantly(room.Id);
        if (!success)
        {
            return false;
        }
        
        var mainView = _roomsController.FindView(room);
        mainView.UpdateView(room);
        Refresh(room, true);

        return true;
    }

    /// <summary>
    /// Two checks run in turn: the builder check for this room template, then whether the cached
    /// resource amount is available. Upgrade runs only when the second check calls back, and the
    /// external callback fires only if Upgrade succeeds.
    /// </summary>
    private void OnMaterialsUpgradeConfirmed()
    {
        _resourcesController.CheckBuilder(_room.Template, () =>
        {
            _resourcesController.CheckResource(_resourceId, _resourceCost, () =>
            {
                bool success = Upgrade(_room);
                if (success && _refreshCallback != null)
                {
                    _refreshCallback();
                }
            });
        }, () =>
        {
        });
    }

    /// <summary>
    /// Charges the cached gem price. On success, UpgradeNow has already redrawn the widget before
    /// the external callback fires.
    /// </summary>
    private void OnGemsUpgradeConfirmed()
    {
        _resourcesController.CheckResource("gems", _premiumCost, () =>
        {
            bool success = UpgradeNow(_room);
            if (success && _refreshCallback != null)
            {
                _refreshCallback();
            }
        });
    }

    private void OnGemsFinishConfirmed()
    {
        // The gem price is recomputed from the remaining time at confirmation, not taken from the
        // price shown on the button.
        int remainingTime = _roomSystem.CalculateBuildRemainingTime(_room.Id, _room.Level + 1);
        var convertedCost = _buildingsController.resources.CalculateConversionToPremium("time", remainingTime); 
        _resourcesController.CheckResource("gems", convertedCost, () =>
        {
            bool success = FinishNow(_room);
            if (success && _refreshCallback != null)
            {
                _refreshCallback();
            }
        });
    }

    /// <summary>
    /// Defers an animated refresh by one frame: when run as a Unity coroutine, yield return null
    /// resumes on the next frame.
    /// </summary>
    private IEnumerator WaitAndDisableConfirmUpgradeButton()
    {
        yield return null;
        Refresh(_room, true);
    }
}
}
