/*
 * Builds the scrolling shop screen from pooled section groups and widgets. Showing it rebuilds
 * every section, takes a scene snapshot and turns off main camera rendering. Hiding returns pooled
 * objects and turns rendering back on. A rebuild clears old widgets, hides the sale button and
 * creates groups in a fixed order: character offers, boxes, gems, character currency, materials,
 * others. Cached scene widgets are then attached to the materials group, and the layout is rebuilt
 * at end of frame. Every pooled widget is recorded in a list so Clear can free it, and
 * SetCurrentSection scrolls to a group by its creation index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.UI.Widgets.Buttons;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.Gachas;
using Zaltanix.Zombies.Views.QuestsGroup;
using Zaltanix.Zombies.Systems.Tutorial;

using DG.Tweening;
using DoozyUI;

using UnityEngine;
using UnityEngine.UI;

using Zenject;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Logic.CharacterSystems;
using Zaltanix.Core.Game.Base.Model;
using zaltanix.collecting;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.BaseCamps;
using zaltanix.generic;
using zaltanix.coreserver.calls.servers;
using zaltanix.coreserver.controllers;
using zaltanix.facebook;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.error;
using zaltanix.ui;
using Zaltanix.Zombies.Models.Configuration;
using Zaltanix.Util;
using Zaltanix.Zombies.Controllers.Audio;
using zaltanix.video;
using zaltanix.collecting.inbox;
using zaltanix.coreserver.config;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Analytics.Singular;

namespace Zaltanix.Zombies.UI.Menus
{
    public class ShopMenu : Menu
    {
       	// Reference -------------------------------------------------------------------------------
		[SerializeField] 
		private SaleButton _sale;
        
        [SerializeField]
        private Transform _dualGemItemsContainer;
		[SerializeField]
		private ShopInAppItemWidget _smallInAppItem;

        [SerializeField]
        private Transform _dualGachaItemsContainer;
		[SerializeField]
		private ShopVideoQuestItem _freeGemsItem;
		[SerializeField]
		private ShopVideoQuestItem _freeGachaItem;
		[SerializeField]
        private StoreGachaItemWidget _smallGachaItem;


        [SerializeField]
        private GameObject _normalFreeGemsWidget;

        [SerializeField]
        private GameObject _offerWallGemsWidget;

		/// <summary>
		/// Pools are initialized in InitializeMenu; each object they provide is tracked in a list
		/// below and freed in Clear.
		/// </summary>
		[Inject(Id = "shopInAppItemWidgets")]
		private ObjectPool _inAppItemWidgetsPool;

		[HideInInspector]
		public MainMenu mainMenu;
		
		/// <summary>
		/// Scene widgets that are not pooled. Each rebuild moves them back under this menu, and
		/// they then end up in the materials group.
		/// </summary>
		public Widget[] cachedWidgets;
		[Inject(Id = "shopInGameItemWidgets")]
		private ObjectPool _inGameItemWidgetsPool;
		[Inject(Id = "shopGroup")]
		private ObjectPool _shopGroupPool;
		[Header("References")]
		public Transform widgetsParent;
		[Inject(Id = "gachaShopItemWidgets")]
		private ObjectPool _gachaWidgetsPool;
		[Inject(Id = "characterShopItemWidgets")]
		private ObjectPool _characterItemWidgetsPool;

		// Properties ------------------------------------------------------------------------------
		public bool HasOfferWall { get { return (_gameStaticModel.GetConfiguration() as Zaltanix.Zombies.Model.Config.ConfigurationStaticModel).enable_offerwall; } }
		// Injection -------------------------------------------------------------------------------
		[Inject(Id = "mainCamera")]
		private CameraBoxedZoom _mainCamera;
		[Inject]
		private SnapshotCamera _snapshotCamera;
		[Inject]
		private ServerTimeController _serverTime;
		[Inject]
		private zaltanix.buildings.BuildingsController _buildingsController;
		[Inject]
		private GameStaticModel _gameStaticModel;
		[Inject(Id = "localplayer")]
		private GameDynamicModel _dynamicModel;
		[Inject]
		private IWarehouse<ISale> _salesWarehouse;
        [Inject]
        private IWarehouse<IIncrementalSale> _incrementalSalesWarehouse;
		[Inject]
        private TutorialSystem _tutorialSystem;
		[Inject]
        private MenuProvider _menuProvider;
		[Inject]
		private BaseCampController _baseCampController;

		[Inject]
		private IWarehouse<QuestGroup> _questsGroupWarehouse;

		[Inject]
		private VideoAdSystem _videoAdSystem;
		[Inject]
		private Zaltanix.Core.Game.Base.Systems.CoreInBoxSystem _inBoxSystem;
		[Inject]
		private zaltanix.coreserver.calls.inbox.CallInBoxClaim.Factory _callInBoxClaimFactory;
		[Inject]
		private IAnalyticsProvider _analyticsProvider;

		// Variables -------------------------------------------------------------------------------
		private readonly List<ShopGroup> _shopGroups = new List<ShopGroup>();
		private readonly List<ShopCharacterItem> _characterWidgets = new List<ShopCharacterItem>();
		private readonly List<ShopInAppItemWidget> _inAppWidgets = new List<ShopInAppItemWidget>();
		private readonly List<ShopInGameItemWidget> _inGameWidgets = new List<ShopInGameItemWidget>();
		private readonly List<StoreGachaItemWidget> _gachaWidgets = new List<StoreGachaItemWidget>();
		/// <summary>
		/// Set by AddInGameItems and filled by RefreshCachedWidgets, so that method must run first.
		/// </summary>
		private ShopGroup _materialGroup;
		private ShopInGameItemWidget _builderShopItem;

        private Action _purchaseSuccessCallback;
		/// <summary>
		/// Created in InitializeMenu; the offerwall callback refreshes the inbox through it.
		/// </summary>
		private InBoxChecker _inboxChecker;

		// Events ----------------------------------------------------------------------------------
		public void SetPurchaseSuccessCallback(Action purchaseSuccessCallback)
		{
			_purchaseSuccessCallback = purchaseSuccessCallback;
		}
		// Menu ------------------------------------------------------------------------------------
		protected override void ShowMenu()
		{
			// Widgets are rebuilt first, and the snapshot is taken while the main camera still
			// renders.
			OnInAnimationStart();
			_snapshotCamera.TakeSnapshot();
			_mainCamera.DisableRendering();
		}
		protected override void HideMenu()
		{
			// Pooled objects go back before the main camera resumes rendering.
			Clear();
            _mainCamera.EnableRendering();
		}
        protected override void InitializeMenu()
		{
            // All five pools must be ready before RefreshWidgets calls Provide.
            _inAppItemWidgetsPool.Initialize();
            _inGameItemWidgetsPool.Initialize();
            _shopGroupPool.Initialize();
            _gachaWidgetsPool.Initialize();
			_characterItemWidgetsPool.Initialize();

			_inboxChecker = new InBoxChecker(_inBoxSystem, _dynamicModel, _menuProvider, _callInBoxClaimFactory, _analyticsProvider);
			if (HasOfferWall){
				ShowOfferWallButton();
			}
			else{
				HideOfferWallButton();
			}
		}
		protected override void CleanMenu()
		{
		}

		// Events ----------------------------------------------------------------------------------
        public void OnInAnimationStart()
		{
			IsVisible = true;
            
			RefreshWidgets();
			SetCurrentSection(Section.Offer);
		}
		public void ShowOfferWallButton(){
			_offerWallGemsWidget.SetActive(true);
			_normalFreeGemsWidget.SetActive(false);
		}

		public void HideOfferWallButton(){
			_offerWallGemsWidget.SetActive(false);
			_normalFreeGemsWidget.SetActive(true);
		}

		public void OnOfferwallButtonClicked(){
			// ShowOfferwall reports failure through its return value. The second argument
			// refreshes the inbox through the inbox checker.
			bool success = _videoAdSystem.ShowOfferwall(null, ()=>{_inboxChecker.RefreshInbox();});

			if(!success){
				// Fallback popup with only an accept button, no accept action and a localized "no
				// offerwall" message.
				ConfirmationPopup popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
				popup.Initialize();
				popup.SetLocalPosition(Vector3.zero);
				popup.SetAcceptCallback(null);
				popup.SetDescription(Language.Get("UI_NO_OFFERWALL_AVAILABLE", "UI"));
                popup.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
				popup.DisableCancelButton();
				popup.Show(instant:true);
			}
		}

		// Methods ---------------------------------------------------------------------------------
		public void SetCurrentSection(Section section)
		{
			int sectionIndex = (int)section;
			if(section == Section.Offer)
			{
				(widgetsParent as RectTransform).anchoredPosition = Vector3.zero;
				return;
			}

            if(_shopGroups == null || _shopGroups.Count == 0)
            {
                sectionIndex = 0;
            }
            else
            {
				// Enum values are shifted down by one and clamped to the existing groups. For
				// example, Boxes (2) gives index 1, the boxes group; Others (6) with only 3 groups
				// clamps to index 2.
				sectionIndex = Mathf.Clamp(sectionIndex - 1, 0, _shopGroups.Count - 1);
            }
			StartCoroutine(MoveScroll(sectionIndex));
		}

		private IEnumerator MoveScroll(int sectionIndex)
		{
			// Waiting until end of frame lets group positions reflect the finished layout before
			// they are read.
			yield return new WaitForEndOfFrame();
			if(_shopGroups.Count > sectionIndex)
            {
                Vector3 newPosition = _shopGroups[sectionIndex].transform.localPosition;

                // Negated so the content moves left by the group's offset.
                newPosition.x = -newPosition.x;

                (widgetsParent as RectTransform).anchoredPosition = Vector3.zero;

                // Duration is the target distance over the last group's x, times 0.6, clamped to
                // 0.2–0.6. A group at x 500 with the last at 2000 gives 0.15, raised to 0.2; the
                // last group itself gives 0.6.
                float duration = Mathf.Clamp(-newPosition.x / _shopGroups[_shopGroups.Count - 1].transform.localPosition.x * 0.6f, 0.2f, 0.6f);

                (widgetsParent as RectTransform).DOAnchorPosX(newPosition.x, duration).SetEase(Ease.InOutSine);
            }
			
		}
		private void RefreshWidgets()
		{
			Clear();

			// Cached widgets are moved out of the groups before those groups are reused from the
			// pool.
			foreach (Widget widget in cachedWidgets)
			{
				widget.transform.SetParent(this.transform);
			}

			RefreshSale();

			// This call order fixes group creation order, which gives the index mapping that
			// SetCurrentSection relies on.
			AddCharacterOfferItems();

            AddGachaItems();
			AddInAppItems();
			AddInGameItems();

			// Must follow AddInGameItems, which creates _materialGroup.
			RefreshCachedWidgets();

			// The layout is forced after the frame so that the newly parented groups size
			// correctly.
			StartCoroutine(UpdateLayout());
		}
		private IEnumerator UpdateLayout()
		{
			yield return new WaitForEndOfFrame();
			LayoutRebuilder.ForceRebuildLayoutImmediate(widgetsParent as RectTransform);
		}

		private void AddInAppItems()
		{
			ShopGroup group = CreateShopGroup("gems", LocalizationSystem.ECategory.Resources, new Color32(0x78, 0xD6, 0x40, 0xFF));

			// With an offerwall the free gems item is left as it is; otherwise it is shown only if
			// the "24H-FREE-GEMS" quest group exists.
			if(_freeGemsItem != null && !HasOfferWall){
				// Free Gems Button
				QuestGroup questGroup = _questsGroupWarehouse.Find("24H-FREE-GEMS");
				if(questGroup != null)
				{
					_freeGemsItem.gameObject.SetActive(true);
					_freeGemsItem.Clean();
					_freeGemsItem.UpdateView(questGroup);
				}
				else
				{
					_freeGemsItem.gameObject.SetActive(false);
				}
			}

            // The dual container, which holds the fixed small item, is placed at the head of the
            // gems group.
            group.AddGameObject(_dualGemItemsContainer);

            // Despite the name, isFirst is false only until the first item is placed. That item
            // fills the fixed _smallInAppItem, and later items come from the pool.
            bool isFirst = false;

			foreach (string id in _gameStaticModel.InApps)
			{
                // Any id that contains "test" anywhere is skipped.
                if (id.Contains("test")) continue;

                zaltanix.corebase.InAppStaticModel inAppModel = _gameStaticModel.GetInApp(id);

                // Hidden items do not set isFirst, so the first visible in-app still gets the
                // small slot.
                if (!inAppModel.show_in_shop)
                    continue;

                ShopInAppItemWidget widget = null;
                if (isFirst)
                {
                    widget = _inAppItemWidgetsPool.Provide().GetComponent<ShopInAppItemWidget>();
                }
                else widget = _smallInAppItem;

				if (widget == null)
				{
					Debug.LogWarning("Object " + widget.name + " has no ShopInAppItemWidget component, so in-app product " + inAppModel.id + " will be shown in the category " + name);
				}
				else
				{
                    widget.SetInAppModel((Zaltanix.Zombies.Model.Purchases.InAppStaticModel)inAppModel);
					// Only pooled widgets are parented to the group and tracked for freeing; the
					// small item stays in its container.
					if (isFirst)
                    {
                        group.AddGameObject(widget.transform);
                        _inAppWidgets.Add(widget);
					}
					
					widget.Enable();
				}

                isFirst = true;
			}
		}
		private void AddInGameItems()
		{
			ShopGroup charactersGroup = CreateShopGroup("characters_currency", LocalizationSystem.ECategory.Resources, new Color32(0xFF, 0x7E, 0x37, 0xFF));
			_materialGroup = CreateShopGroup("materials", LocalizationSystem.ECategory.Resources, new Color32(0x40, 0x9A, 0xF5, 0xFF));
			ShopGroup group = CreateShopGroup("others", LocalizationSystem.ECategory.Resources, Color.white);

			foreach (string id in _gameStaticModel.InGames)
			{
                if (id.Contains("test")) continue;

				zaltanix.corebase.InGameStaticModel inGameModel = _gameStaticModel.GetInGame(id);
				ShopInGameItemWidget widget = _inGameItemWidgetsPool.Provide().GetComponent<ShopInGameItemWidget>();

				if (widget == null)
				{
					Debug.LogWarning("Object " + widget.name + " has no ShopInGameItemWidget component, so in-app product " + inGameModel.id + " will be shown in the category " + name);
				}
				else
				{
					widget.SetInGameModel(inGameModel);

					// Items for "characters_currency" go to the characters group and all others,
					// builder included, go to "others". The materials group only receives the
					// cached widgets.
					if (inGameModel.result_resource == "characters_currency")
                    {
						charactersGroup.AddGameObject(widget.transform);
					}
                    else
                    {
						if (inGameModel.result_resource == "builder")
						{
							_builderShopItem = widget;
							// The builder item shows only while builder capacity is below the
							// number of builder_guild level entries. With capacity 3 and 5 entries
							// it shows; with capacity 5 it hides.
							int maxBuilders = _buildingsController.CalculateMaxCapacity("builder");
							int templates =_buildingsController.GetTemplate("builder_guild").max_per_main_building_level.Length;
							_builderShopItem.gameObject.SetActive(maxBuilders < templates);
							// After a builder purchase the same test runs again, so the item hides
							// once the cap is reached.
							_builderShopItem.SetPurchaseSuccessCallback(()=>{
								widget.Enable();
								int maxBuilders1 = _buildingsController.CalculateMaxCapacity("builder");
								int templates1 =_buildingsController.GetTemplate("builder_guild").max_per_main_building_level.Length;
								_builderShopItem.gameObject.SetActive(maxBuilders1 < templates1);
							});
						}
						group.AddGameObject(widget.transform);
					}

                    widget.Enable();
                    _inGameWidgets.Add(widget);
				}
			}
		}

        private void AddGachaItems()
        {
			ShopGroup group = CreateShopGroup("boxes", LocalizationSystem.ECategory.Resources, Color.white);

			// Server time, not device time, decides which gacha spins are in their date window.
			DateTime day = _serverTime.GetServerTime();

			QuestGroup questGroup = _questsGroupWarehouse.Find("24H-FREE-GACHA");
			if(questGroup != null)
			{
				_freeGachaItem.gameObject.SetActive(true);
				_freeGachaItem.Clean();
				_freeGachaItem.UpdateView(questGroup);
			}
			else
			{
				_freeGachaItem.gameObject.SetActive(false);
			}
            group.AddGameObject(_dualGachaItemsContainer);

            bool isFirst = false;

            // A spin is listed only if show_in_store and active are set and the server day lies
            // between start_date and end_date; both bounds are inclusive.
            foreach (string id in _gameStaticModel.GachaSpins)
			{
				Zaltanix.Zombies.Model.Gachas.GachaSpinStaticModel gachaModel = (Zaltanix.Zombies.Model.Gachas.GachaSpinStaticModel)_gameStaticModel.GetGachaSpin(id);

				if (!gachaModel.show_in_store)
				{
					continue;
				}
			
                if (!gachaModel.active)
                {
                    continue;
                }

				if (day < gachaModel.start_date)
				{
					continue;
				}

				if (day > gachaModel.end_date)
				{
					continue;
				}

                StoreGachaItemWidget widget = null;
				if (isFirst)
				{
					GameObject go = _gachaWidgetsPool.Provide();
					widget = go.GetComponent<StoreGachaItemWidget>();
				}
				else
				{
					widget = _smallGachaItem;
				}

				if (widget == null)
				{
					Debug.LogError("Objects from the pool " + _gachaWidgetsPool + " are not of the appropiate type (" + typeof(StoreGachaItemWidget) + ")");
					// A widget of the wrong type ends the whole loop, not just this item.
					return;
				}

				widget.GachaModel = gachaModel;
				widget.Initialize();

				if (isFirst)
				{
					group.AddGameObject(widget.transform);
					_gachaWidgets.Add(widget);
				}

				isFirst = true;
			}
		}

		private void AddCharacterOfferItems()
		{
			ShopGroup group = CreateShopGroup("UI_SQUAD_MENU_AVAILABLE_CHARACTERS_TITLE", LocalizationSystem.ECategory.UI, Color.white);
			// Holds the smallest EndTime among the listed sales and becomes the group timer. For
			// sales ending at 1000 and 800 it ends as 800.
			int minTimeLeft = int.MaxValue;
			foreach (IIncrementalSale sale in _incrementalSalesWarehouse)
			{
                // Sales whose EndTime is at or before the server timestamp are skipped.
                if (sale.EndTime <= _serverTime.GetServerTimestamp())
                    continue;

				Zaltanix.Zombies.Model.Items.ItemStaticModel itemModel = (Zaltanix.Zombies.Model.Items.ItemStaticModel)_gameStaticModel.GetItem(sale.Prize);
				// The prize item names a character through FragmentCharacter; sales with no
				// matching character are skipped.
				string fragmentId = itemModel.FragmentCharacter;
				Zaltanix.Zombies.Model.Characters.CharacterStaticModel characterModel = (Zaltanix.Zombies.Model.Characters.CharacterStaticModel)_gameStaticModel.GetCharacter(fragmentId);
				if (characterModel == null) continue;

				GameObject go = _characterItemWidgetsPool.Provide();
				ShopCharacterItem widget = go.GetComponent<ShopCharacterItem>();

				minTimeLeft = Mathf.Min(minTimeLeft, sale.EndTime);

				if (widget == null)
				{
					Debug.LogError("Objects from the pool " + _characterItemWidgetsPool + " are not of the appropiate type (" + typeof(ShopCharacterItem) + ")");
					return;
				}

				group.AddGameObject(widget.transform);

				widget.SetModel(sale);
				widget.Initialize();
				// On a purchase error every character widget is cleaned and freed, and this method
				// runs again. That builds a fresh group through CreateShopGroup and appends it to
				// _shopGroups.
				widget.SetPurchaseErrorCallback(()=>{
					for (int i = 0; i < _characterWidgets.Count; i++){
						_characterWidgets[i].Clean();
						_characterItemWidgetsPool.Free(_characterWidgets[i].gameObject);
					}
					_characterWidgets.Clear();
					AddCharacterOfferItems();
				});
				_characterWidgets.Add(widget);
			}
			// The group is hidden, not freed, when empty, so the indices of later groups stay
			// stable.
			if (_characterWidgets.Count == 0){
				group.gameObject.SetActive(false);
			}
			else{
				group.SetTimer(minTimeLeft);
				group.Initialize();
			}
		}

		protected void RefreshSale()
		{
			Zaltanix.Zombies.Model.Sales.Sale saleToShow = null;

			IWarehouse<ISale> salesWarehouse = _salesWarehouse as IWarehouse<ISale>;
			foreach (ISale s in salesWarehouse)
			{
				Zaltanix.Zombies.Model.Sales.Sale sale = s as Zaltanix.Zombies.Model.Sales.Sale;

				if (sale == null)
				{
					continue;
				}

				// Only sales already started and not yet ended pass; the last one in warehouse
				// order is kept.
				if (sale.EndTime < _serverTime.GetServerTimestamp())
				{
					continue;
				}

				if(sale.StartTime > _serverTime.GetServerTimestamp())
				{
					continue;
				}

				saleToShow = sale;
			}
			// The sale button is deactivated on every refresh.
			_sale.gameObject.SetActive(false);
		}

		private ShopGroup CreateShopGroup(string titleKey, LocalizationSystem.ECategory category, Color color)
		{
			// Each group comes from the pool, with a localized title key and an accent color.
			ShopGroup group = _shopGroupPool.Provide().GetComponent<ShopGroup>();
			group.SetTitle(titleKey, category, color);

			SetShopGroupInsideScroll(group);

			return group;
		}

		private void SetShopGroupInsideScroll(ShopGroup group)
		{
			if (group == null)
			{
				Debug.LogWarning("Object " + group.name + " has no ShopGroup component");
				return;
			}

			// By default SetParent keeps world scale, so local scale can change under a scaled
			// parent; the next line restores it.
			group.transform.SetParent(widgetsParent);
            
			// Very important to reset scale after the parent
			group.transform.localScale = Vector3.one;

			// Appending here keeps list index equal to creation order.
			_shopGroups.Add(group);
		}
		private void RefreshCachedWidgets()
		{
			bool showCachedWidget = false;
			foreach (Widget widget in cachedWidgets)
			{
				widget.Initialize();
				// The materials group stays visible only if at least one cached widget is active
				// after Initialize.
				if (widget.gameObject.activeSelf)
				{
					showCachedWidget = true;
				}
				_materialGroup.AddGameObject(widget.transform);

				Zaltanix.Assets.Zaltanix.Zombies.UI.Menus.BuildMenu.ShopInGameFillStorageWidget fillStorageWidget = widget as Zaltanix.Assets.Zaltanix.Zombies.UI.Menus.BuildMenu.ShopInGameFillStorageWidget;
				if(fillStorageWidget != null)
				{
					// After a fill-storage purchase the cached widgets are rebuilt through
					// OnFillStoragePurchaseSuccess.
					fillStorageWidget.SetPurchaseCallback(OnFillStoragePurchaseSuccess);
				}
			}
			if (!showCachedWidget)
			{
				_materialGroup.gameObject.SetActive(false);
			}
		}

		// Animation Events ------------------------------------------------------------------------
		public void OnOutAnimationStart()
		{
			IsVisible = false;
		}
		public void OnOutAnimationFinish()
		{
			// The same Clear that HideMenu runs; each tracked list is freed and emptied, so
			// calling it twice is harmless.
			Clear();
		}

		// Cleaning --------------------------------------------------------------------------------
		private void Clear()
		{
			// Bundles
			for (int i = 0; i < _inAppWidgets.Count; i++)
			{
				_inAppItemWidgetsPool.Free(_inAppWidgets[i].gameObject);
			}
			_inAppWidgets.Clear();

			for (int i = 0; i < _inGameWidgets.Count; i++)
			{
				_inGameItemWidgetsPool.Free(_inGameWidgets[i].gameObject);
			}
			_inGameWidgets.Clear();

			for (int i = 0; i < _shopGroups.Count; i++)
			{
				// Groups are cleaned before going back to the pool; in-app, in-game and gacha
				// widgets are freed without Clean.
				_shopGroups[i].Clean();
				_shopGroupPool.Free(_shopGroups[i].gameObject);
			}
			_shopGroups.Clear();
			for (int i = 0; i < _gachaWidgets.Count; i++)
			{
				_gachaWidgetsPool.Free(_gachaWidgets[i].gameObject);
			}
			_gachaWidgets.Clear();
			for (int i = 0; i < _characterWidgets.Count; i++)
			{
				_characterWidgets[i].Clean();
				_characterItemWidgetsPool.Free(_characterWidgets[i].gameObject);
			}
			_characterWidgets.Clear();

			// Cached widgets are cleaned but not freed, because they do not belong to a pool.
			ClearCachedWidgets();
		}
		private void ClearCachedWidgets()
		{
			foreach (Widget widget in cachedWidgets)
			{
				widget.Clean();
			}
		}
		private void OnFillStoragePurchaseSuccess()
		{
			// Cleaning and then re-initializing re-adds every cached widget to _materialGroup and
			// re-checks its visibility.
			ClearCachedWidgets();
			RefreshCachedWidgets();
		}

		// Enums -----------------------------------------------------------------------------------
		public enum Section
		{
			/// <summary>
			/// Offer (0) resets the scroll to the start. Each later value minus one is a
			/// _shopGroups index: Characters to character offers, Boxes to boxes, InApps to gems,
			/// Food to characters_currency, Materials to materials and Others to others.
			/// </summary>
			Offer,
			Characters,
			Boxes,
			InApps,
			Food,
			Materials,
			Others
		}
    }
}
