/*
 * Fills and drives a character details panel. Show reads CharacterStaticModel for the name, role,
 * rarity colour, skill and stats; it uses the owned Character when there is one and the template
 * alone otherwise. The progress and inventory widgets report upgrade steps through callbacks wired
 * in Show. Waiting for confirmation previews stats at the next level, cancelling reverts to the
 * current level, and confirming locks the other widget's upgrade button for 1.5 seconds before the
 * level-up cue plays and each changed stat animates. SetCharacter or SetCharacterStaticModel must
 * be called before Show, which dereferences the static model.
 */
using Zaltanix.Assets.Zaltanix.Zombies.Utils.Behaviours.Images;
using Zaltanix.Core.Game;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Base.Entities;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Widgets.Characters;
using Zaltanix.Zombies.UI.Widgets.Items;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.ui;
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using Color = UnityEngine.Color;
using Object = System.Object;

namespace Zaltanix.Zombies.UI.Widgets
{
public class CharacterInfoWidget : MonoBehaviour
{
    [Header("Parameters")]
    [SerializeField] private float _delayBetweenStats = 0.7f;
    /// <summary>
    /// Audio key of the level-up cue; when it is empty, PlayLevelUpMusic does nothing.
    /// </summary>
    [SerializeField] private string _musicOnLevelUp;
    
    [Header("References")]
    [SerializeField] private DoozyUI.UIElement _uiElement;
    /// <summary>
    /// Every frame in this array is initialized and painted with the rarity colour in Show.
    /// </summary>
    [SerializeField] private ColorableImage[] colorableFrames;
    [SerializeField] private TextMeshProUGUI _characterNameLabel;
    [SerializeField] private TextMeshProUGUI _rarityLabel;
    [SerializeField] private TextMeshProUGUI _roleLabel;
    [SerializeField] private TextMeshProUGUI _gameTipLabel;
    [SerializeField] private GameObject _skillWidget;
    [SerializeField] private TextMeshProUGUI _skillNameLabel;
    [SerializeField] private Image _skillIcon;
    [SerializeField] private TextMeshProUGUI _skillDescriptionLabel;
    [SerializeField] private TextMeshProUGUI _characterDescriptionLabel;
    [SerializeField] private Button _arButton;
    [SerializeField] private TextMeshProUGUI _levelLabel;
    [SerializeField] private CharacterProgressWidget _progressWidget;
    [SerializeField] private InventoryWidget _inventoryWidget;

    [SerializeField] private StatWidget _healthStat;
    [SerializeField] private StatWidget _damageStat;
    [SerializeField] private StatWidget _attackSpeedStat;
    [SerializeField] private StatWidget _movementSpeedStat;
    [SerializeField] private StatWidget _attackRangeStat;
    [SerializeField] private StatWidget _productionStat;
    [SerializeField] private StatWidget _damagePerSecondStat;
    [SerializeField] private StatWidget _abilityPowerStat;

    /// <summary>
    /// Released by FreeResources on both Hide and HideNow.
    /// </summary>
    private OnGetMoreCharacters _getMoreCallback;
    /// <summary>
    /// Invoked at the end of Hide, but not by HideNow.
    /// </summary>
    private OnCharacterUpgrade _refreshCharacterCallback;

    public Character Character { get; private set; }
    /// <summary>
    /// The initial item found for the static model in Show; null when there is none, in which case
    /// the item level counts as 0.
    /// </summary>
    public Item Item { get; private set; }

    public CharacterStaticModel CharacterStaticModel { get; private set; }

    public delegate void OnGetMoreCharacters();
    public delegate void OnCharacterUpgrade();

    [Inject] private IAssetProvider _assetProvider;
    [Inject] private MenuProvider _menuProvider;
    [Inject] private IWarehouse<Skill> _skillWarehouse;

    [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;

    [Inject] private IconManager _iconManager;
    [Inject] private CharacterSystem _characterSystem;
    [Inject] private ResourcesController _resourcesController;
    [Inject] private OneShotFXSystem _oneShotFxSystem;

    [Inject(Id = "mainCamera")] private CameraBoxedZoom _mainCamera;

    [Inject] private ZenjectSceneLoader _sceneLoader;

    [Inject] private UIController _uiController;
    [Inject] private CharactersController _charactersController;

    /// <summary>
    /// Optional binding: it stays null when no AR engine is bound, and the AR button is then
    /// hidden.
    /// </summary>
    [InjectOptional] private zaltanix.ar.IAREngine _arEngine;

    [Inject]
    private AudioSystem _audioSystem;

    public void SetGetMoreFragmentsCallback(OnGetMoreCharacters getMoreCallback)
    {
        _getMoreCallback = getMoreCallback;
    }

    public void SetRefreshCharacterCallback(OnCharacterUpgrade refreshCharacterCallback)
    {
        _refreshCharacterCallback = refreshCharacterCallback;
    }

    /// <summary>
    /// The static model is taken from the character's template by a cast, so the template must be a
    /// CharacterStaticModel; passing null clears both.
    /// </summary>
    public void SetCharacter(Character character)
    {
        Character = character;
        if (Character != null)
        {
            SetCharacterStaticModel((CharacterStaticModel)Character.Template);
        }
        else
        {
            SetCharacterStaticModel(null);
        }
    }

    public void SetCharacterStaticModel(CharacterStaticModel characterStaticModel)
    {
        this.CharacterStaticModel = characterStaticModel;
    }

    [Inject] private IColorLibrary _colorLibrary;
    [Inject] private CharacterCamera _characterCamera;

    [Inject] private ItemSystem _itemSystem;

    public void Show()
    {
        _uiElement.Show(false);

        // Rarity is stored as a number and cast to ERarity, so the label key is CH_RARITY_
        // followed by the enum name.
        ERarity rarity = (ERarity) CharacterStaticModel.rarity;

        // Every text key in this block is looked up in the Characters category.
        _characterNameLabel.text = LocalizationSystem.Localize(CharacterStaticModel.name, LocalizationSystem.ECategory.Characters);
        _rarityLabel.text = LocalizationSystem.Localize("CH_RARITY_" + rarity, LocalizationSystem.ECategory.Characters);
        _roleLabel.text = LocalizationSystem.Localize("CH_ROLE_" + CharacterStaticModel.role, LocalizationSystem.ECategory.Characters);
        _gameTipLabel.text = LocalizationSystem.Localize(CharacterStaticModel.game_tip, LocalizationSystem.ECategory.Characters);
        _characterDescriptionLabel.text = LocalizationSystem.Localize(CharacterStaticModel.description, LocalizationSystem.ECategory.Characters);

        // Both widgets are initialized before either UpdateView call below.
        _progressWidget.Initialize();
        _inventoryWidget.Initialize();

        // Template-only path: with no owned character, the camera, progress and inventory use the
        // static model, and the level shows a dash.
        if (Character == null && CharacterStaticModel != null)
        {
            _characterCamera.SetCharacter(CharacterStaticModel.id);
            _progressWidget.UpdateView(CharacterStaticModel);
            _inventoryWidget.UpdateView(CharacterStaticModel);
            this._levelLabel.text = "-";
        }
        else if (Character != null)
        {
            _characterCamera.SetCharacter(Character.Template.id);
            _progressWidget.UpdateView(Character);
            _inventoryWidget.UpdateView(Character);
            this.RefreshLevel(Character.Level);
        }

        // The camera is initialized and shown only after its character id was set above.
        _characterCamera.Initialize();
        _characterCamera.Show();
        
        Skill skill = null;
        // A skill is looked up only for a non-empty key; an empty key or an id the warehouse does
        // not find hides the skill widget.
        if (!string.IsNullOrEmpty(CharacterStaticModel.skill))
        {
            skill = _skillWarehouse.Find(CharacterStaticModel.skill);
        }

        if (skill != null)
        {
            this._skillWidget.SetActive(true);
            this._skillNameLabel.text = LocalizationSystem.Localize(skill.NameKey, LocalizationSystem.ECategory.Skills);
            this._skillDescriptionLabel.text = LocalizationSystem.Localize(skill.DescriptionKey, LocalizationSystem.ECategory.Skills);
            this._skillIcon.sprite = this._iconManager.Get(skill.Id);
        }
        else
        {
            this._skillWidget.SetActive(false);
        }

        // The colour is keyed by the rarity enum name, the same name used in the rarity label key
        // above.
        Color color = _colorLibrary.GetAssociatedColor(((ERarity)CharacterStaticModel.rarity).ToString());
        for (int i = 0; i < colorableFrames.Length; i++)
        {
            ColorableImage colorableImage = colorableFrames[i];
            colorableImage.Initialize();
            colorableImage.Paint(color);
        }

        // The rarity label and the skill description share the frames' rarity colour.
        this._rarityLabel.color = color;
        this._skillDescriptionLabel.color = color;

        this.Item = _itemSystem.FindInitialItem(CharacterStaticModel);
        // itemLevel falls back to 0 when the character has no initial item.
        int itemLevel = Item!=null? Item.Level : 0;

        if (Character != null)
        {
            this.RefreshStats(Character, Character.Level, Item, itemLevel);
        }
        else
        {
            // Without an owned character, stats are shown from the template at character level 0.
            this.RefreshStats((CharacterStaticModel)CharacterStaticModel, 0, Item, itemLevel);    
        }
        
        this.ShowStats(CharacterStaticModel.role);

        // Previews stats one item level up; Item is read when the callback runs, not when it is
        // registered.
        _inventoryWidget.OnUpgradeWaitingConfirmation(() =>
        {
            CompareWithItemLevel(Item.Level + 1);
        });
        
        // Cancelling compares against the current item level, which returns the preview to the
        // values already shown.
        _inventoryWidget.OnUpgradeCanceled(() =>
        {
            CompareWithItemLevel(Item.Level);
        });
        
        // While the item upgrade settles, the character upgrade button is disabled; after 1.5
        // seconds it is re-enabled and the stat transitions start.
        _inventoryWidget.OnUpgradeConfirmed(() =>
        {
            _progressWidget.DisableUpgradeButton();

            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(1.5f);
            sequence.AppendCallback(() =>
            {
                _progressWidget.EnableUpgradeButton();
                OnItemLeveledUp();
            });
            sequence.Play();
        });
        
        // Same preview, cancel and confirm pattern for character levels, with the inventory
        // upgrade button locked instead.
        _progressWidget.OnUpgradeWaitingConfirmation(() =>
        {
            CompareWithCharacterLevel(this.Character.Level + 1);
        });
        
        _progressWidget.OnUpgradeCanceled(() =>
        {
            CompareWithCharacterLevel(this.Character.Level);
        });

        _progressWidget.OnUpgradeConfirmed(() =>
        {
            _inventoryWidget.DisableUpgradeButton();

            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(1.5f);
            sequence.AppendCallback(() =>
            {
                _inventoryWidget.EnableUpgradeButton();
                OnCharacterLeveledUp();
            });
        });
        
        RefreshAugmentedRealityFeatures();
    }
    
    private void OnItemLeveledUp()
    {
        PlayLevelUpMusic();
        
        this.ConfirmStatsComparison();
    }

    /// <summary>
    /// Unlike the item path, this reads Character.Level again for the level label before the stats
    /// animate.
    /// </summary>
    private void OnCharacterLeveledUp()
    {
        PlayLevelUpMusic();
        
        this.RefreshLevel(this.Character.Level);

        this.ConfirmStatsComparison();
    }

    /// <summary>
    /// Chains transitions for every stat whose DeltaValue magnitude exceeds 0.01, each followed by
    /// _delayBetweenStats; unchanged stats add no delay. For example, with only health and damage
    /// changed and the 0.7 default, health starts at 0 s, damage at 0.7 s, and the sequence ends at
    /// 1.4 s. The order is fixed: health, damage, attack speed, movement speed, range, damage per
    /// second, production, ability power.
    /// </summary>
    private void ConfirmStatsComparison()
    {
        Sequence sequence = DOTween.Sequence();

        if (Mathf.Abs(_healthStat.DeltaValue) > 0.01f)
        {
            sequence.AppendCallback(() => _healthStat.TransitionToComparedValues());
            sequence.AppendInterval(_delayBetweenStats);
        }

        if (Mathf.Abs(_damageStat.DeltaValue) > 0.01f)
        {
            sequence.AppendCallback(() => _damageStat.TransitionToComparedValues());
            sequence.AppendInterval(_delayBetweenStats);
        }

        if (Mathf.Abs(_attackSpeedStat.DeltaValue) > 0.01f)
        {
            sequence.AppendCallback(() => _attackSpeedStat.TransitionToComparedValues());
            sequence.AppendInterval(_delayBetweenStats);
        }

        if (Mathf.Abs(_movementSpeedStat.DeltaValue) > 0.01f)
        {
            sequence.AppendCallback(() => _movementSpeedStat.TransitionToComparedValues());
            sequence.AppendInterval(_delayBetweenStats);
        }

        if (Mathf.Abs(_attackRangeStat.DeltaValue) > 0.01f)
        {
            sequence.AppendCallback(() => _attackRangeStat.TransitionToComparedValues());
            sequence.AppendInterval(_delayBetweenStats);
        }

        if (Mathf.Abs(_damagePerSecondStat.DeltaValue) > 0.01f)
        {
            sequence.AppendCallback(() => _damagePerSecondStat.TransitionToComparedValues());
            sequence.AppendInterval(_delayBetweenStats);
        }

        if (Mathf.Abs(_productionStat.DeltaValue) > 0.01f)
        {
            sequence.AppendCallback(() => _productionStat.TransitionToComparedValues());
            sequence.AppendInterval(_delayBetweenStats);
        }
        
        if (Mathf.Abs(_abilityPowerStat.DeltaValue) > 0.01f)
        {
            sequence.AppendCallback(() => _abilityPowerStat.TransitionToComparedValues());
            sequence.AppendInterval(_delayBetweenStats);
        }

        sequence.Play();
    }

    /// <summary>
    /// Level is zero-based for display: level 0 shows 1 and level 4 shows 5.
    /// </summary>
    private void RefreshLevel(int level)
    {
        _levelLabel.text = (level + 1).ToString();
    }

    /// <summary>
    /// All eight stat widgets receive the same item level, including those hidden for the current
    /// role.
    /// </summary>
    private void CompareWithItemLevel(int itemLevel)
    {
        _healthStat.CompareWithItemLevel(itemLevel);
        _damageStat.CompareWithItemLevel(itemLevel);
        _attackSpeedStat.CompareWithItemLevel(itemLevel);
        _movementSpeedStat.CompareWithItemLevel(itemLevel);
        _attackRangeStat.CompareWithItemLevel(itemLevel);
        _damagePerSecondStat.CompareWithItemLevel(itemLevel);
        _abilityPowerStat.CompareWithItemLevel(itemLevel);
        _productionStat.CompareWithItemLevel(itemLevel);
    }

    /// <summary>
    /// Each stat widget is asked to compare against the given character level; the preview passes
    /// Level + 1 and the cancel passes Level.
    /// </summary>
    private void CompareWithCharacterLevel(int characterLevel)
    {
        _healthStat.CompareWithCharacterLevel(characterLevel);
        _damageStat.CompareWithCharacterLevel(characterLevel);
        _attackSpeedStat.CompareWithCharacterLevel(characterLevel);
        _movementSpeedStat.CompareWithCharacterLevel(characterLevel);
        _attackRangeStat.CompareWithCharacterLevel(characterLevel);
        _damagePerSecondStat.CompareWithCharacterLevel(characterLevel);
        _abilityPowerStat.CompareWithCharacterLevel(characterLevel);
        _productionStat.CompareWithCharacterLevel(characterLevel);
    }

    /// <summary>
    /// Takes either a Character or a CharacterStaticModel through IStatRelated, so both Show paths
    /// share one way of filling the stats.
    /// </summary>
    private void RefreshStats(IStatRelated character, int characterLevel, Item item, int itemLevel)
    {
        _healthStat.ShowBase(character, characterLevel, item, itemLevel);
        _damageStat.ShowBase(character, characterLevel, item, itemLevel);
        _attackSpeedStat.ShowBase(character, characterLevel, item, itemLevel);
        _movementSpeedStat.ShowBase(character, characterLevel, item, itemLevel);
        _attackRangeStat.ShowBase(character, characterLevel, item, itemLevel);
        _damagePerSecondStat.ShowBase(character, characterLevel, item, itemLevel);
        _abilityPowerStat.ShowBase(character, characterLevel, item, itemLevel);
        _productionStat.ShowBase(character, characterLevel, item, itemLevel);
    }

    /// <summary>
    /// Every stat is hidden first, so only the role's set stays visible; a role other than Fighter
    /// or Worker shows no stats.
    /// </summary>
    private void ShowStats(CharacterStaticModel.ERole role)
    {
        HideStats();

        switch (role)
        {
            case CharacterStaticModel.ERole.Fighter:
                ShowFighterStats();
                break;
            case CharacterStaticModel.ERole.Worker:
                ShowWorkerStats();
                break;
        }
    }

    /// <summary>
    /// Enables six fighter stats; movement speed is not among them, and ShowWorkerStats does not
    /// enable it either.
    /// </summary>
    private void ShowFighterStats()
    {
        _healthStat.gameObject.SetActive(true);
        _damageStat.gameObject.SetActive(true);
        _attackSpeedStat.gameObject.SetActive(true);
        _attackRangeStat.gameObject.SetActive(true);
        _damagePerSecondStat.gameObject.SetActive(true);
        _abilityPowerStat.gameObject.SetActive(true);
    }

    private void ShowWorkerStats()
    {
        _productionStat.gameObject.SetActive(true);
    }

    private void HideStats()
    {
        _healthStat.gameObject.SetActive(false);
        _damageStat.gameObject.SetActive(false);
        _attackSpeedStat.gameObject.SetActive(false);
        _movementSpeedStat.gameObject.SetActive(false);
        _attackRangeStat.gameObject.SetActive(false);
        _damagePerSecondStat.gameObject.SetActive(false);
        _abilityPowerStat.gameObject.SetActive(false);
        _productionStat.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the get-more callback is released; the refresh callback is kept, so later hides still
    /// run it.
    /// </summary>
    private void FreeResources()
    {
        _getMoreCallback = null;
    }

    /// <summary>
    /// Cleans the character camera first, hides the panel, then runs the refresh callback if one is
    /// set.
    /// </summary>
    public void Hide()
    {
        _characterCamera.Clean();
        
        this.FreeResources();
        
        _uiElement.Hide(false);

        if (_refreshCharacterCallback != null)
        {
            _refreshCharacterCallback();
        }
    }

    /// <summary>
    /// Passes true instead of false to the element, and skips the camera clean and the refresh
    /// callback that Hide performs.
    /// </summary>
    public void HideNow()
    {
        this.FreeResources();

        _uiElement.Hide(true);
    }

    private void RefreshAugmentedRealityFeatures()
    {
        // The AR button is shown only when an engine is bound and reports that it is supported.
        if (_arEngine == null || !_arEngine.IsSupported())
        {
            _arButton.gameObject.SetActive(false);
        }
        else
        {
            _arButton.gameObject.SetActive(true);   
        }
    }

    /// <summary>
    /// Other menus are hidden before the ArStudio scene is loaded additively as a child container.
    /// This panel hides last, which also runs its refresh callback.
    /// </summary>
    public void ShowCharacterInAugmentReality()
    {
        this.HideAllOtherMenus();
        _sceneLoader.LoadSceneAdditive("ArStudio", LoadSceneContainerMode.Child, (container) =>
        {
        });

        this.Hide();
    }

    /// <summary>
    /// The squad menu is fetched at once and hidden with false; the base camp and main menus are
    /// hidden inside the callbacks that GetMenu passes them to.
    /// </summary>
    private void HideAllOtherMenus()
    {
        SquadMenu squadmenu = _menuProvider.GetMenuNow<SquadMenu>("UI_SquadMenu");
        squadmenu.Hide(false);

        _menuProvider.GetMenu<BaseCampMenu>("UI_BaseCampMenu", (BaseCampMenu menu) => menu.Hide());
        _menuProvider.GetMenu<MainMenu>("UI_MainMenu", (MainMenu menu) => menu.Hide());
    }
    
    /// <summary>
    /// The current music volume is captured when the sequence is built. Music is set to 0 while the
    /// cue plays in the UI category with UX priority, and after a 4-second interval the captured
    /// volume is restored.
    /// </summary>
    private void PlayLevelUpMusic()
    {
        if (!string.IsNullOrEmpty(_musicOnLevelUp))
        {
            Sequence seq = DOTween.Sequence();
            var currentMusicVolume = _audioSystem.GetVolume(AudioSystem.ECategory.Music);
            seq.AppendCallback(() =>
            {
                _audioSystem.SetVolume(AudioSystem.ECategory.Music, 0f, 1f);
                _audioSystem.Play(
                    _musicOnLevelUp,
                    AudioSystem.ECategory.UI,
                    priority: AudioSystem.EPriority.UX
                );
            });
            seq.AppendInterval(4f);
            seq.AppendCallback(() =>
            {
                _audioSystem.SetVolume(AudioSystem.ECategory.Music, currentMusicVolume, 1f);
            });
        }
    }
}
}
