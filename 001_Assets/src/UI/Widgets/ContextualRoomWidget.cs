/*
 * Drives the context panel for a selected room: its name and level, and either upgrade offers
 * (premium and resource prices), a warning, or a premium offer to finish the current construction.
 * Show stores the RoomModel, creates the shared confirmation popup once, resets the cached costs
 * to -1 and calls CheckRoomState, which chooses between the building and the default layout. Offer
 * clicks open the confirmation popup. An accepted offer passes through ResourcesController checks
 * before RoomSystem builds or finishes the room, and then the room view and this panel are
 * refreshed. While construction runs, Update recalculates the finish price on a timer. A
 * RoomBuildFinishedEvent re-runs CheckRoomState, which reads RoomModel, so Show must come before
 * that event arrives.
 */
using zaltanix.api;
using zaltanix.buildings;
using zaltanix.ui;
using Zaltanix;
using Zaltanix.Core.Game.Base.Actions;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies;
using Zaltanix.Zombies.API.Response;
using Zaltanix.Zombies.Communication;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Messaging;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Systems.Rooms.Events;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Systems.InventorySystems;
using Zaltanix.Zombies.Model.Inventory;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.ViewLocators;
using Zaltanix.Zombies.Views.Rooms;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class ContextualRoomWidget : Widget, IEventSubscriber
    {
	    public PriceButton PremiumOfferButton;
        public PriceButton ResourcesOfferButton;
        public TMPro.TextMeshProUGUI RoomNameLabel;
        public FormattedLocalizedLabel RoomLevelLabel;
        public FormattedLocalizedLabel RoomWarningMessage;
        public LocalizedLabel PremiumOfferTitle;
        public GameObject FreeCrossImage;
        
        /// <summary>
        /// Seconds between recalculations of the finish-building price while _isTicking is set; 0.5
        /// gives about two refreshes per second.
        /// </summary>
        [Header("For Finish Building offer checking")]
        [Range(0, 1)]
        public float UpdateCycle;
        public bool IsSubscribed { get; private set; }
     
        public DoozyUI.UIElement UiElement;
        public bool IsShown { get; private set; }
        /// <summary>
        /// True only while the room is under construction and the panel is updating the finish
        /// price.
        /// </summary>
        private bool _isTicking = false;
        private float _timeElapsed = 0.0f;
        
        public RoomModel RoomModel { get; private set; }
        
        /// <summary>
        /// Cost caches, with -1 meaning not available; ShowConfirmPopUp ignores any amount of zero
        /// or less, so an offer with a -1 cost opens nothing.
        /// </summary>
        private string _resourceId;
        private int _resourceCost;
        private string _premiumResourceId;
        private int _premiumCost;
        private int _finishBuildingPremiumCost;

        [Inject] private BaseCampController _baseCampController;
        [Inject] private BuildingsController _buildingsController;
        [Inject] private ResourcesController _resourcesController;
        [Inject] private RoomSystem _roomSystem;
        [Inject] private MenuProvider _menuProvider;
        [Inject] private IWarehouse<Building> _buildingWarehouse;
        [Inject] private BattleController _battleController;
        [Inject] private RoomController _roomsController;
        [Inject] private TutorialSystem _tutorialSystem;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        private ConfirmationPopup _confirmationPopup;
        private bool _isSubscribed;
        private System.IDisposable _subscription;

        protected override void InitializeWidget()
        {
            IsShown = false;
        }

        public void SubscribeToEvents()
        {
            // Guarded by IsSubscribed so the handler is added to the message bus once, no matter
            // how often this is called.
            if(IsSubscribed){ return; }
            _messageBus.Subscribe<RoomBuildFinishedEvent>(OnRoomBuildFinishedEvent);
            IsSubscribed = true;
        }

        private void OnRoomBuildFinishedEvent(IMessageBusEvent obj)
        {
            CheckRoomState();
        }

        public void UnSubscribeToEvents()
        {
            if(!IsSubscribed){ return; }
            _messageBus.UnSubscribe<RoomBuildFinishedEvent>(OnRoomBuildFinishedEvent);
            IsSubscribed = false;
        }

        /// <summary>
        /// Calls UiElement.Show only when the panel is hidden; calling Show again for another room
        /// while visible just rebuilds the content. Ticking is turned off here and turned back on
        /// by SetAsBuilding if needed.
        /// </summary>
        public void Show(RoomModel room, bool instant = false)
        {
    	    RoomModel = room;
    	    _isTicking = false;
            
            if(!IsShown){
                UiElement.Show(instant);
                IsShown = true;
            }

            // The popup is fetched and initialized once and then reused for every later
            // confirmation.
            if(_confirmationPopup == null)
            {
                _confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
                _confirmationPopup.Initialize();
            }

            _resourceCost = -1;
            _premiumCost = -1;
            _finishBuildingPremiumCost = -1;
            
            RoomNameLabel.text = LocalizationSystem.Localize(room.Template.id.ToUpper(), LocalizationSystem.ECategory.Rooms);
            
            _premiumResourceId = _buildingsController.resources.GetPremiumId();
            int roomNextLevel = RoomModel.Level + 1;
            // The resource is chosen for the next level, because offers always concern the upgrade
            // from the current level.
            _resourceId = RoomModel.Building.GetBuildResource(roomNextLevel);
            
            CheckRoomState();
        }
        
        /// <summary>
        /// These two toggle only the private _isSubscribed flag and do not touch the message bus,
        /// which SubscribeToEvents and UnSubscribeToEvents handle through IsSubscribed.
        /// </summary>
        private void Subscribe() {
            if(_isSubscribed)
                return;
            _isSubscribed = true;
        }

        private void Unsubscribe() {
            if(!_isSubscribed)
                return;
            _isSubscribed = false;
        }

        /// <summary>
        /// Level + 1 is the level shown to the player: Level 2 shows 3, while Level -1 gives 0 and
        /// shows the under-construction text. The offer buttons are shown again and the warning is
        /// hidden before branching, so a warning from an earlier room never remains.
        /// </summary>
        private void CheckRoomState()
        {
            int roomNextLevel = RoomModel.Level + 1;
            if (roomNextLevel > 0) {
                RoomLevelLabel.key = "UI_PVE_BATTLE_RESULT_POPUP_LEVEL";
                RoomLevelLabel.Localize(RoomModel.Level+1);
            } else {
                RoomLevelLabel.key = "UI_ROOM_UNDER_CONSTRUCTION";
                RoomLevelLabel.Localize();
            }

            PremiumOfferButton.gameObject.SetActive(true);
            ResourcesOfferButton.gameObject.SetActive(true);
            RoomWarningMessage.gameObject.SetActive(false);
            FreeCrossImage.SetActive(false);
            
	        if (RoomModel.Building.IsBuilding)
	        {
                SetAsBuilding();
	        }
	        else
	        {
                SetAsDefault(roomNextLevel);
	        }
        }

        /// <summary>
        /// Checks run in this order: main building requirement first, then max level, then prices.
        /// A room that fails both checks therefore shows the main building warning.
        /// </summary>
        private void SetAsDefault(int nextLevel)
        {
	        PremiumOfferTitle.key = "UI_IMPROVE_NOW";
	        PremiumOfferTitle.Localize();
	        
	        Building mainBuilding = _buildingWarehouse.Find(_buildingsController.main_building_id);

            int mainBuildingRequiredLevel = RoomModel.Building.GetMainBuildingRequirement(nextLevel);
            
	        // The main building is never blocked by its own requirement. The required level is
	        // shown plus one, on the same scale as the level label; a requirement of 3 shows "4".
	        if (!RoomModel.Building.Id.Equals(mainBuilding.Id) && mainBuilding.Level < mainBuildingRequiredLevel)
            {
                ShowWarningMessage("UI_ROOM_MENU_MAIN_BUILDING_LEVEL_REQUIRED", (mainBuildingRequiredLevel+1).ToString());
                return;
            }
	        
	        bool isMaxLevel = RoomModel.Level == RoomModel.MaxLevel;
            if (isMaxLevel)
            {
                ShowWarningMessage("UI_ROOM_MAX_LEVEL_REACHED");
                return;
            }
            
            _isTicking = false;
            _finishBuildingPremiumCost = -1; 
            _premiumCost = _buildingsController.CalculateBuildPremiumCost(RoomModel.Building.Id, nextLevel);
        	_resourceCost = RoomModel.Building.GetBuildCost(nextLevel);

            PremiumOfferButton.priceLabel.text = _premiumCost.ToDotSeparated("N0");
            ResourcesOfferButton.priceLabel.text = _resourceCost.ToDotSeparated("N0");
            PremiumOfferTitle.Localize();
        }

        /// <summary>
        /// Only the premium finish offer stays visible. Its price label is filled in by Update and
        /// after a resource build, not here.
        /// </summary>
        private void SetAsBuilding()
        {
            ResourcesOfferButton.gameObject.SetActive(false);
            
            int buildingRemainingTime = _buildingsController.CalculateBuildRemainingTime(RoomModel.Building.Id, RoomModel.Level+1);
            _finishBuildingPremiumCost = _buildingsController.resources.CalculateConversionToPremium("time", buildingRemainingTime);
            _isTicking = true;

	        // During the guided tutorial the finish offer is shown as free;
	        // OnPremiumUpdateButtonClicked then skips the popup and any payment.
	        if (!_tutorialSystem.IsTutorialGuidedFinished)
	        {
                PremiumOfferTitle.key = "UI_FREE";
                FreeCrossImage.SetActive(true);
	        }
	        else
	        {
                PremiumOfferTitle.key = "UI_PREMIUM_FINISH_BUTTON";
	        }
	        
            PremiumOfferTitle.Localize();
        }

        private void ShowWarningMessage(string messageKey, string formattedData=null)
        {
            PremiumOfferButton.gameObject.SetActive(false);
            ResourcesOfferButton.gameObject.SetActive(false);
            RoomWarningMessage.gameObject.SetActive(true);
            RoomWarningMessage.key = messageKey;
            RoomWarningMessage.Localize(formattedData);
        }
        
        public void Hide(bool instant = false)
        {
    	    IsShown = false;
    	    _isTicking = false;
            UiElement.Hide(instant);
        }
        
        /// <summary>
        /// During the tutorial the build finishes at once with no confirmation and no cost, and the
        /// panel closes. Otherwise the premium price matches the current layout: the finish cost
        /// while building, the upgrade cost otherwise.
        /// </summary>
        public void OnPremiumUpdateButtonClicked()
        {
            if(!_tutorialSystem.IsTutorialGuidedFinished)
            {
                _roomSystem.FinishBuildInstantly(RoomModel.Id, false);
                Hide(false);
                return;
            }

	        int priceToShow = RoomModel.Building.IsBuilding ? _finishBuildingPremiumCost : _premiumCost;
	        ShowConfirmPopUp(OnPremiumConfirmUpgradeButtonClick, _premiumResourceId, priceToShow);
		}

		public void OnResourceUpdateClicked()
		{
	        ShowConfirmPopUp(OnResourcesConfirmUpgradeButtonClick, _resourceId, _resourceCost);
		}
        
		public void OnModifyButtonClicked()
		{
			_baseCampController.View.EnterRoomInfoMode(RoomModel);
		}

        // ConfirmationPopup related
        private void ShowConfirmPopUp(ConfirmationPopup.OnClicked onAccept, string resourceId, int amount )
        {
            // Returns without a popup for the -1 costs left by a warning or by the other layout,
            // and for a finish cost of zero.
            if (amount <= 0)
            {
                return;
            }

            // Callbacks and texts are set again on each call because the one popup instance serves
            // both offers; setting cancel to null removes a callback left from an earlier use.
            _confirmationPopup.SetLocalPosition(Vector3.zero);
            _confirmationPopup.SetAcceptCallback( onAccept );
            _confirmationPopup.SetCancelCallback( null );
            _confirmationPopup.SetResourcesData( resourceId, amount );
            _confirmationPopup.SetDescription( Language.Get("UI_UPGRADE_ROOM_CONFIRMATION", "UI") );
            _confirmationPopup.SetAcceptText( Language.Get("UI_ACCEPT", "UI") );
            _confirmationPopup.SetCancelText( Language.Get("UI_CANCEL", "UI") );
            _confirmationPopup.EnableCancelButton();
            _confirmationPopup.Show(false);
        }
        
        private void OnPremiumConfirmUpgradeButtonClick()
        {
	        // IsBuilding is read again on accept rather than when the popup opened, so the action
	        // matches the room's state at that moment.
	        if (RoomModel.Building.IsBuilding)
	        {
		        this._resourcesController.CheckResource(_premiumResourceId, _finishBuildingPremiumCost, () =>
		        {
			        _roomSystem.FinishBuildInstantly(RoomModel.Id);
			        var roomView = _roomsController.FindView(RoomModel);
			        roomView.UpdateView(RoomModel);
			        CheckRoomState();
		        });
	        }
	        else
	        {
		        this._resourcesController.CheckResource(_premiumResourceId, _premiumCost, () =>
		        {
			        bool isSuccessfull = _roomSystem.BuildInstantly(RoomModel.Id, RoomModel.Level);
			        // On failure the view and panel are left as they are.
			        if (!isSuccessfull)
			        {
				        return;
			        }
			        var roomView = _roomsController.FindView(RoomModel);
			        roomView.UpdateView(RoomModel);
			        CheckRoomState();
		        });
	        }
        }
        
        private void OnResourcesConfirmUpgradeButtonClick()
        {
        	// The next level is captured before the nested callbacks run, so the resource check
        	// and Build both use the level the upgrade started from.
        	int nextLevel = RoomModel.Level + 1;
			_resourcesController.CheckBuilder( RoomModel.Template, () =>
			{
				_resourcesController.CheckResource(RoomModel.Building.GetBuildResource(nextLevel), _resourceCost, () =>
				{
					bool isSuccessfull = _roomSystem.Build(RoomModel.Id, nextLevel);
					if (!isSuccessfull)
					{
						return;
					}
					
					// After Build succeeds RoomModel.Level + 1 is read again to get the new
					// construction time. That time starts the view's build animation and sets the
					// finish price shown before the first timed refresh.
					int buildingTime = _buildingsController.CalculateBuildRemainingTime(RoomModel.Building.Id, RoomModel.Level+1);
					RoomView roomView = _baseCampController.GetRoomInBaseById(RoomModel.Id);
					roomView.StartBuildingAction(buildingTime);
					
					_finishBuildingPremiumCost = _buildingsController.resources.CalculateConversionToPremium("time", buildingTime);
					PremiumOfferButton.priceLabel.text =  _finishBuildingPremiumCost.ToDotSeparated("N0");
					// Since the room is now under construction, CheckRoomState switches to the
					// building layout and turns on ticking.
					CheckRoomState();
				});
			}, () =>
            {
            });
        }

        public void Update()
        {
            if (!_isTicking ) return;
            
            // _timeElapsed is not reset by Show, so the first refresh after Show can come at once
            // or up to one UpdateCycle later.
            if(_timeElapsed >= this.UpdateCycle){
                _timeElapsed = 0.0f;

                int buildingRemainingTime = _buildingsController.CalculateBuildRemainingTime(RoomModel.Building.Id, RoomModel.Level+1);
                _finishBuildingPremiumCost = _buildingsController.resources.CalculateConversionToPremium("time", buildingRemainingTime);
                PremiumOfferButton.priceLabel.text =  _finishBuildingPremiumCost.ToDotSeparated("N0");
                
                // When construction time runs out, both offers are hidden and ticking stops; the
                // layout is rebuilt by a RoomBuildFinishedEvent or the next Show.
                if (buildingRemainingTime <= 0)
                {
                    _isTicking = false;
                    PremiumOfferButton.gameObject.SetActive(false);
                    ResourcesOfferButton.gameObject.SetActive(false);
                }
                
            }else{
                _timeElapsed += Time.deltaTime;
            }
        }

        protected override void CleanWidget()
        {
        }
    }
}
