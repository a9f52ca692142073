/*
 * Drives the base camp's main HUD menu. It switches its buttons between the full layout and the
 * arena-only layout, shows and hides the left and right areas, and maps button clicks to UI state
 * transitions. When the menu is shown, it refreshes the edit badge, the welcome-sale button and
 * the horde-event button from injected systems, then refreshes the base camp menu's notifications.
 * BaseCampMenu arrives through a callback in InitializeMenu. The contextual room widget and the
 * two side areas take turns: showing the widget hides the areas, and hiding it can bring them
 * back.
 */
using Zaltanix.Core.Game.Base.Model.Offers.PremiumPlus;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.HordeEvent.Events;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.Systems.Offer;
using Zaltanix.Zombies.UI.Widgets;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Frameworks.CombatLog.Systems;
using zaltanix.coreserver.controllers;
using zaltanix.ui;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.UI.Widgets.Buttons;
using Zaltanix.Zombies.UI.Menus.HordeEvent;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
    public class MainMenu : Menu
    {
        [SerializeField] private GameObject _clanButton;
        [SerializeField] private GameObject _arenaButton;
        [SerializeField] private SquadMenuButton _squadButton;
        [SerializeField] private GameObject _editButton;
        [SerializeField] private BuildMenuButton _buildButton;
        [SerializeField] private GameObject _shopButton;
        [SerializeField] private WelcomeSaleButton _welcomeSaleButton;
        [SerializeField] private HordeEventShopButton _hordeEventShopButton;

        /// <summary>
        /// The two Doozy elements that group the HUD buttons on each side; they are hidden while
        /// the contextual room widget is open.
        /// </summary>
        [SerializeField] private DoozyUI.UIElement rightArea;
        [SerializeField] private DoozyUI.UIElement leftArea;

        // notifications
        [Header("Notifications")]
        public GameObject editNotificationContainer;
        public TextMeshProUGUI editNotificationLabel;

        // map button
        [Header("Map Button")]
        public Image mapButtonIconRenderer;
        public Sprite mapSprite;
        public Sprite homeSprite;
        
        //contextual room menu
        [Header("Contextual room menu")]
        public ContextualRoomWidget ContextualRoomWidget;
        
        /// <summary>
        /// These are filled by Zenject injection, so every method below that uses them has to run
        /// after injection has finished.
        /// </summary>
        [Inject] private BaseCampController _baseCampController;
        [Inject] private zaltanix.kernel.Kernel _kernel;
        [Inject] private Zaltanix.Game.GameStaticModel _gameStaticModel;
        [Inject] private RoomSystem _roomSystem;
        [Inject] private IWarehouse<QuestGroup> _questGroups;
        [Inject] private ICombatLogSystem _combatLogSystem;
        [Inject] private ClanSystem _clanSystem;
        [Inject] private MenuProvider _menuProvider;
        [Inject] private HordeEventSystem _hordeEventSystem;
        [Inject] private AssertionSystem _assertionSystem;
        [Inject] private IWarehouse<ISale> _sales;
        [Inject] private ServerTimeController _timeController;
        
        /// <summary>
        /// This is assigned only when the GetMenu callback in InitializeMenu runs.
        /// UpdateButtonsRelevantInfo uses it without a null check, so it has to be set before the
        /// menu is first shown.
        /// </summary>
        private BaseCampMenu _baseCampMenu;

        #region Override Methods

        protected override void InitializeMenu()
        {
            // Widgets are enabled before the BaseCampMenu lookup, so the welcome-sale button can
            // already appear while the callback is still pending.
            EnableWidgets();
            _menuProvider.GetMenu<BaseCampMenu>("UI_BaseCampMenu", menu =>
            {
                _baseCampMenu = menu;
            });
        }

        protected override void SubscribeInternal()
        {
            // Each subscribe call is matched in UnsubscribeInternal; keep the two lists paired so
            // handlers are not registered twice or left behind.
            _welcomeSaleButton.SubscribeToEvents();
            ContextualRoomWidget.SubscribeToEvents();
        }

        protected override void UnsubscribeInternal()
        {
            _welcomeSaleButton.UnSubscribeToEvents();
            ContextualRoomWidget.UnSubscribeToEvents();
        }
        
        #endregion

        private void CheckActiveMenu()
        {
            // When this assertion branch is taken, the menu object is reactivated and shown, so
            // the area or widget change that follows acts on an active object.
            if (_assertionSystem.IsFalse(gameObject.activeInHierarchy, "MainMenu is not enabled."))
            {
                gameObject.SetActive(true);
                Show();
            }
        }
        
        public void ShowLeftArea(bool instantly)
        {
            CheckActiveMenu();
            leftArea.Show(instantly);
        }

        public void ShowRightArea(bool instantly)
        {
            CheckActiveMenu();
            rightArea.Show(instantly);
        }
        
        public void HideLeftArea(bool instantly)
        {
            CheckActiveMenu();
            leftArea.Hide(instantly);
        }

        public void HideRightArea(bool instantly)
        {
            CheckActiveMenu();
            rightArea.Hide(instantly);
        }

        public void EnableWidgets()
        {
            _arenaButton.SetActive(true);
            _clanButton.SetActive(true);
            _squadButton.gameObject.SetActive(true);
            _editButton.SetActive(true);
            _buildButton.gameObject.SetActive(true);
            _shopButton.SetActive(true);

            // EnableWidgets only turns the sale button on when a sale is running and never turns
            // it off; it also leaves the horde-event button unchanged.
            var sale = FindFirstAvailableSale();
            if (sale != null)
                EnableWelcomSaleButton(sale);
        }
        
        public void EnableBuildButton()
        {
            _buildButton.gameObject.SetActive(true);
        }
        
        public void EnableArenaButton()
        {
            // Arena-only layout: everything is switched off first, including the sale and horde
            // buttons, then only the arena button is re-enabled and the left area is shown with
            // instantly set to false.
            DisableWidgets();
            _arenaButton.SetActive(true);
            leftArea.Show(false);
        }

        protected override void CleanMenu()
        {
            
        }

        public void DisableWidgets()
        {
            _clanButton.SetActive(false);
            _arenaButton.SetActive(false);
            _squadButton.gameObject.SetActive(false);
            _editButton.SetActive(false);
            _buildButton.gameObject.SetActive(false);
            _shopButton.SetActive(false);
            DisableWelcomeSaleButton();
            DisableHordeEventShopButton();
        }
        
        public void EnableWelcomSaleButton(ISale sale)
        {
            // The cast to the concrete Sale type throws InvalidCastException if the warehouse
            // holds another ISale implementation.
            _welcomeSaleButton.UpdateView((Zaltanix.Zombies.Model.Sales.Sale)sale);
            _welcomeSaleButton.gameObject.SetActive(true);
        }

        public void DisableWelcomeSaleButton()
        {
            _welcomeSaleButton.gameObject.SetActive(false);
            _welcomeSaleButton.Clean();
        }
        
        public void EnableHordeEventShopButton()
        {
            _hordeEventShopButton.gameObject.SetActive(true);
        }
        
        public void DisableHordeEventShopButton()
        {
            // The horde button is cleaned before it is deactivated, while the sale button above is
            // deactivated first and then cleaned.
            _hordeEventShopButton.Clean();
            _hordeEventShopButton.gameObject.SetActive(false);
        }
        
        public void OnBuildButtonClicked()
        {
            uo.TransitionTo(UIController.EState.Build);
        }
        
        public void OnNewOfferClicked()
        {
            uo.TransitionTo(UIController.EState.NewOfferMenu);
        }

        public void OnSettingsClicked()
        {
            uo.TransitionTo(UIController.EState.Settings);
        }

        public void OnChatButtonClicked()
        {
            uo.TransitionTo(UIController.EState.Chat);
        }

        public void OnBattleLogButtonClicked()
        {
            uo.TransitionTo(UIController.EState.BattleLog);
        }
        
        public void OnShopMenuButtonClicked()
        {
            uo.TransitionTo(UIController.EState.Shop);
        }

        public void OnPremiumPlusButtonClicked()
        {
            // The map icon is reset to the map sprite before the shop transition.
            mapButtonIconRenderer.sprite = mapSprite;
            OnShopMenuButtonClicked();
        }

        public void OnFactionsMenuButtonClicked()
        {
            // Non-members go to the faction search, members go to their own faction.
            if (!_clanSystem.IsMember())
                uo.TransitionTo(UIController.EState.SearchFactions);
            else
                uo.TransitionTo(UIController.EState.OwnFaction);
        }
        
        public void OnSearchFactionsMenuButtonClicked()
        {
            uo.TransitionTo(UIController.EState.SearchFactions);
        }
        
        public void OnOwnFactionMenuButtonClicked()
        {
            uo.TransitionTo(UIController.EState.OwnFaction);
        }

        public void OnCreateFactionMenuButtonClicked()
        {
            uo.TransitionTo(UIController.EState.CreateFaction);
        }

        public void OnSquadButtonClicked()
        {
            uo.TransitionTo(UIController.EState.Squad);
        }

        public void OnEditModeButtonClicked()
        {
            uo.TransitionTo(UIController.EState.Edit);
        }

        public void OnArenasMenuButtonClicked()
        {
            // Acts as a toggle: if the arenas are already current, it goes back; otherwise it
            // opens them. Both paths then refresh the map button.
            if (uo.CurrentState == UIController.EState.Arenas)
                uo.GoBack();
            else
            {
                uo.TransitionTo(UIController.EState.Arenas);
            }
            UpdateArenaHomeButton();
        }

        public void UpdateArenaHomeButton()
        {
            // TargetState is read rather than CurrentState, so the icon follows the pending
            // destination. For example, pressing the map button from Management targets Arenas,
            // which gives a black home icon and hides the clan button. Pressing it again goes
            // back, which restores the white map icon and the clan button.
            if (uo.TargetState == UIController.EState.Arenas)
            {
                mapButtonIconRenderer.sprite = homeSprite;
                mapButtonIconRenderer.color = Color.black;
                _clanButton.SetActive(false);
            }
            else
            {
                _clanButton.SetActive(true);
                mapButtonIconRenderer.sprite = mapSprite;
                mapButtonIconRenderer.color = Color.white;

                // false closes the room widget without re-showing the side areas.
                HideContextualRoomWidget(false);
            }
        }

        public void OnQuestMenuButtonClicked()
        {
            uo.TransitionTo(UIController.EState.Quests);
        }

        public void OnRankingMenuClicked()
        {
            uo.TransitionTo(UIController.EState.Ranking);
        }
        
        public void OnBackToManagement()
        {
            uo.TransitionTo(UIController.EState.Management);
        }

        protected override void ShowMenu()
        {
            // The clan button is re-enabled here because UpdateArenaHomeButton or DisableWidgets
            // may have hidden it.
            _clanButton.SetActive(true);
            ShowRightArea(false);
            ShowLeftArea(false);

            // The room widget is hidden instantly and the previous room selection is cleared, so
            // the HUD opens with no room context.
            ContextualRoomWidget.Hide(true);
            _baseCampController.View.ForceDeselectPreviousRoom();
            
            UpdateButtonsRelevantInfo();
        }

        protected override void HideMenu()
        {
            
        }

        /// <summary>
        /// Refreshes the build button, the edit badge, the squad button, the sale button and the
        /// horde button in that order, then the base camp notifications.
        /// </summary>
        public void UpdateButtonsRelevantInfo()
        {
            var editModeRelevantItems = 0;

            // 1 - Build Button
            _buildButton.Refresh();

            // 2 - Edit Button
            editModeRelevantItems += CalculateRelevantItemsForEditButton();
            // The badge is shown only for a count above zero, but the label text is written in
            // every case.
            editNotificationContainer.SetActive(editModeRelevantItems > 0);
            editNotificationLabel.text = editModeRelevantItems.ToString();

            // 3 - Squad Button
            _squadButton.Refresh();

            // 4 - Sale Button
            var sale = FindFirstAvailableSale();
            // Unlike EnableWidgets, this also disables the sale button when no sale is running.
            if (sale != null)
                EnableWelcomSaleButton(sale);
            else
                DisableWelcomeSaleButton();
            
            // 5 - HordeEvent Button
            var hasRunningEvents = false;
            var hordeEvent = _hordeEventSystem.GetFirstRunningEvent();
            if (hordeEvent != null)
            {
                hasRunningEvents = true;
            }

            // The order matters: Clean clears any earlier event binding, SetEvent binds the new
            // one, and the object is activated before Initialize runs on it.
            if (hasRunningEvents)
            {
                _hordeEventShopButton.Clean();
                _hordeEventShopButton.SetEvent(hordeEvent);
                EnableHordeEventShopButton();
                _hordeEventShopButton.Initialize();
            }
            else
            {
                DisableHordeEventShopButton();
            }

            //Building notifications
            _baseCampMenu.RefreshNotifications(true);
        }

        private int CalculateRelevantItemsForEditButton()
        {
            var editModeRelevantItems = 0;
            
            return editModeRelevantItems;
        }

        /// <summary>
        /// Returns the first sale in warehouse enumeration order whose window contains the server
        /// time, with both ends inclusive. For a sale from 100 to 200, time 200 returns it and time
        /// 201 skips it. It returns null when the warehouse is empty or no sale matches.
        /// </summary>
        private ISale FindFirstAvailableSale()
        {
            foreach (var sale in _sales)
            {
                if (sale.StartTime > _timeController.Time)
                    continue;
                if (sale.EndTime < _timeController.Time)
                    continue;
                return sale;
            }

            return null;
        }

        #region Contextual Room Menu

        public void ShowContextualRoomWidget(Model.Rooms.RoomModel room)
        {
            // Both side areas are hidden with animation before the widget shows the room, so they
            // do not overlap.
            HideRightArea(false);
            HideLeftArea(false);
            
            ContextualRoomWidget.Show(room);
        }
        
        public bool IsContextualRoomWidgetShown()
        {
            return ContextualRoomWidget.IsShown;
        }

        public void HideContextualRoomWidget(bool showRightArea = true)
        {
            // The early return keeps the side areas from being re-shown when no widget is open.
            if (!ContextualRoomWidget.IsShown)
                return;
            
            // With the default of true, both side areas come back; UpdateArenaHomeButton passes
            // false to keep them as they are.
            if (showRightArea)
            {
                ShowRightArea(false);
                ShowLeftArea(false);
            }

            // Makes sure the menu object is active before the widget's hide call runs.
            CheckActiveMenu();
            ContextualRoomWidget.Hide();
        }

        #endregion
    }
}
