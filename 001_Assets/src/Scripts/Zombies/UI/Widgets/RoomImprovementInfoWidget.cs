/*
 * Popup that describes one room improvement and offers to build or upgrade it. One Show overload
 * takes an existing improvement (upgrade mode) and the other takes only a template (create mode);
 * both then fill in the description, the action button or the reason it is unavailable, and stat
 * rows drawn from _fieldsPool. Confirming the button runs a resource check whose success callback
 * builds or upgrades through RoomSystem or the base camp view, then invokes the caller's callback.
 * While the popup is visible, a left click outside it hides it and returns the rows to the pool.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Injection;
using Zaltanix.Zombies.Utils.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    /// <summary>
    /// A Widget that also receives pointer enter and exit events, which feed the outside-click
    /// dismissal in Update.
    /// </summary>
    public class RoomImprovementInfoWidget : Widget, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField, Header("References")]
        private ObjectPool _fieldsPool;

        [SerializeField]
        private FormattedLocalizedLabel _levelNotReachedLabel;

        [SerializeField]
        private LocalizedLabel _maxLevelReachedLabel;

        [SerializeField]
        private LocalizedLabel _descriptionLabel;

        [SerializeField]
        private ConfirmablePriceButton _upgradeButton;

        [SerializeField]
        private GameObject _background;

        [Inject]
        private ResourcesController _resourcesController;

        [Inject]
        private RoomSystem _roomSystem;

        [Inject]
        private BaseCampController _baseCampController;

        [Inject]
        private IconManager _iconManager;

        [Inject]
        private IAssertionSystem _assertion;

        private RectTransform _rectTransform;

        private RoomModel _room;
        private RoomImprovement _improvement;
        private RoomImprovementStaticModel _template;
        /// <summary>
        /// After either Show, exactly one of the two mode flags is true; RefreshButtons branches on
        /// them, and _improvement is null in create mode.
        /// </summary>
        private bool _isUpgradeMode;
        private bool _isCreateMode;
        private Action _onBuiltAction;

        /// <summary>
        /// Rows currently taken from _fieldsPool; every row added here must go back through Free in
        /// CleanWidget or Hide.
        /// </summary>
        private List<SpecField> _specFields;

        /// <summary>
        /// _isVisible gates the outside-click check in Update; _isPointerInside follows the pointer
        /// enter and exit events.
        /// </summary>
        private bool _isVisible;
        private bool _isPointerInside;

        protected override void InitializeWidget()
        {
            _rectTransform = GetComponent<RectTransform>();

            // The list survives repeated initialization and is only created when missing.
            if (_specFields == null)
            {
                _specFields = new List<SpecField>();
            }

            // The pool gets its dependencies injected before its Initialize runs.
            InjectionSystem.Zenject.Inject(_fieldsPool);
            _fieldsPool.Initialize();

            // Both level messages start hidden, and RefreshButtons turns on at most one of them.
            _maxLevelReachedLabel.gameObject.SetActive(false);
            _levelNotReachedLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// CleanWidget returns rows to the pool without hiding anything, whereas Hide also
        /// deactivates the object and cleans the button.
        /// </summary>
        protected override void CleanWidget()
        {
            foreach (SpecField specField in _specFields)
            {
                // Each row goes back to the pool before the list is cleared, so the next Show can
                // reuse it.
                _fieldsPool.Free(specField.gameObject);
            }

            _specFields.Clear();
        }

        public void Show(RoomModel room, RoomImprovement improvement, Action onBuiltAction = null)
        {
            Clean();
            _background.SetActive(true);

            _isUpgradeMode = true;
            _isCreateMode = false;

            // Template, improvement and room are stored before the refresh calls, which read them
            // through these fields.
            _template = improvement.Template;
            _improvement = improvement;
            _room = room;

            _onBuiltAction = onBuiltAction;

            // Description
            RefreshDescription(improvement.Description);

            // Buttons
            RefreshButtons(improvement.UpgradeResource, improvement.UpgradeCost);

            // Refresh specification stats
            if (CanBeUpgraded(room, improvement))
            {
                // When the improvement can be upgraded, each row compares the current level with
                // Level + 1; otherwise (at max level, or the room is too low) only the current
                // level's values are shown.
                RefreshStats(improvement.Template, improvement.Level, improvement.Level + 1);
            }
            else
            {
                RefreshStats(improvement.Template, improvement.Level);
            }

            // Set last, once all content is built; from here Update starts watching for outside
            // clicks.
            _isVisible = true;
        }

        public void Show(RoomModel room, RoomImprovementStaticModel template, Action onBuiltAction = null)
        {
            Clean();
            _background.SetActive(true);

            _isUpgradeMode = false;
            _isCreateMode = true;

            // No improvement exists yet in create mode, so cost, description and stats all come
            // from the template, using its first level (index 0).
            _template = template;
            _improvement = null;
            _room = room;

            _onBuiltAction = onBuiltAction;

            // Description
            RefreshDescription(template.description);

            // Buttons
            RefreshButtons(template.build_resource[0], template.build_cost[0]);

            // Refresh specification stats
            RefreshStats(template, 0);

            _isVisible = true;
        }

        public void Hide()
        {
            // Each guard reports a missing reference through the assertion system, and when one is
            // reported as null, Hide stops before anything is changed.
            if (_assertion.IsEqual(null, _upgradeButton, "Missing upgrade button reference")) return;
            if (_assertion.IsEqual(null, _background, "Missing background reference")) return;
            if (_assertion.IsEqual(null, _specFields, "Missing spec fields list")) return;

            _upgradeButton.Clean();
            _background.SetActive(false);
            // Deactivating the whole object also stops Unity from calling Update, so the
            // outside-click check ends with it.
            gameObject.SetActive(false);

            foreach (SpecField specField in _specFields)
            {
                // Null entries are reported and skipped rather than freed.
                if (_assertion.IsEqual(null, specField, "Missing spec field reference")) continue;

                _fieldsPool.Free(specField.gameObject);
            }

            _specFields.Clear();

            _isVisible = false;
        }

        private void RefreshDescription(string descriptionKey)
        {
            // A null or empty key hides the description label instead of localizing nothing.
            if (string.IsNullOrEmpty(descriptionKey))
            {
                _descriptionLabel.gameObject.SetActive(false);

                return;
            }

            _descriptionLabel.gameObject.SetActive(true);
            _descriptionLabel.key = descriptionKey;
            _descriptionLabel.Localize();
        }

        /// <summary>
        /// The button callbacks below capture resource and amount, so the cost checked on confirm
        /// is the one shown now.
        /// </summary>
        private void RefreshButtons(string resource, int amount)
        {
            if (_isCreateMode)
            {
                if (CanBeCreated(_room, _template))
                {
                    _maxLevelReachedLabel.gameObject.SetActive(false);
                    _levelNotReachedLabel.gameObject.SetActive(false);
                    _upgradeButton.gameObject.SetActive(true);
                    _upgradeButton.Initialize();
                    // On click, the button callback asks ResourcesController to check the amount,
                    // and only its success callback creates the improvement and then notifies the
                    // caller.
                    _upgradeButton.ShowResourceCost(amount, resource, "UI_CREATE", () =>
                    {
                        _resourcesController.CheckResource(resource, amount, successCallback: () =>
                        {
                            Create();
                            // The caller's callback runs after Create returns; for improvements
                            // placed through build mode, that means it fires once build mode is
                            // entered, not after placement.
                            _onBuiltAction?.Invoke();
                        });
                    });
                }
                else
                {
                    _upgradeButton.gameObject.SetActive(false);
                    _maxLevelReachedLabel.gameObject.SetActive(false);
                    _levelNotReachedLabel.gameObject.SetActive(true);

                    string localizedRoom = LocalizationSystem.Localize(_room.Template.id.ToUpper(),
                        LocalizationSystem.ECategory.Rooms);
                    // room_level_required counts from zero while the label counts from one, so a
                    // requirement of 2 reads as level 3.
                    int requiredLevel = _template.room_level_required[0] + 1;
                    _levelNotReachedLabel.Localize(localizedRoom, requiredLevel);
                }
            }
            else if (_isUpgradeMode)
            {
                if (CanBeUpgraded(_room, _improvement))
                {
                    _levelNotReachedLabel.gameObject.SetActive(false);
                    _maxLevelReachedLabel.gameObject.SetActive(false);
                    _upgradeButton.gameObject.SetActive(true);
                    _upgradeButton.Initialize();
                    // Same confirm-then-check flow as creation, but the label key is UI_IMPROVE
                    // and success upgrades the existing improvement.
                    _upgradeButton.ShowResourceCost(amount, resource, "UI_IMPROVE", () =>
                    {
                        _resourcesController.CheckResource(resource, amount, successCallback: () =>
                        {
                            Upgrade();
                            _onBuiltAction?.Invoke();
                        });
                    });
                }
                else
                {
                    _upgradeButton.gameObject.SetActive(false);

                    // Not upgradable has two causes: at or past MaxLevel, the max-level label is
                    // shown; otherwise the room is below UpgradeRoomLevelRequired and the
                    // requirement is shown, again plus one.
                    if (HasReachedMaxLevel(_room, _improvement))
                    {
                        _levelNotReachedLabel.gameObject.SetActive(false);
                        _maxLevelReachedLabel.gameObject.SetActive(true);
                    }
                    else
                    {
                        _maxLevelReachedLabel.gameObject.SetActive(false);
                        _levelNotReachedLabel.gameObject.SetActive(true);

                        string localizedRoom = LocalizationSystem.Localize(_room.Template.id.ToUpper(),
                            LocalizationSystem.ECategory.Rooms);
                        int requiredLevel = _improvement.UpgradeRoomLevelRequired + 1;
                        _levelNotReachedLabel.Localize(localizedRoom, requiredLevel);
                    }

                }
            }
        }

        private void RefreshStats(RoomImprovementStaticModel template, int level)
        {
            ShowHealthStat(template, level);
            ShowDamageStat(template, level);
            ShowAttackSpeedStat(template, level);
            ShowAttackRangeStat(template, level);
        }

        /// <summary>
        /// Each stat adds at most one row, and a stat that is zero in both compared levels adds
        /// none, so the number of rows varies per template.
        /// </summary>
        private void RefreshStats(RoomImprovementStaticModel template, int level, int levelToCompare)
        {
            ShowComparisonHealthStat(template, level, levelToCompare);
            ShowComparisonDamageStat(template, level, levelToCompare);
            ShowComparisonAttackSpeedStat(template, level, levelToCompare);
            ShowComparisonAttackRangeStat(template, level, levelToCompare);
        }

        private void ShowComparisonHealthStat(RoomImprovementStaticModel template, int currentLevel, int nextLevel)
        {
            int currentValue = template.hp[currentLevel];
            int nextValue = template.hp[nextLevel];
            // The last valid level index of the stat array, passed with currentLevel so the row
            // can place the level in the full range; five entries give 4.
            int maxValue = template.hp.Length - 1;

            if (currentValue == 0 && nextValue == 0)
            {
                return;
            }

            GameObject instance = _fieldsPool.Provide();
            SpecField specField = instance.GetComponent<SpecField>();

            // Rows look up their icons by name from IconManager; attack speed uses the
            // DamagePerSecond icon with the AT_ATTACK_DURATION keys.
            Sprite icon = _iconManager.Get("Health");
            specField.Enable("AT_HP", icon, Color.white, "AT_HP_VALUE", currentValue, nextValue, currentLevel, maxValue);
            _specFields.Add(specField);
        }

        private void ShowComparisonDamageStat(RoomImprovementStaticModel template, int currentLevel, int nextLevel)
        {
            int currentValue = template.damage[currentLevel];
            int nextValue = template.damage[nextLevel];
            int maxValue = template.damage.Length - 1;

            if (currentValue == 0 && nextValue == 0)
            {
                return;
            }

            GameObject instance = _fieldsPool.Provide();
            SpecField specField = instance.GetComponent<SpecField>();

            Sprite icon = _iconManager.Get("Damage");
            specField.Enable("AT_DAMAGE", icon, Color.white, "AT_DAMAGE_VALUE", currentValue, nextValue, currentLevel, maxValue);
            _specFields.Add(specField);
        }

        private void ShowComparisonAttackSpeedStat(RoomImprovementStaticModel template, int currentLevel, int nextLevel)
        {
            float currentValue = template.attack_speed[currentLevel];
            float nextValue = template.attack_speed[nextLevel];
            int maxValue = template.attack_speed.Length - 1;

            // Abs(x) <= 0 holds only when x is zero, so this row is skipped only when both speeds
            // are zero.
            if (Mathf.Abs(currentValue) <= 0 && Mathf.Abs(nextValue) <= 0)
            {
                return;
            }

            GameObject instance = _fieldsPool.Provide();
            SpecField specField = instance.GetComponent<SpecField>();

            Sprite icon = _iconManager.Get("DamagePerSecond");
            specField.Enable("AT_ATTACK_DURATION", icon, Color.white, "AT_ATTACK_DURATION_VALUE", currentValue, nextValue, currentLevel, maxValue);
            _specFields.Add(specField);
        }

        private void ShowComparisonAttackRangeStat(RoomImprovementStaticModel template, int currentLevel, int nextLevel)
        {
            float currentValue = template.range_attack[currentLevel];
            float nextValue = template.range_attack[nextLevel];
            int maxValue = template.range_attack.Length - 1;

            // Unlike the health and damage rows, range rows are skipped when both values are zero
            // or negative.
            if (currentValue <= 0 && nextValue <= 0)
            {
                return;
            }

            GameObject instance = _fieldsPool.Provide();
            SpecField specField = instance.GetComponent<SpecField>();

            Sprite icon = _iconManager.Get("AttackRange");
            specField.Enable("AT_RANGE", icon, Color.white, "AT_RANGE_VALUE", currentValue, nextValue, currentLevel, maxValue);
            _specFields.Add(specField);
        }

        private void ShowHealthStat(RoomImprovementStaticModel template, int level)
        {
            int value = template.hp[level];

            // Health and damage rows are skipped only for exactly 0, while the attack speed and
            // range rows below skip any value at or below 0.
            if (value == 0)
            {
                return;
            }

            GameObject instance = _fieldsPool.Provide();
            SpecField specField = instance.GetComponent<SpecField>();

            Sprite icon = _iconManager.Get("Health");
            specField.Enable("AT_HP", icon, Color.white, "AT_HP_VALUE", value, false);
            _specFields.Add(specField);
        }

        private void ShowDamageStat(RoomImprovementStaticModel template, int level)
        {
            int value = template.damage[level];

            if (value == 0)
            {
                return;
            }

            GameObject instance = _fieldsPool.Provide();
            SpecField specField = instance.GetComponent<SpecField>();

            Sprite icon = _iconManager.Get("Damage");
            specField.Enable("AT_DAMAGE", icon, Color.white, "AT_DAMAGE_VALUE", value, false);
            _specFields.Add(specField);
        }

        private void ShowAttackSpeedStat(RoomImprovementStaticModel template, int level)
        {
            float value = template.attack_speed[level];

            if (value <= 0)
            {
                return;
            }

            GameObject instance = _fieldsPool.Provide();
            SpecField specField = instance.GetComponent<SpecField>();

            Sprite icon = _iconManager.Get("DamagePerSecond");
            specField.Enable("AT_ATTACK_DURATION", icon, Color.white, "AT_ATTACK_DURATION_VALUE", value, false);
            _specFields.Add(specField);
        }

        private void ShowAttackRangeStat(RoomImprovementStaticModel template, int level)
        {
            float value = template.range_attack[level];

            if (value <= 0)
            {
                return;
            }

            GameObject instance = _fieldsPool.Provide();
            SpecField specField = instance.GetComponent<SpecField>();

            Sprite icon = _iconManager.Get("AttackRange");
            specField.Enable("AT_RANGE", icon, Color.white, "AT_RANGE_VALUE", value, false);
            _specFields.Add(specField);
        }

        private bool HasReachedMaxLevel(RoomModel room, RoomImprovement improvement)
        {
            int improvementLevel = improvement.Level;
            int improvementMaxLevel = improvement.MaxLevel;

            // Using >= means a level above MaxLevel also counts as maxed; Level 4 with MaxLevel 4
            // returns true.
            return improvementLevel >= improvementMaxLevel;
        }

        private bool CanBeUpgraded(RoomModel room, RoomImprovement improvement)
        {
            if (HasReachedMaxLevel(room, improvement))
            {
                return false;
            }

            // An upgrade needs both a free level and a high enough room; room level 1 with a
            // requirement of 2 blocks it.
            if (room.Level < improvement.UpgradeRoomLevelRequired)
            {
                return false;
            }

            return true;
        }

        private bool CanBeCreated(RoomModel room, RoomImprovementStaticModel improvementTemplate)
        {
            // Creation only checks the first level's requirement, the same comparison that decides
            // the lock icon in RoomImprovementWidgetView.
            if (room.Level < improvementTemplate.room_level_required[0])
            {
                return false;
            }

            return true;
        }

        private void Create()
        {
            // A position text that converts to None means automatic placement: a placeholder is
            // created for the template id, then CreateImprovement receives the room's index for
            // that id, coordinates -1 and orientation None. Any other position leads to the base
            // camp's build mode instead.
            RoomImprovement.EPosition position = _template.position.ToEnum(RoomImprovement.EPosition.None);
            if (RoomImprovement.EPosition.None == position)
            {
                // Find the place to create the improvement
                int improvementIndex = _room.IndexOfImprovement(_template.id);

                // Create the improvement placeholder
                RoomImprovement placeholder = _roomSystem.CreateImprovementPlaceholder(_room.Id, _template.id);

                // Create the improvement
                bool created = _roomSystem.CreateImprovement(
                    roomId: _room.Id,
                    improvementId: placeholder.Id,
                    index: improvementIndex,
                    x: -1,
                    y: -1,
                    orientation: RoomImprovement.EOrientation.None);
            }
            else
            {
                // On this branch the widget creates nothing itself; placement continues in the
                // base camp view's build mode.
                _baseCampController.View.EnterRoomImprovementsBuildMode(_room, _template.id);
            }
        }

        private void Upgrade()
        {
            // Reached only through the confirmed, resource-checked button path.
            _roomSystem.UpgradeImprovement(_room.Id, _improvement.Id);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isPointerInside = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isPointerInside = false;
        }

        public void Update()
        {
            // Input is checked only while the popup is shown, so clicks do nothing once it is
            // hidden.
            if (_isVisible)
            {
                ProcessInput();
            }
        }

        private void ProcessInput()
        {
            // A left press, in the frame it goes down and with IsPointerInside false, hides the
            // widget.
            if (!Input.GetMouseButtonDown(0)) return;

            if (!IsPointerInside)
            {
                Hide();
            }
        }
    }
}
