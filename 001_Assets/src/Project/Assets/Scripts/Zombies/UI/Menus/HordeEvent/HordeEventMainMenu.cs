/*
 * Runs the horde event main menu: it fills a screen from a HordeEventModel and keeps its running
 * state and countdowns current. The event must be given through SetEvent or BindModel before
 * InitializeMenu runs. InitializeMenu hides the menu when there is no advised event; otherwise it
 * fills the static content once and subscribes to server second ticks. ShowMenu refreshes the
 * ranking, score, item widgets and character camera each time the menu opens, and Refresh
 * re-evaluates the running state on every tick. The play button leads through a resource check, a
 * level check and a nickname check to GoFight, which starts gameplay behind a loading popup.
 */
using System;
using zaltanix.coreserver.controllers;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.buildings;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Ranking;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.HordeEvent.Events;
using Zaltanix.Zombies.Model.Ranking;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Utils.Notifications;
using Zaltanix.Zombies.Views.Characters;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Resources;
using zaltanix.ui;

namespace Zaltanix.Zombies.UI.Menus.HordeEvent
{
    public class HordeEventMainMenu : Menu
    {
        [Header("Materials")]
        [SerializeField]
        private Material _uiMaterial;
        [SerializeField]
        private Material _grayMaterial;
        
        [Header("Background")]  
        [SerializeField]
        private Image _background;

        [Header("Header")]
        [SerializeField]
        private LocalizedLabel _eventTitle;
        [SerializeField]
        private GameObject _timeToEndObject;
        [SerializeField]
        private TextMeshProUGUI _remainingTimeToEnd;
        [SerializeField]
        private GameObject _timeToStartObject;
        [SerializeField]
        private TextMeshProUGUI _remainingTimeToStart;

        [Header("Left section")]
        [SerializeField]
        private Image _staticBonusItemIcon;
        [SerializeField]
        private LocalizedLabel _staticBonusItemName;
        [SerializeField]
        private LocalizedLabel _consumableBonusItemsLabel;
        [SerializeField]
        private Image _firstConsumableBonusItemIcon;
        [SerializeField]
        private Image _secondConsumableBonusItemIcon;
        [SerializeField]
        private GameObject _consumableBonusItemInfoContainer;
        [SerializeField]
        private Image _firstConsumableBonusItemInfoIcon;
        [SerializeField]
        private Image _secondConsumableBonusItemInfoIcon;
        [SerializeField]
        private TextMeshProUGUI _rankingPosition;
        [SerializeField]
        private TextMeshProUGUI _score;
        [SerializeField]
        private Button _refreshmentInfoButton;
        
        [Header("Right")]
        [SerializeField]
        private RawImage _featuredCharacter;
        [SerializeField]
        private HordeEventCharacterWidget _characterWidget;
        [SerializeField]
        private LocalizedLabel _featuredCharacterRarity;
        [SerializeField]
        private LocalizedLabel _featuredCharacterName;
        
        [Header("Footer")]
        [SerializeField]
        private HordeEventItemWidget _staticBonusItemWidget;
        [SerializeField]
        private HordeEventItemWidget _firstConsumableBonusItemWidget;
        [SerializeField]
        private HordeEventItemWidget _secondConsumableBonusItemWidget;
        [SerializeField]
        private Image _costResource;
        [SerializeField]
        private TextMeshProUGUI _costAmount;

        [Header("Info Popup")]
        [SerializeField]
        private Button _infoButton;
        [SerializeField]
        private PopupMenu _infoPopup;
        
        [Header("Buttons")]
        [SerializeField]
        private Button _storeButton;
        [SerializeField]
        private Button _rankingButton;
        [SerializeField]
        private Button _playButton;

        [Inject]
        private HordeEventSystem _hordeEventSystem;
        [Inject]
        private IMessageBus _messageBus;
        [Inject]
        private IconManager _iconManager;
        [Inject]
        private RankingController _rankingController;
        [Inject]
        private BaseCampController _baseCampController;
        [Inject]
        private IGameStaticModel _gameStaticModel;
        [Inject]
        private CharacterCamera _characterCamera;
        [Inject]
        private UserController _userController;
        [Inject]
        private BuildingsController _buildingsController;
        [Inject]
        private MenuProvider _menuProvider;
        [Inject]
        private ResourcesController _resourcesController;
        
        /// <summary>
        /// The event being shown. Only SetEvent assigns it, directly or through BindModel, and
        /// every populating method reads it, so it must be set before the menu initializes.
        /// </summary>
        private HordeEventModel _hordeEvent;
        /// <summary>
        /// True while the consumable info container is open. It makes repeated Show or Hide calls
        /// do nothing and gates the touch polling in Update.
        /// </summary>
        private bool _showingConsumableBonusItemsInfoWidget;
        private CharacterView _characterView;
        /// <summary>
        /// The running state seen at the last refresh. Refresh uses it to call
        /// RefreshMenuInteraction only when the event switches from not running to running, rather
        /// than on every tick.
        /// </summary>
        private bool _wasEventRunningInLastSecondElapsed;
        
        /// <summary>
        /// Invoked on the close button and before a direct fight start from the play button.
        /// CleanMenu clears it so a reused menu does not keep an earlier caller's handler.
        /// </summary>
        public Action OnCloseMenu;
        
        protected override void CleanMenu()
        {
            _characterCamera.Clean();
            // InitializeMenu adds this listener, so it has to be removed here; otherwise a later
            // initialization would stack a second handler and the popup show would run twice per
            // click.
            _infoButton.onClick.RemoveListener(OnEventInfoButtonClicked);
            OnCloseMenu = null;
            Unsubscribe();
        }

        protected override void HideMenu()
        {
            _characterCamera.Hide ();
        }
        
        public override void OnCloseButtonClick()
        {
            base.OnCloseButtonClick();
            
            if (OnCloseMenu != null)
            {
                OnCloseMenu();
            }
        }
        
        protected override void InitializeMenu()
        {
            // With no event, or an event not yet advised, the menu cleans and hides itself instead
            // of rendering partial data.
            if (_hordeEvent == null || !_hordeEventSystem.HasEventBeenAdvised(_hordeEvent))
            {
                Clean();
                Hide(false);
                return;
            }

            // Once IsInitialized is true, the static content below is not rebuilt on later calls.
            if (IsInitialized == true)
            {
                return;
            }
            
            _eventTitle.key = _hordeEvent.TitleKey;
            _eventTitle.category = LocalizationSystem.ECategory.HordeEvents;
            _eventTitle.Localize();

            _remainingTimeToEnd.text = _hordeEventSystem.CalculateTimeToFinish(_hordeEvent).ToReadableTime();

            // The template lists are indexed directly, so static_bonus_items needs at least one
            // entry and consumable_bonus_items at least two. For an item id X, the name key is
            // "IT_X" and the info icon is looked up as "X_ICON".
            _staticBonusItemIcon.sprite = _iconManager.Get(_hordeEvent.Template.static_bonus_items[0]);
            _staticBonusItemName.key = "IT_"+_hordeEvent.Template.static_bonus_items[0];
            _staticBonusItemName.category = LocalizationSystem.ECategory.Items;
            _staticBonusItemName.Localize();
            
            _firstConsumableBonusItemIcon.sprite = _iconManager.Get(_hordeEvent.Template.consumable_bonus_items[0]);
            _consumableBonusItemsLabel.key = "IT_"+_hordeEvent.Template.consumable_bonus_items[0];
            _consumableBonusItemsLabel.category = LocalizationSystem.ECategory.Items;
            _consumableBonusItemsLabel.Localize();
            
            _firstConsumableBonusItemInfoIcon.sprite = _iconManager.Get(_hordeEvent.Template.consumable_bonus_items[0]+"_ICON");
            
            _secondConsumableBonusItemIcon.sprite = _iconManager.Get(_hordeEvent.Template.consumable_bonus_items[1]);
            _secondConsumableBonusItemInfoIcon.sprite = _iconManager.Get(_hordeEvent.Template.consumable_bonus_items[1]+"_ICON");
            
            _consumableBonusItemInfoContainer.SetActive(false);
            
            // The as-cast yields null for a character model of another type, and the widget and
            // label code below uses the result unchecked.
            CharacterStaticModel characterStaticModel = _gameStaticModel.GetCharacter(_hordeEvent.Template.featured_character) as CharacterStaticModel;

            _characterWidget.SetCharacter(characterStaticModel);
            _characterWidget.Initialize();
            
            // The numeric rarity is cast to ERarity once for the color and again for the key,
            // which is "CH_RARITY_" followed by the enum member name.
            _featuredCharacterRarity.Color = Character.GetRarityColor((ERarity) characterStaticModel.rarity);
            _featuredCharacterRarity.key = "CH_RARITY_"+(ERarity)(characterStaticModel.rarity);
            _featuredCharacterRarity.category = LocalizationSystem.ECategory.Characters;
            _featuredCharacterRarity.Localize();
            
            _featuredCharacterName.key = characterStaticModel.name;
            _featuredCharacterName.category = LocalizationSystem.ECategory.Characters;
            _featuredCharacterName.Localize();

            // Only the first cost resource and amount are displayed; OnPlayButtonClicked checks
            // the same first entry.
            _costResource.sprite = _iconManager.Get(_hordeEvent.ResourceCostNames[0]);
            _costAmount.text = _hordeEvent.ResourceCostAmounts[0].ToString();

            // The popup is initialized and then hidden at once so it starts closed; only the info
            // button opens it.
            _infoPopup.Initialize();
            _infoPopup.Hide(true);
            _infoButton.onClick.AddListener(OnEventInfoButtonClicked);
            
            // Per-second updates start only after all static content is in place.
            Subscribe();
        }
        
        protected override void ShowMenu()
        {
            // If InitializeMenu returned early because there was no advised event, nothing is
            // shown.
            if (!IsInitialized)
            {
                return;
            }
            
            // This call also sets _wasEventRunningInLastSecondElapsed, so the first tick after
            // showing compares against the current state.
            RefreshMenuInteraction();
            
            // Positions are zero-based, so position 0 shows "1". A missing ranking or a position
            // of -1 both show "-".
            PlayerRankingModel ranking = _rankingController.GetRanking(_hordeEvent.Id) as PlayerRankingModel;
            if(ranking == null)
                _rankingPosition.text = "-";
            else
            {
                if(ranking.position == -1)
                    _rankingPosition.text = "-";
                else
                    _rankingPosition.text = (ranking.position + 1).ToString();
            }

            _score.text = _hordeEvent.Score.ToString();

            // Each widget is cleaned before SetItem so reopening the menu repopulates it from
            // scratch. The static item passes true and the consumables pass false.
            _staticBonusItemWidget.Clean();
            _staticBonusItemWidget.SetItem(_hordeEvent.Template.static_bonus_items[0], true);
            _staticBonusItemWidget.Initialize();
                
            _firstConsumableBonusItemWidget.Clean ();
            _firstConsumableBonusItemWidget.SetItem(_hordeEvent.Template.consumable_bonus_items[0], false);
            _firstConsumableBonusItemWidget.Initialize();
                
            _secondConsumableBonusItemWidget.Clean ();
            _secondConsumableBonusItemWidget.SetItem(_hordeEvent.Template.consumable_bonus_items[1], false);
            _secondConsumableBonusItemWidget.Initialize();

            // The camera is rebuilt on every show because HideMenu hides it and CleanMenu cleans
            // it.
            _characterCamera.Clean ();
            _characterCamera.SetCharacter(_hordeEvent.Template.featured_character, false);
            _characterCamera.Initialize ();
            _characterCamera.Show ();

            // Announces on the message bus that the menu was shown for this event.
            _messageBus.Notify(new HordeEventMenuShownEvent (_hordeEvent));
        }

        /// <summary>
        /// Maps the running state to the UI in one place. Play, ranking and store are interactable
        /// only while the event is running, and the end countdown shows while running while the
        /// start countdown shows otherwise. The background uses _grayMaterial whenever the event is
        /// not running.
        /// </summary>
        private void RefreshMenuInteraction()
        {
            bool eventIsRunning = _hordeEventSystem.IsEventRunning(_hordeEvent);
            
            _wasEventRunningInLastSecondElapsed = eventIsRunning;

            _playButton.interactable = eventIsRunning;
            _rankingButton.interactable = eventIsRunning;
            _storeButton.interactable = eventIsRunning;

            _timeToEndObject.SetActive (eventIsRunning);
            _timeToStartObject.SetActive (!eventIsRunning);

            _background.material = eventIsRunning ? _uiMaterial : _grayMaterial;
        }

        protected override void SubscribeInternal()
        {
            _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }

        protected override void UnsubscribeInternal()
        {
            _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }

        public void SetEvent(HordeEventModel hordeEvent)
        {
            _hordeEvent = hordeEvent;
        }

        /// <summary>
        /// Handler for each server second tick; it ignores the event data and refreshes from the
        /// model.
        /// </summary>
        public void OnSecondElapsed(IMessageBusEvent eventData)
        {
            Refresh();
        }

        public void Refresh()
        {
            // When the event is gone or no longer advised, the menu leaves for the Management
            // state instead of updating its labels.
            if (_hordeEvent == null || !_hordeEventSystem.HasEventBeenAdvised(_hordeEvent))
            {
                uo.TransitionTo(UIController.EState.Management);
                return;
            }

            if (_hordeEventSystem.IsEventRunning(_hordeEvent))
            {
                // This fires only on the not-running to running switch, so controls and background
                // are re-applied once rather than every second.
                if (!_wasEventRunningInLastSecondElapsed)
                {
                    _wasEventRunningInLastSecondElapsed = true;
                    RefreshMenuInteraction();
                }
                
                _remainingTimeToEnd.text = _hordeEventSystem.CalculateTimeToFinish (_hordeEvent).ToReadableTime();
            }
            else
            {
                // Resetting the flag makes the next tick in which the event runs call
                // RefreshMenuInteraction again.
                _wasEventRunningInLastSecondElapsed = false;
                _remainingTimeToStart.text = _hordeEventSystem.CalculateTimeToStart(_hordeEvent).ToReadableTime();
            }
        }
        
        /// <summary>
        /// Opens the consumable info container and disables the refreshment info button while it is
        /// open. A touch that begins outside the container closes it again, via Update and
        /// ProcessTouchInput.
        /// </summary>
        public void ShowConsumableBonusItemsInfoWidget()
        {
            if(_showingConsumableBonusItemsInfoWidget)
                return;
            
            _refreshmentInfoButton.enabled = false;
            _showingConsumableBonusItemsInfoWidget = true;
            _consumableBonusItemInfoContainer.SetActive(true);
                
        }

        /// <summary>
        /// Reverses ShowConsumableBonusItemsInfoWidget, re-enabling the refreshment info button; it
        /// returns early when the container is already closed.
        /// </summary>
        public void HideConsumableBonusItemsInfoWidget()
        {
            if(!_showingConsumableBonusItemsInfoWidget)
                return;
            
            _refreshmentInfoButton.enabled = true;
            _showingConsumableBonusItemsInfoWidget = false;
            _consumableBonusItemInfoContainer.SetActive(false);
        }
        
        public void OnInfoButtonCliked()
        {
            ShowConsumableBonusItemsInfoWidget();
        }
        
        public void OnShopButtonClicked()
        {
            // The model is bound to the target state before the transition so the next menu
            // receives this event. The ranking and rewards handlers follow the same order.
            uo.BindModelToState(_hordeEvent, UIController.EState.HordeEventOfferMenu);
            uo.TransitionTo(UIController.EState.HordeEventOfferMenu);
        }


        public void OnPlayButtonClicked()
        {
            // The follow-up steps live in the delegate given to CheckResource: the level check
            // first, then the nickname check, then the fight start.
            _resourcesController.CheckResource(_hordeEvent.ResourceCostNames[0],
                _hordeEvent.ResourceCostAmounts[0], delegate
            {
                if (!_hordeEventSystem.HasEnoughLevel(_hordeEvent))
                {
                    // The message shows LevelRequired + 1; for example, a LevelRequired of 9 reads
                    // as level 10.
                    string _playerNotHighEnoughError = String.Format(LocalizationSystem.Localize("UI_NOT_ENOUGH_LEVEL", LocalizationSystem.ECategory.UI), _hordeEvent.LevelRequired + 1);
                    
                    UIManager.ShowNotification("Notification-Zombies", 3.5f, false, _playerNotHighEnoughError, _playerNotHighEnoughError);
                    
                    return;
                }
                
                // A player with a nickname closes this menu and fights directly. Otherwise
                // NicknameMenu opens and its OnSuccess calls GoFight; OnCloseMenu is not invoked
                // on that path.
                if (HasNick())
                {
                    if (OnCloseMenu != null)
                    {
                        OnCloseMenu();
                    }
                    
                    GoFight();
                }
                else
                {
                    _menuProvider.GetMenu<NicknameMenu>("UI_Nickname_Popup", delegate(NicknameMenu menu)
                    {
                        menu.Initialize();
                        menu.OnSuccess = GoFight;
                        menu.Show(false);
                    });
                }
            }, null, 5);
        }

        private void OnEventInfoButtonClicked()
        {
            _infoPopup.Show(false);
        }

        /// <summary>
        /// Shows a loading popup, then asks the system to start gameplay. On success it moves to
        /// the HordeEventGameplay state. On failure it hides the popup and shows a notification
        /// whose description key is "ER_" followed by the error's enum name; an error member E
        /// gives "ER_E".
        /// </summary>
        private void GoFight()
        {
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup> ("UI_LoadingPopup");
            loadingPopup.SetDescription (LocalizationSystem.Localize ("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
            loadingPopup.Initialize ();
            loadingPopup.Show (false);
            
            _hordeEventSystem.StartGameplay (_hordeEvent, delegate
            {
                uo.TransitionTo(UIController.EState.HordeEventGameplay);
            }, delegate(EHordeEventError error)
            {
                loadingPopup.Hide (false);
                
                string title = LocalizationSystem.Localize ("ER_ERROR", LocalizationSystem.ECategory.Errors);
                string description = LocalizationSystem.Localize ("ER_" + error, LocalizationSystem.ECategory.Errors);
                UIManager.ShowNotification ("Notification-Zombies", 3.5f, false, title, description);
            });
        }

        public void OnRankingButtonClicked()
        {
            uo.BindModelToState(_hordeEvent, UIController.EState.HordeEventRanking);
            uo.TransitionTo(UIController.EState.HordeEventRanking);
        }
        
        public void OnRewardsButtonClicked()
        {
            uo.BindModelToState(_hordeEvent, UIController.EState.HordeEventReward);
            uo.TransitionTo(UIController.EState.HordeEventReward);
        }

        /// <summary>
        /// The as-cast turns any other model type into null, which InitializeMenu then treats as
        /// having no event, so the menu hides.
        /// </summary>
        public override void BindModel (IModel model)
        {
            SetEvent (model as HordeEventModel);
        }

        private bool HasNick()
        {
            // The nickname "guest" counts as having no nickname, which sends the play flow through
            // NicknameMenu.
            return _userController.GetNick() != "guest";
        }

        /// <summary>
        /// Input is polled only while the consumable info container is open, so frames without the
        /// container do no input work.
        /// </summary>
        private void Update()
        {
            if (_showingConsumableBonusItemsInfoWidget)
            {
                ProcessTouchInput();

                ProcessMouseInput();
            }
        }

        /// <summary>
        /// Only the first touch is checked, and only in the frame its phase is Began. A touch
        /// starting outside the container's RectTransform closes the container; a touch inside
        /// leaves it open.
        /// </summary>
        private void ProcessTouchInput()
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.touches[0];

                if (touch.phase == TouchPhase.Began)
                {
                    if (!RectTransformUtility.RectangleContainsScreenPoint(_consumableBonusItemInfoContainer.gameObject.GetComponent<RectTransform>(), touch.position, ui.uiCamera))
                    {
                        HideConsumableBonusItemsInfoWidget();
                    }
                }
            }
        }
        
        private void ProcessMouseInput()
        {
            
        }
    }
}
