/*
 * Drives the main-scene UI. It loads and wires up the game's menus once, switches between them by
 * an EState value, and keeps one stack of open menus and another of popups so the back key and
 * GoBack can unwind them. Initialize fetches every menu from the MenuProvider and seeds the menu
 * stack with the main menu as its bottom entry. TransitionTo then routes each state either to a
 * dedicated method that also drives the base camp view, or to GoToGeneric, which hides the other
 * menus and shows the one from GetMenuAssociatedToState. Menus and popups enter the stacks through
 * StackMenu and StackPopup and leave through PopMenu, PopPopupMenu and CleanStackToMainMenu.
 * Entering management may enable the PVP tutorial one frame later, and a bus message about another
 * device's call forces a restart prompt.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using Zenject;

using zaltanix.ui;
using zaltanix.corebase.user;
using Zaltanix.Kernel;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.States;
using Zaltanix.Zombies.States.MainScene;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Controllers.Rooms;
using zaltanix.kernel;
using Zaltanix.Zombies.UI.Menus.Arenas;
using Zaltanix.Zombies.UI.Menus.HordeEvent;
using Zaltanix.Zombies.UI.Menus.Offer;
using System.Collections.Generic;
using System.Collections;
using Zaltanix.Messaging;
using zaltanix.coreserver.calls;
using Zaltanix.Zombies.UI.Menus.Seasons;

namespace Zaltanix.Zombies.UI
{
    /// <summary>
    /// Menu fields are filled only by Initialize, and the transition methods use them without null
    /// checks except inside HideAllMenus, so Initialize must run before any transition.
    /// </summary>
    public class UIController : MonoBehaviour
    {
        /// <summary>
        /// Several values share a handler: Edit, BuildImprovement and EditImprovement all end in
        /// the Edit state. Map and Battle have no route in TransitionTo and no menu in
        /// GetMenuAssociatedToState.
        /// </summary>
        public enum EState { Management, Build, Edit, Map, Squad, Arenas, Quests, Ranking, Shop, SearchFactions, CreateFaction, OwnFaction, BattleLog, NewOfferMenu, Settings, Chat, Nickname, Building, BuildImprovement, EditImprovement, Battle, HordeEvent, HordeEventGameplay, HordeEventRanking, HordeEventReward, HordeEventOfferMenu, HordeEventEndMenu, ClaimSeason, ClaimEvent, Rate }

        public GameObject buildingGrid;
        public Camera uiCamera;
        public Camera gachaCamera;
        public Camera backgroundUiCamera;
        public Material grayMaterial;

        /// <summary>
        /// Up to two decimals with no trailing zeros, e.g. 3.456 gives "3.46" and 2.0 gives "2".
        /// </summary>
        public const string FLOAT_FORMAT = "0.##";
        /// <summary>
        /// Three sections for positive, negative and zero: 1.5 gives "+1.5", -0.25 gives "-0.25", 0
        /// gives "0".
        /// </summary>
        public const string SIGNED_FLOAT_FORMAT = "+0.##;-0.##;0";
        /// <summary>
        /// 5 gives "+5" and -3 gives "-3". The third section is needed because "#" alone renders
        /// zero as an empty string.
        /// </summary>
        public const string SIGNED_INT_FORMAT = "+#;-#;0";

        [Inject] protected BaseCampController _baseCampController = null;
        [Inject] protected RoomController _roomController = null;

        [Inject]
        private MenuProvider _menuProvider = null;

        [Inject(Id = "localplayer")]
        private UserModel _player = null;

        [Inject]
        private ClanSystem _clanSystem = null;

        [Inject(Id = "tutorial_PVP")]
        private TutorialController _pvpTutorial = null;

        [Inject]
        private UserController _userController = null;

        [Inject]
        private IMessageBusGlobalSubscriber _messageBus = null;

        [Inject]
        private RestartManager _restartManager = null;

        [Inject]
        private TutorialSystem _tutorialSystem = null;

        [Inject]
        private UISettings _settings = null;

        [Inject]
        private AssertionSystem _assertionSystem = null;

        [Inject]
        private StatesController _statesController = null;

        public EState CurrentState
        {
            // Reads the state of the top menu, not the last requested target (see TargetState). On
            // an empty stack the getter is not read-only: it resets the stack to the main menu and
            // reports Management.
            get
            {
                if (_stateStack.Count > 0)
                    return _stateStack.Peek().State;
                else
                    CleanStackToMainMenu();
                return EState.Management;
            }
        }

        /// <summary>
        /// Set by the transition methods and can differ from CurrentState. For example, Building
        /// sets it without touching the stack, and Edit, BuildImprovement and EditImprovement all
        /// store Edit.
        /// </summary>
        public EState TargetState { get { return _state; } }

        /// <summary>
        /// After Initialize or CleanStackToMainMenu its bottom entry is _mainMenu, and PopMenu
        /// never removes the last entry.
        /// </summary>
        private Stack<Menu> _stateStack = new Stack<Menu>();
        /// <summary>
        /// Kept apart from the menu stack. The back key serves it first, and CleanStackToMainMenu
        /// leaves it untouched.
        /// </summary>
        private Stack<PopupMenu> _popupStack = new Stack<PopupMenu>();

        EState _state;

        MainMenu _mainMenu;
        BuildMenu _buildMenu;
        BaseCampMenu _baseCampMenu;
        SquadMenu _squadMenu;
        ArenasMenu _arenasMenu;
        QuestGroupMenu _questGroupMenu;
        /// <summary>
        /// Handle of the pending WaitAndEnableTutorial run, so StopWaitAndEnableTutorial can cancel
        /// it. It is not cleared when the coroutine finishes on its own.
        /// </summary>
        Coroutine _waitAndEnableTutorialCoroutine;
        RankingMenu _rankingMenu;
        ShopMenu _shopMenu;
        CombatLogMenu _combatLogMenu;
        FactionsMenu _factionsMenu;
        CreateFactionMenu _createFactionMenu;
        OwnFactionMenu _ownFactionMenu;
        NewOfferMenu _newOfferMenu;
        SettingsMenu _settingsMenu;
        ChatMenu _chatMenu;
        NicknameMenu _nicknameMenu;
        RatePopup _ratePopup;

        HordeEventMainMenu _hordeEventMainMenu;
        HordeEventRankingMenu _hordeEventRankingMenu;
        HordeEventRewardMenu _hordeEventRewardMenu;
        HordeEventOfferMenu _hordeEventOfferMenu;
        HordeEventEndMenu _hordeEventEndMenu;

        ClaimSeasonRewardsPopup _claimSeasonRewardMenu;
        HordeEventClaimRewardsMenu _claimEventRewardMenu;

        /// <summary>
        /// PrintStack logs only when this is true.
        /// </summary>
        bool _printStack;

        void Update()
        {
            // Unity reports the Android back button as Escape, so back handling runs from this
            // per-frame poll.
            if (Input.GetKeyDown(KeyCode.Escape))
                HandleAndroidBackButton();
        }

        void OnDestroy()
        {
            // Undoes the subscription Initialize makes. The null check covers the case where
            // nothing was injected.
            if (_messageBus != null)
                _messageBus.UnSubscribeFromGlobalBus<zaltanix.coreserver.calls.OnCallAnotherDeviceError>(OnAnotherDeviceCallback);
        }

        /// <summary>
        /// Order of precedence: the top popup, then the top menu if one sits above the main menu,
        /// then an open room widget, and only then the quit prompt. Each press acts on one layer
        /// only.
        /// </summary>
        void HandleAndroidBackButton()
        {
            // Ignored while a loading popup is showing, so a press does nothing underneath it.
            if (LoadingPopup.Active)
                return;

            // do not allow back button if we are on tutorial
            if (_tutorialSystem == null || !_tutorialSystem.IsTutorialGuidedFinished)
                return;

            // Any missing dependency turns the press into a no-op instead of a failure.
            if(_popupStack == null || _stateStack == null || _mainMenu == null || _statesController == null)
            {
                return;
            }

            // The popup is closed through its own close handler; it is not popped here.
            if (_popupStack.Count > 0)
            {
                PopupMenu currentPopup = _popupStack.Peek();
                if (currentPopup != null)
                {
                    currentPopup.OnCloseButtonClick();
                }
            }
            else if (_stateStack.Count > 1)
            {
                // Only reached with more than one entry, so the main menu at the bottom is never
                // closed by the back key.
                Menu currentMenu = _stateStack.Peek();
                if (currentMenu != null)
                {
                    currentMenu.OnCloseButtonClick();
                }
            }
            else if (_mainMenu.IsContextualRoomWidgetShown())
            {
                // The room is deselected through the management state, if that is the current game
                // state, before the widget is hidden, so both the selection and the widget are
                // cleared.
                ManagementState managementState = _statesController.CurrentState as ManagementState;
                if (managementState != null)
                {
                    managementState.ForceDeselectPreviousRoom();
                }
                _mainMenu.HideContextualRoomWidget(true);
            }
            else
                ShowExitPopup();
        }

        public void ShowLoadingPopup(string text)
        {
            // Fetches the loading popup by its menu name, centers it, sets its text and shows it.
            // HideLoadingPopup and OnAnotherDeviceCallback look it up by the same name.
            LoadingPopup popup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");

            popup.SetLocalPosition(Vector3.zero);
            popup.SetDescription(text);
            popup.Initialize();
            popup.Show(false);
        }

        public void HideLoadingPopup()
        {
            LoadingPopup popup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            popup.Hide(false);
        }

        /// <summary>
        /// Casts a UI raycast from the current mouse position through the active EventSystem and
        /// reports whether anything was hit. Any raycast target counts, whatever menu it belongs
        /// to.
        /// </summary>
        public static bool IsPointerOverUiObject()
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);

            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

            return results.Count > 0;
        }

        /// <summary>
        /// True only when every menu listed in the settings is loaded; an empty list gives true.
        /// </summary>
        public bool AreAllMenusLoaded()
        {
            foreach (MenuModel menu in _settings.menus)
            {
                if (!_menuProvider.IsMenuLoaded(menu.menuName))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the provider for every configured menu and discards the returned objects.
        /// AreAllMenusLoaded reports whether all of them are loaded.
        /// </summary>
        public void LoadAllMenus()
        {
            foreach (MenuModel menu in _settings.menus)
                _menuProvider.GetMenu<Menu>(menu.menuName);
        }

        /// <summary>
        /// Runs once: the _mainMenu check makes later calls return at once, which also keeps the
        /// bus subscription from being added twice.
        /// </summary>
        public void Initialize()
        {
            if (_mainMenu != null)
            {
                return;
            }

            _messageBus.SubscribeToGlobalBus<zaltanix.coreserver.calls.OnCallAnotherDeviceError>(OnAnotherDeviceCallback);

            // New stacks drop anything pushed before Initialize. The main menu is pushed as the
            // bottom entry.
            _stateStack = new Stack<Menu>();
            _popupStack = new Stack<PopupMenu>();

            // The main menu must exist first because most menus below receive a reference to it
            // before their own Initialize.
            _mainMenu = _menuProvider.GetMenuNow<MainMenu>("UI_MainMenu");
            _mainMenu.Initialize();
            _stateStack.Push(_mainMenu);

            _newOfferMenu = _menuProvider.GetMenuNow<NewOfferMenu>("UI_NewOfferMenu");
            _newOfferMenu.mainMenu = _mainMenu;
            _newOfferMenu.Initialize();

            _factionsMenu = _menuProvider.GetMenuNow<FactionsMenu>("UI_Factions");
            _factionsMenu.mainMenu = _mainMenu;
            _factionsMenu.Initialize();

            _buildMenu = _menuProvider.GetMenuNow<BuildMenu>("UI_BuildMenu");
            _buildMenu.mainMenu = _mainMenu;
            _buildMenu.Initialize();

            _baseCampMenu = _menuProvider.GetMenuNow<BaseCampMenu>("UI_BaseCampMenu");
            _baseCampMenu.Initialize();

            _squadMenu = _menuProvider.GetMenuNow<SquadMenu>("UI_SquadMenu");
            _squadMenu.mainMenu = _mainMenu;
            _squadMenu.Initialize();

            _arenasMenu = _menuProvider.GetMenuNow<ArenasMenu>("UI_ArenasMenu");
            _arenasMenu.mainMenu = _mainMenu;
            _arenasMenu.Initialize();

            _questGroupMenu = _menuProvider.GetMenuNow<QuestGroupMenu>("UI_QuestMenu");
            _questGroupMenu.MainMenu = _mainMenu;
            _questGroupMenu.Initialize();

            _rankingMenu = _menuProvider.GetMenuNow<RankingMenu>("UI_RankingMenu");
            _rankingMenu.MainMenu = _mainMenu;
            _rankingMenu.Initialize();

            _shopMenu = _menuProvider.GetMenuNow<ShopMenu>("UI_ShopMenu");
            _shopMenu.mainMenu = _mainMenu;
            _shopMenu.Initialize();
            // The shop starts with no purchase callback.
            _shopMenu.SetPurchaseSuccessCallback(null);

            _createFactionMenu = _menuProvider.GetMenuNow<CreateFactionMenu>("UI_CreateFactionMenu");
            _createFactionMenu.mainMenu = _mainMenu;
            _createFactionMenu.Initialize();

            _ownFactionMenu = _menuProvider.GetMenuNow<OwnFactionMenu>("UI_OwnFactionMenu");
            _ownFactionMenu.mainMenu = _mainMenu;
            _ownFactionMenu.Initialize();

            _combatLogMenu = _menuProvider.GetMenuNow<CombatLogMenu>("UI_CombatLogMenu");
            _combatLogMenu.mainMenu = _mainMenu;
            _combatLogMenu.Initialize();

            _settingsMenu = _menuProvider.GetMenuNow<SettingsMenu>("UI_SettingsMenu");
            _settingsMenu.mainMenu = _mainMenu;
            _settingsMenu.Initialize();

            _chatMenu = _menuProvider.GetMenuNow<ChatMenu>("UI_ChatMenu");
            _chatMenu.Initialize();

            _nicknameMenu = _menuProvider.GetMenuNow<NicknameMenu>("UI_Nickname_Popup");
            _nicknameMenu.Initialize();

            _ratePopup = _menuProvider.GetMenuNow<RatePopup>("UI_RatePopup");
            _ratePopup.Initialize();

            // The horde event main, ranking, reward and end menus are fetched but not initialized
            // here. GoToGeneric initializes a menu on first show when IsInitialized is false.
            _hordeEventMainMenu = _menuProvider.GetMenuNow<HordeEventMainMenu>("UI_HordeEventMainMenu");

            _hordeEventRankingMenu = _menuProvider.GetMenuNow<HordeEventRankingMenu>("UI_HordeEventRankingMenu");

            _hordeEventRewardMenu = _menuProvider.GetMenuNow<HordeEventRewardMenu>("UI_HordeEventRewardMenu");

            _hordeEventOfferMenu = _menuProvider.GetMenuNow<HordeEventOfferMenu>("UI_HordeEventOfferMenu");
            _hordeEventOfferMenu.Initialize();
            _hordeEventEndMenu = _menuProvider.GetMenuNow<HordeEventEndMenu>("UI_HordeEventEndMenu");

            _claimSeasonRewardMenu = _menuProvider.GetMenuNow<ClaimSeasonRewardsPopup>("UI_ClaimSeasonRewardsPopup");
            _claimSeasonRewardMenu.Initialize();

            _claimEventRewardMenu = _menuProvider.GetMenuNow<HordeEventClaimRewardsMenu>("UI_HordeEventClaimRewardsMenu");
            _claimEventRewardMenu.Initialize();
        }

        /// <summary>
        /// Go to Shop and select a specific section
        /// </summary>
        /// <param name="section">The section to select automatically</param>
        public void TransitionToShop(ShopMenu.Section section)
        {
            // Shows the shop through the normal route first, then selects the section on the menu
            // now shown.
            TransitionTo(EState.Shop);

            if (_shopMenu != null)
            {
                _shopMenu.SetCurrentSection(section);
            }
        }

        /// <summary>
        /// Routes a state to its entry method. It does not push onto the menu stack; stacking is
        /// done separately through StackMenu.
        /// </summary>
        public void TransitionTo(EState newState)
        {
            switch (newState)
            {
                case EState.Build:
                    GoToBuild();
                    break;
                // Only records the target state; no menu is shown or hidden.
                case EState.Building:
                    _state = EState.Building;
                    break;
                // All three edit variants enter the same edit mode, and GoToEdit stores Edit as
                // the state.
                case EState.Edit:
                case EState.BuildImprovement:
                case EState.EditImprovement:
                    GoToEdit();
                    break;
                case EState.SearchFactions:
                    GoToSearchFactions();
                    break;
                case EState.Management:
                    GoToManagement();
                    break;
                case EState.Arenas:
                    GoToArenas();
                    break;
                case EState.HordeEventGameplay:
                    GoToEventGamePlay();
                    break;
                // Own faction always starts from a stack holding only the main menu.
                case EState.OwnFaction:
                    CleanStackToMainMenu();
                    GoToGeneric(newState, GetMenuAssociatedToState(newState));
                    break;
                // These two also cancel a pending tutorial enable, which GoToGeneric does only
                // when asked.
                case EState.Ranking:
                case EState.BattleLog:
                    GoToGeneric(newState, GetMenuAssociatedToState(newState), true);
                    break;
                case EState.Squad:
                case EState.Quests:
                case EState.Shop:
                case EState.CreateFaction:
                case EState.NewOfferMenu:
                case EState.Settings:
                case EState.Chat:
                case EState.Nickname:
                case EState.HordeEvent:
                case EState.HordeEventRanking:
                case EState.HordeEventReward:
                case EState.HordeEventOfferMenu:
                case EState.HordeEventEndMenu:
                case EState.ClaimSeason:
                case EState.ClaimEvent:
                case EState.Rate:
                    GoToGeneric(newState, GetMenuAssociatedToState(newState));
                    break;
                // Map and Battle land here: the assert fires and no transition happens.
                default:
                    Debug.Assert(false, "TransitionTo in MainMenu isn't defined for the state " + newState);
                    break;
            }
        }

        /// <summary>
        /// The state must map to a menu. Edit, its improvement variants, HordeEventGameplay, Map
        /// and Battle all get null from GetMenuAssociatedToState.
        /// </summary>
        public void BindModelToState(Frameworks.MVC.IModel model, EState state)
        {
            GetMenuAssociatedToState(state).BindModel(model);
        }

        /// <summary>
        /// Build and Building share the build menu. States driven by the base camp view rather than
        /// a menu return null.
        /// </summary>
        public Menu GetMenuAssociatedToState(EState state)
        {
            switch (state)
            {
                case EState.Build:
                case EState.Building:
                    return _buildMenu;
                case EState.Edit:
                case EState.BuildImprovement:
                case EState.EditImprovement:
                    return null;
                case EState.Management:
                    return _mainMenu;
                case EState.Squad:
                    return _squadMenu;
                case EState.Arenas:
                    return _arenasMenu;
                case EState.Ranking:
                    return _rankingMenu;
                case EState.Quests:
                    return _questGroupMenu;
                case EState.Shop:
                    return _shopMenu;
                case EState.SearchFactions:
                    return _factionsMenu;
                case EState.CreateFaction:
                    return _createFactionMenu;
                case EState.OwnFaction:
                    return _ownFactionMenu;
                case EState.BattleLog:
                    return _combatLogMenu;
                case EState.NewOfferMenu:
                    return _newOfferMenu;
                case EState.Settings:
                    return _settingsMenu;
                case EState.Chat:
                    return _chatMenu;
                case EState.Nickname:
                    return _nicknameMenu;
                case EState.Rate:
                    return _ratePopup;
                case EState.HordeEvent:
                    return _hordeEventMainMenu;
                case EState.HordeEventRanking:
                    return _hordeEventRankingMenu;
                case EState.HordeEventReward:
                    return _hordeEventRewardMenu;
                case EState.HordeEventOfferMenu:
                    return _hordeEventOfferMenu;
                case EState.HordeEventEndMenu:
                    return _hordeEventEndMenu;
                case EState.HordeEventGameplay:
                    return null;
                case EState.ClaimEvent:
                    return _claimEventRewardMenu;
                case EState.ClaimSeason:
                    return _claimSeasonRewardMenu;
                default:
                    Debug.Assert(false, "Menu not defined for state " + state);
                    return null;
            }
        }

        /// <summary>
        /// Confirmation popup whose accept callback quits the application.
        /// </summary>
        void ShowExitPopup()
        {
            ConfirmationPopup popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            popup.Initialize();
            popup.SetLocalPosition(Vector3.zero);

            popup.SetAcceptCallback(() => {
                Application.Quit();
            });
            string description = LocalizationSystem.Localize("UI_ASK_EXIT", LocalizationSystem.ECategory.UI);
            popup.SetDescription(description);
            popup.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
            popup.Show(false);
        }

        /// <summary>
        /// Pops the top menu, re-enters the state of the menu now on top, and hides the popped menu
        /// last. Example: with Settings above Squad above Main, it pops Settings and runs
        /// TransitionTo(Squad), which hides the menus HideAllMenus knows and shows Squad. It then
        /// hides Settings, which HideAllMenus does not cover.
        /// </summary>
        public void GoBack()
        {
            // With only the main menu left there is nothing to go back to.
            if (_stateStack.Count > 1)
            {
                var menu = PopMenu();

                TransitionTo(_stateStack.Peek().State);

                menu.Hide(false);
            }
        }

        /// <summary>
        /// A menu whose State is Management resets the stack to the main menu instead of being
        /// pushed. Other menus are pushed as given, with no check for one already on the stack.
        /// </summary>
        public void StackMenu(Menu menu)
        {
            if (menu.State == EState.Management)
            {
                CleanStackToMainMenu();
            }
            else
            {
                _stateStack.Push(menu);
            }

            PrintStack("MENU STACKED: " + menu.name + " STATE " + menu.State + " `´");
        }

        /// <summary>
        /// Returns the menu at the top of the stack without pop it out
        /// </summary>
        public Menu PeekMenu()
        {
            // On an empty stack it returns the main menu without refilling the stack, unlike the
            // CurrentState getter.
            if (_stateStack.Count <= 0)
            {
                return _mainMenu;
            }

            return _stateStack.Peek();
        }

        /// <summary>
        /// Leaves exactly one entry, the main menu; the popup stack is not touched.
        /// </summary>
        public void CleanStackToMainMenu()
        {
            _stateStack.Clear();
            _stateStack.Push(_mainMenu);
        }

        /// <summary>
        /// The popup is assigned to a MenuPopupController instance, so it is associated to a current state/menu
        /// </summary>
        public void StackPopup(PopupMenu popup)
        {
            // Logs before pushing, so the dump shows the stack as it was before this popup.
            PrintStack("POPUP STACKED: " + popup.name);
            _popupStack.Push(popup);
        }

        /// <summary>
        /// Returns null on an empty popup stack instead of throwing. The log is printed before the
        /// pop.
        /// </summary>
        public PopupMenu PopPopupMenu()
        {
            PrintStack("REMOVE POPUP");
            return _popupStack.Count > 0 ? _popupStack.Pop() : null;
        }

        /// <summary>
        /// Never removes the bottom entry: with one entry or none it returns null and leaves the
        /// stack as it is.
        /// </summary>
        public Menu PopMenu()
        {
            Menu returnItem = null;
            if (_stateStack.Count > 1)
            {
                returnItem = _stateStack.Pop();
                PrintStack("REMOVE MENU");
            }
            return returnItem;
        }

        /// <summary>
        /// Returns early if already in Build. It hides the side menus and the main menu's two side
        /// areas but leaves the main menu itself shown, cancels any pending tutorial enable, then
        /// shows the build menu.
        /// </summary>
        void GoToBuild()
        {
            if (_state == EState.Build)
            {
                return;
            }

            _state = EState.Build;

            _baseCampMenu.Hide(false);
            _squadMenu.Hide(false);
            _arenasMenu.Hide(false);
            _questGroupMenu.Hide(false);
            _shopMenu.Hide(false);

            _mainMenu.HideRightArea(false);
            _mainMenu.HideLeftArea(false);

            StopWaitAndEnableTutorial();

            _buildMenu.Show(false);
        }

        /// <summary>
        /// Players whose nick is "guest" must pick a nickname first. OnSuccess is assigned, not
        /// added, so each visit replaces the previous handler. On success the flow re-enters
        /// through TransitionTo: to the search if the player is not in a clan, otherwise to their
        /// own faction.
        /// </summary>
        void GoToSearchFactions()
        {
            if (_userController.GetNick() == "guest")
            {
                _nicknameMenu.Initialize();
                _nicknameMenu.OnSuccess = () =>
                {
                    _nicknameMenu.Hide(false);

                    if (!_clanSystem.IsMember())
                    {
                        // Re-enters the search route. If the nick were still "guest", this would
                        // show the nickname menu again.
                        TransitionTo(EState.SearchFactions);
                    }
                    else
                    {
                        TransitionTo(EState.OwnFaction);
                    }
                };

                _nicknameMenu.Show(false);
            }
            else
            {
                GoToGeneric(EState.SearchFactions, _factionsMenu);
            }
        }

        void OnSquadMenuHide()
        {
            // Restores both side areas of the main menu and returns to management.
            _mainMenu.ShowRightArea(false);
            _mainMenu.ShowLeftArea(false);
            GoToManagement();
        }

        /// <summary>
        /// Resets the menu stack and hands control to the base camp view's horde event mode. No
        /// menu is shown, and the other menus are not hidden here.
        /// </summary>
        void GoToEventGamePlay()
        {
            CleanStackToMainMenu();

            _baseCampController.View.EnterHordeEvent();

            _state = EState.HordeEventGameplay;
        }

        /// <summary>
        /// Repeated edit requests do nothing. Otherwise it enters edit mode on the base camp view
        /// and then hides every menu, including the whole main menu.
        /// </summary>
        void GoToEdit()
        {
            if (_state == EState.Edit)
            {
                return;
            }

            _state = EState.Edit;

            _baseCampController.View.EnterEditMode();

            HideAllMenus();
        }

        /// <summary>
        /// HideAllMenus(false) keeps the main menu's left area and hides only its right area, so
        /// the left area stays visible beside the arenas menu.
        /// </summary>
        void GoToArenas()
        {
            if (_state == EState.Arenas)
            {
                return;
            }

            _state = EState.Arenas;

            HideAllMenus(false);

            _mainMenu.UpdateArenaHomeButton();
            _arenasMenu.Show(false);
        }

        /// <summary>
        /// Has no early return, so it always re-runs. HideAllMenus(false, false) hides the other
        /// menus but leaves the main menu untouched; the main menu is then shown with both side
        /// areas. The room is deselected before management mode is entered, and the tutorial
        /// coroutine is stopped before a new one starts, so only one is pending.
        /// </summary>
        void GoToManagement()
        {
            _state = EState.Management;

            HideAllMenus(false, false);

            _mainMenu.Show(false);
            _mainMenu.UpdateArenaHomeButton();

            _mainMenu.ShowRightArea(false);
            _mainMenu.ShowLeftArea(false);

            _baseCampController.View.ForceDeselectPreviousRoom();
            _baseCampController.View.EnterManagementMode();

            _baseCampMenu.Show(false);

            StopWaitAndEnableTutorial();
            StartWaitAndEnableTutorial();
        }

        /// <summary>
        /// Stores the state, hides the known menus including the whole main menu, initializes the
        /// target on first use and shows it. A menu that HideAllMenus also covers is hidden and
        /// then shown again in the same call.
        /// </summary>
        void GoToGeneric(EState state, Menu menu, bool needsToStopOnTutorial = false)
        {
            _state = state;

            HideAllMenus();

            if (needsToStopOnTutorial)
                StopWaitAndEnableTutorial();

            if (!menu.IsInitialized)
                menu.Initialize();

            menu.Show(false);
        }

        /// <summary>
        /// Unity cannot start a coroutine on an inactive GameObject, so the start is skipped there
        /// and no tutorial is enabled.
        /// </summary>
        void StartWaitAndEnableTutorial()
        {
            if (gameObject.activeInHierarchy)
                _waitAndEnableTutorialCoroutine = StartCoroutine(WaitAndEnableTutorial());
        }

        /// <summary>
        /// Waits one frame, then enables the PVP tutorial only if the state is still Management and
        /// the tutorial allows it. Any transition away during that frame cancels it.
        /// </summary>
        IEnumerator WaitAndEnableTutorial()
        {
            yield return null;

            if (_state != EState.Management)
                yield break;

            if (_pvpTutorial.CanBeEnabled())
                _pvpTutorial.Enable();
        }

        /// <summary>
        /// Does nothing when no run is pending; otherwise stops it and clears the handle.
        /// </summary>
        void StopWaitAndEnableTutorial()
        {
            if (_waitAndEnableTutorialCoroutine != null)
            {
                StopCoroutine(_waitAndEnableTutorialCoroutine);
                _waitAndEnableTutorialCoroutine = null;
            }
        }

        /// <summary>
        /// True when the base camp menu's defense log counter is above zero.
        /// </summary>
        public bool IsDefenseLogFilled()
        {
            return _baseCampMenu.DefenseLogCounter > 0;
        }

        /// <summary>
        /// Reacts to the bus event for a call made from another device; the event content is not
        /// read. The loading popup is hidden first so it does not stay over the prompt. The cancel
        /// button is disabled and accept restarts through RestartManager, so restart is the only
        /// way on.
        /// </summary>
        private void OnAnotherDeviceCallback(IMessageBusEvent messageEvent)
        {
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.Hide(false);

            ConfirmationPopup popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            popup.Initialize();
            popup.SetLocalPosition(Vector3.zero);

            popup.SetAcceptCallback(_restartManager.Restart);
            string description = LocalizationSystem.Localize("UI_TWO_DEVICES_ERROR_DESC", LocalizationSystem.ECategory.UI);
            popup.SetDescription(description);
            popup.SetAcceptText(Language.Get("UI_ACCEPT"));
            popup.DisableCancelButton();
            popup.Show(false);
        }

        /// <summary>
        /// A coroutine, so it runs only when the caller passes it to StartCoroutine. WaitForSeconds
        /// uses scaled time, so with Time.timeScale at 0 the transition waits until time resumes.
        /// </summary>
        public IEnumerator GoToMenuWithDelay(float delay, EState state)
        {
            yield return new WaitForSeconds(delay);

            TransitionTo(state);
        }

        /// <summary>
        /// Activates the buildingGrid object; HideBuildingGrid deactivates it.
        /// </summary>
        public void ShowBuildingGrid()
        {
            buildingGrid.SetActive(true);
        }

        public void HideBuildingGrid()
        {
            buildingGrid.SetActive(false);
        }

        /// <summary>
        /// Each menu is hidden only when the assertion system's IsEqual check against null returns
        /// false. The factions menu is hidden with true, unlike the others. Not covered here:
        /// ranking, combat log, create faction, settings, horde event ranking and both claim menus.
        /// </summary>
        void HideAllMenus(bool hideLeftArea = true, bool hideRightArea = true)
        {
            if (!_assertionSystem.IsEqual(null, _baseCampMenu, "_baseCampMenu is empty"))
            {
                _baseCampMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _squadMenu, "_squadMenu is empty"))
            {
                _squadMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _arenasMenu, "_arenasMenu is empty"))
            {
                _arenasMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _questGroupMenu, "_questGroupMenu is empty"))
            {
                _questGroupMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _shopMenu, "_shopMenu is empty"))
            {
                _shopMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _buildMenu, "_buildMenu is empty"))
            {
                _buildMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _factionsMenu, "_factionsMenu is empty"))
            {
                _factionsMenu.Hide(true);
            }

            if (!_assertionSystem.IsEqual(null, _ownFactionMenu, "_ownFactionMenu is empty"))
            {
                _ownFactionMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _ratePopup, "_ratePopup is empty"))
            {
                _ratePopup.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _newOfferMenu, "_newOfferMenu is empty"))
            {
                _newOfferMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _nicknameMenu, "_nicknameMenu is empty"))
            {
                _nicknameMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _chatMenu, "_chatMenu is empty"))
            {
                _chatMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _hordeEventMainMenu, "_hordeEventMainMenu is empty"))
            {
                _hordeEventMainMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _hordeEventEndMenu, "_hordeEventEndMenu is empty"))
            {
                _hordeEventEndMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _hordeEventOfferMenu, "_hordeEventOfferMenu is empty"))
            {
                _hordeEventOfferMenu.Hide(false);
            }

            if (!_assertionSystem.IsEqual(null, _hordeEventRewardMenu, "_hordeEventRewardMenu is empty"))
            {
                _hordeEventRewardMenu.Hide(false);
            }

            // The main menu depends on the flags. Both true hides it whole, only hideLeftArea
            // hides the left area, only hideRightArea hides the right area, and both false leave
            // it untouched. For example, GoToArenas passes (false), so only the right area is
            // hidden.
            if (!_assertionSystem.IsEqual(null, _mainMenu, "_mainMenu is empty"))
            {
                if (hideLeftArea && hideRightArea)
                {
                    _mainMenu.Hide(false);
                }
                else if (hideLeftArea)
                {
                    _mainMenu.HideLeftArea(false);
                }
                else if (hideRightArea)
                {
                    _mainMenu.HideRightArea(false);
                }
            }
        }

        /// <summary>
        /// Debug dump of both stacks, popups first, then menus. Stack enumeration runs from the
        /// top, so index 0 is the most recently pushed entry.
        /// </summary>
        private void PrintStack(string title = "")
        {
            // Returns at once unless _printStack is true.
            if (!_printStack)
            {
                return;
            }

            string s = "#MENU STACK# " + title + "\n";
            s += "=== UI STACK ===";
            s += "\nPopups: ";
            int c = 0;
            foreach (PopupMenu popup in _popupStack)
            {
                s += "\n    " + (c++) + " " + popup.name;
            }
            c = 0;
            s += "\n \nMenus: ";
            foreach (Menu menu in _stateStack)
            {
                s += "\n    " + (c++) + " " + menu.name + " with state " + menu.State;
            }
            Debug.Log(s);
        }

    }

}
