/*
 * Drives one character slot in a UI list: it shows either a character template, with or without a
 * Character instance (portrait, localized name, level, rarity frame), or an empty slot that can be
 * locked behind a level. Show only records the model's template, and the visuals are drawn by
 * Enable, which must be called afterwards. Enable ends with RefreshStatus, which decides from the
 * status flags and the assigned room whether the slot counts as selected, and RefreshInteractable
 * later reads that flag. Clicks go to a callback set by the owner, and Select, Deselect and
 * DeselectNow animate or reset a set of background images against their starting rotations.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Particles;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Widgets;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static Zaltanix.Zombies.Utils.Localization.LocalizationSystem;

namespace Zaltanix.Zombies.Views.Characters
{
    public class CharacterWidgetView : View<Character>
    {
        public RoomModel Room { get; private set; }
        public CharacterStaticModel StaticModel { get; private set; }
        /// <summary>
        /// Looked up with GetComponent on every read.
        /// </summary>
        public Image AvailableFrame { get => _emptyModeButtonFrame.GetComponent<Image>(); }
        public Image UsedFrame { get => _characterNameFrame; }
        [SerializeField] private LocalizedLabel _characterName = null;
        [SerializeField] private Image _characterNameFrame = null;
        [SerializeField] private TextMeshProUGUI _characterLevel = null;
        [SerializeField] private GameObject _characterLevelWidget = null;
        [SerializeField] private GameObject _statusWidget = null;
        [SerializeField] private Image _statusIcon = null;
        [SerializeField] private Image _portrait = null;
        [SerializeField] private Image _frame = null;
        [SerializeField] private GameObject _characterModeContainer = null;
        [SerializeField] private GameObject _emptyModeContainer = null;
        [SerializeField] private Color _selectedColor;
        [SerializeField] private Color _upgradeableColor;
        [SerializeField] private Sprite _selectedIcon = null;
        [SerializeField] private Sprite _occupiedIcon = null;
        [SerializeField] private CanvasGroup _canvasGroup = null;
        [SerializeField] private Button _button = null;
        [SerializeField] private GameObject _newWidgetObject = null;
        [SerializeField] private LevelProgressWidget _levelProgressWidget = null;
        [SerializeField] private Image[] _selectedBackgroundImages = null;
        [SerializeField] private Color grayColor;
        [SerializeField] private Image[] _emptyModeSprites = null;
        [SerializeField] private GameObject _emptyModeButtonFrame = null;
        [SerializeField] private GameObject _lockedSlotWidget = null;
        [SerializeField] private TextMeshProUGUI _lockedLevelLabel = null;
        [SerializeField] private GameObject _leaderIconObject = null;
        [SerializeField] private Color _leaderColor;
        [SerializeField] private Color _disabledNameColor;
        [SerializeField] private GameObject _itemReadyToImprove = null;

        [Inject(Id = "ui_fx")] private PoolByType _uiFx = null;
        [Inject] private IAssetProvider _assetProvider = null;
        [Inject] private UIController _uiController = null;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel = null;
        [Inject] private IconManager _iconManager = null;
        [Inject] private IColorLibrary _colorLibrary = null;
        [Inject] private ItemSystem _itemSystem = null;

        /// <summary>
        /// Set by Lock and cleared by Unlock; while true OnButtonClick ignores clicks.
        /// </summary>
        private bool _lock = false;
        private OnClicked _clickCallback = null;
        /// <summary>
        /// Turned on by EnableStatus; only while it is true can RefreshStatus treat the slot as
        /// selected.
        /// </summary>
        private bool _shouldShowStatus = false;
        private bool _shouldShowStatusIcon = false;
        /// <summary>
        /// Result of the last RefreshStatus, read by RefreshInteractable; it stays false until
        /// RefreshStatus has run.
        /// </summary>
        private bool _isSelected = false;

        private const float SELECTED_FADE_ANIMATION_DURATION = 0.25f;
        private const float SELECTED_ROTATION_ANIMATION_DURATION = 0.5f;

        /// <summary>
        /// Starting local Euler angles of each selected-background image, filled once by
        /// InitializeVariables; Select and Deselect index into it, so Enable or DeselectNow must
        /// have run before either of them.
        /// </summary>
        private Vector3[] _initialSelectBackgroundRotations = null;

        /// <summary>
        /// Drops the room, template, click callback and portrait sprite when the widget is
        /// disabled, so a reused widget needs SetRoom, Show or SetStaticModel, and SetClickCallback
        /// again before Enable.
        /// </summary>
        private void OnDisable()
        {
            Room = null;
            StaticModel = null;
            _clickCallback = null;

            if (_portrait != null)
            {
                _portrait.sprite = null;
            }
        }

        /// <summary>
        /// Only stores the model's template, cast to CharacterStaticModel, or null for an empty
        /// slot; nothing on screen changes until Enable runs.
        /// </summary>
        protected override void Show(Character model)
        {
            if (model != null)
            {
                SetStaticModel((CharacterStaticModel) model.Template);
            }
            else
            {
                SetStaticModel(null);
            }
        }

        /// <summary>
        /// Selected needs EnableStatus, a Model, and Model.AssignedRoom equal to Room; both can be
        /// null, so an unassigned character in a widget with no room also counts as selected.
        /// Otherwise the frame gets the upgrade colour when the level progress widget is active and
        /// Fragments has reached FragmentsRequired (10 of 10 qualifies), white for other characters
        /// and gray for an empty slot. The occupied icon appears only for a character assigned to
        /// some room.
        /// </summary>
        public void RefreshStatus()
        {
            if (_shouldShowStatus &&
                Model != null &&
                Model.AssignedRoom == Room)
            {
                _isSelected = true;
                _frame.color = _selectedColor;
                SetStatusIcon(_selectedIcon);
            }
            else
            {
                _isSelected = false;
                Color frameColor;

                if (Model != null)
                {
                    if (_levelProgressWidget.isActiveAndEnabled && Model.Fragments >= Model.FragmentsRequired) frameColor = _upgradeableColor;
                    else frameColor = Color.white;
                }
                else
                {
                    frameColor = grayColor;
                }
                _frame.color = frameColor;

                if (Model != null && Model.AssignedRoom != null)
                {
                    SetStatusIcon(_occupiedIcon);
                }
                else
                {
                    _statusWidget.SetActive(false);
                }
            }
        }

        private void SetStatusIcon(Sprite sprite)
        {
            // The icon widget shows only after EnableStatusIcon or EnableStatus; otherwise it is
            // hidden whatever sprite is passed.
            if (_shouldShowStatusIcon)
            {
                _statusWidget.SetActive(true);
                _statusIcon.sprite = sprite;
            }
            else
            {
                _statusWidget.SetActive(false);
            }
        }

        public void SetRoom(RoomModel newRoom)
        {
            Room = newRoom;
        }

        public void SetStaticModel(CharacterStaticModel staticModel)
        {
            StaticModel = staticModel;
        }

        /// <summary>
        /// Captures the starting rotations on the first call only, so a rotation left mid-tween by
        /// Select or Deselect is never recorded as the new start.
        /// </summary>
        private void InitializeVariables()
        {
            if (_initialSelectBackgroundRotations == null)
            {
                _initialSelectBackgroundRotations = new Vector3[_selectedBackgroundImages.Length];
                for (int i = 0; i < _selectedBackgroundImages.Length; i++)
                {
                    Transform imageTransform = _selectedBackgroundImages[i].transform;
                    _initialSelectBackgroundRotations[i] = imageTransform.localEulerAngles;
                }
            }
        }

        /// <summary>
        /// A template with a Character shows the level, the leader badge and a frame colour looked
        /// up by rarity; a template without one shows a gray frame, the disabled name colour and
        /// the gray portrait material. With no template the empty container is shown and the level
        /// progress widget is switched off.
        /// </summary>
        public void Enable()
        {
            InitializeVariables();

            if(StaticModel != null)
            {
                _characterModeContainer.SetActive(true);
                _emptyModeContainer.SetActive(false);

                _characterName.key = StaticModel.name;
                _characterName.category = ECategory.Characters;
                _characterName.Localize();

                _newWidgetObject.SetActive(false);
                _itemReadyToImprove.SetActive(false);

                // The sprite is loaded by resource name: the fixed characters folder followed by
                // the template's icon name.
                string iconPath = string.Concat("Zaltanix/Zombies/Sprites/Characters/", StaticModel.icon);

                Color charFrameColor;
                Color charNameColor;
                Material charPortraitMat;

                if (Model != null)
                {
                    _characterLevelWidget.SetActive(true);
                    // The model's level is zero-based: Level 0 is shown as 1.
                    _characterLevel.text = (Model.Level + 1).ToString();
                    if(Model.IsLeader)
                    {
                        _leaderIconObject.SetActive(true);

                    }
                    else
                    {
                        _leaderIconObject.SetActive(false);
                    }

                    // The rarity value is cast to ERarity and its name is the key into the colour
                    // library.
                    charFrameColor = _colorLibrary.GetAssociatedColor(((ERarity)StaticModel.rarity).ToString());
                    charNameColor = Color.white;
                    // A null material puts the portrait back on Unity's default UI material,
                    // undoing the gray material used for a template without a Character.
                    charPortraitMat = null;
                }
                else
                {
                    _characterLevelWidget.SetActive(false);
                    _leaderIconObject.SetActive(false);
                    charFrameColor = grayColor;
                    charNameColor = _disabledNameColor;
                    charPortraitMat = _uiController.grayMaterial;
                }

                _frame.color = charFrameColor;
                _characterNameFrame.color = charFrameColor;
                _characterName.Color = charNameColor;

                _portrait.material = charPortraitMat;
                _portrait.sprite = _assetProvider.ProvideResourceByName<Sprite>(iconPath);

                // Runs after the colours above are set; RefreshStatus assigns _frame.color in
                // every branch, so its choice is what the frame ends up showing.
                RefreshStatus();
            }
            else
            {
                _characterModeContainer.SetActive(false);
                _emptyModeContainer.SetActive(true);

                _newWidgetObject.SetActive(false);
                _itemReadyToImprove.SetActive(false);

                DisableLevelProgressWidget();
            }
        }

        /// <summary>
        /// EnableStatus also enables the icon, and DisableStatus also disables it; the icon-only
        /// methods leave the selection check unchanged.
        /// </summary>
        public void EnableStatus()
        {
            _shouldShowStatus = true;
            EnableStatusIcon();
        }

        public void EnableStatusIcon()
        {
            _shouldShowStatusIcon = true;
        }

        public void DisableStatus()
        {
            _shouldShowStatus = false;
            DisableStatusIcon();
        }

        public void DisableStatusIcon()
        {
            _shouldShowStatusIcon = false;
        }

        public void EnableInteractable()
        {
            _button.interactable = true;
            _canvasGroup.alpha = 1;
        }

        /// <summary>
        /// Depends on _isSelected from the latest RefreshStatus: a selected slot stays clickable at
        /// full opacity, any other is disabled and drawn at 75% opacity.
        /// </summary>
        public void RefreshInteractable()
        {
            if (_isSelected)
            {
                EnableInteractable();
            }
            else
            {
                _button.interactable = false;
                _canvasGroup.alpha = 0.75f;
            }
        }

        public void SetClickCallback(OnClicked clickCallback)
        {
            _clickCallback = clickCallback;
        }

        /// <summary>
        /// Passes this widget to the owner's callback; a locked slot ignores the click, and with no
        /// callback set the click does nothing.
        /// </summary>
        public void OnButtonClick()
        {
            if (_lock)
            {
                return;
            }

            // Prevents the user from changing the assignation if the room is still building
            if (Room != null &&
                Room.Building.IsBuilding &&
                Room.Type == RoomModel.EType.Production)
            {
                return;
            }

            if (_clickCallback != null)
            {
                _clickCallback(this);
            }
        }

        /// <summary>
        /// Takes a SelectedCharacter particle from the ui_fx pool, centres it on this widget at
        /// unit scale and gives it the pool it came from before playing it.
        /// </summary>
        public void ShowSelectedFx()
        {
            ObjectPool pool = _uiFx.FindPool("SelectedCharacter");
            OneShotParticle effect = pool.Provide().GetComponent<OneShotParticle>();
            effect.transform.SetParent(transform);
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector3.zero;
            effect.pool = pool;
            effect.Play();
        }

        public void EnableLevelProgressWidget()
        {
            _levelProgressWidget.EnableLevelProgressWidget(Model);
        }

        public void DisableLevelProgressWidget()
        {
            _levelProgressWidget.DisableLevelProgressWidget();
        }

        public void EnableNewWidget()
        {
            _newWidgetObject.SetActive(true);
        }

        /// <summary>
        /// The marker appears only when the character has an equipped item and the counted
        /// fragments strictly exceed LevelUpItemAmount: with an amount of 10, 10 fragments keep it
        /// hidden and 11 show it.
        /// </summary>
        public void RefreshItemReadyToImprove()
        {
            Item equippedItem = _itemSystem.FindEquippedItem(Model);
            int fragmentsQuantity = _itemSystem.CalculateFragmentsQuantity(equippedItem);

            if(equippedItem != null && fragmentsQuantity > equippedItem.LevelUpItemAmount)
            {
                _itemReadyToImprove.SetActive(true);
            }
            else
            {
                _itemReadyToImprove.SetActive(false);
            }
        }

        public void DisableItemReadyToImprove()
        {
            _itemReadyToImprove.SetActive(false);
        }

        public void DisableNewWidget()
        {
            _newWidgetObject.SetActive(false);
        }

        /// <summary>
        /// Fades each background image in and rotates it to the mirror of its starting z angle, so
        /// a start of 30 degrees targets 330. Deselect fades them out and rotates them back but
        /// leaves the objects active.
        /// </summary>
        public void Select()
        {
            for (int i = 0; i < _selectedBackgroundImages.Length; i++)
            {
                Image image = _selectedBackgroundImages[i];
                image.gameObject.SetActive(true);
                image.DOFade(1, SELECTED_FADE_ANIMATION_DURATION);
                Transform imageTransform = image.transform;
                Vector3 rotationVector = _initialSelectBackgroundRotations[i];
                rotationVector.z = 360 - rotationVector.z;
                imageTransform.DOLocalRotate(rotationVector, SELECTED_ROTATION_ANIMATION_DURATION);
            }
        }

        public void Deselect()
        {
            for (int i = 0; i < _selectedBackgroundImages.Length; i++)
            {
                Image image = _selectedBackgroundImages[i];
                image.gameObject.SetActive(true);
                image.DOFade(0, SELECTED_FADE_ANIMATION_DURATION);
                Transform imageTransform = image.transform;
                imageTransform.DOLocalRotate(_initialSelectBackgroundRotations[i], SELECTED_ROTATION_ANIMATION_DURATION);
            }
        }

        /// <summary>
        /// Resets without tweens: alpha goes straight to 0, the start rotation is restored and each
        /// object is deactivated; it also captures the start rotations if Enable has not done so
        /// yet.
        /// </summary>
        public void DeselectNow()
        {
            InitializeVariables();

            for (int i = 0; i < _selectedBackgroundImages.Length; i++)
            {
                Image image = _selectedBackgroundImages[i];
                image.gameObject.SetActive(false);
                Color imageColor = image.color;
                imageColor.a = 0;
                image.color = imageColor;
                image.transform.localEulerAngles = _initialSelectBackgroundRotations[i];
            }
        }

        public void ShowAsLeaderSlot()
        {
            SetEmptyModeColor(_leaderColor);
        }

        public void ShowAsNormalSlot()
        {
            SetEmptyModeColor(Color.white);
        }

        /// <summary>
        /// Tints every empty-slot image; the leader colour for a leader slot and white for a normal
        /// one.
        /// </summary>
        private void SetEmptyModeColor(Color color)
        {
            for (int i = 0; i < _emptyModeSprites.Length; i++)
            {
                Image sprite = _emptyModeSprites[i];
                sprite.color = color;
            }
        }

        /// <summary>
        /// Displayed levels are one above the stored value, so levelRequired 4 appears as 5 in the
        /// localized message. The empty-slot button frame is hidden and the locked widget shown in
        /// its place.
        /// </summary>
        public void Lock(int levelRequired)
        {
            _lock = true;
            _lockedLevelLabel.text = string.Format(Localize("UI_CHARACTER_WIDGET_VIEW_LOCKED_LEVEL", ECategory.UI), (levelRequired + 1).ToString());
            _emptyModeButtonFrame.SetActive(false);
            _lockedSlotWidget.SetActive(true);
        }

        /// <summary>
        /// Makes the empty-slot frame the button's target graphic, so the button's visual
        /// transitions act on that image.
        /// </summary>
        public void Unlock()
        {
            _lock = false;
            _emptyModeButtonFrame.SetActive(true);
            _lockedSlotWidget.SetActive(false);
            _button.targetGraphic = AvailableFrame;
        }

        /// <summary>
        /// Signature for SetClickCallback; the callback receives the widget that was clicked.
        /// </summary>
        public delegate void OnClicked(CharacterWidgetView widgetView);
    }
}
