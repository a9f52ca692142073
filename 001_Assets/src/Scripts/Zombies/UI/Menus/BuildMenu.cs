/*
 * Runs the top-level build menu. On show it hides every category and shows the category selector,
 * takes a snapshot and turns off the main camera's rendering, and refreshes the per-category
 * badges that count rooms still buildable. Hiding turns rendering back on. The widget pool,
 * injected under the same id the categories use, is initialized before any category. While a
 * category is open, the close button goes back one step instead of closing the whole menu.
 */
namespace Zaltanix.Zombies.UI.Menus
{
	using System;
	using Zaltanix.Core.Game.Base.Model.Sales;
	using Zaltanix.Core.Game.Base.Warehouses;
	using Zaltanix.Core.Game.Utils.Pools;
	using Zaltanix.Game;
	using Zaltanix.Zombies.Controllers.BaseCamps;
	using Zaltanix.Zombies.Model.Rooms;
	using Zaltanix.Zombies.Model.Sales;
	using Sale = Zaltanix.Zombies.Model.Sales.Sale;
  using Zaltanix.Zombies.Systems.Rooms;
  using Zaltanix.Zombies.Systems.Tutorial;
	using Zaltanix.Zombies.UI.Menus.Build;
	using Zaltanix.Zombies.Utils;
	using zaltanix.coreserver.controllers;
	using DoozyUI;
	using TMPro;
	using UnityEngine;
	using Zenject;

	public class BuildMenu : Menu
	{
		[Serializable]
		public class CategoryInspectorNode
		{
			public Transform container;
			public TextMeshProUGUI amountLabel;
		}

		[Header("References")]
		public DoozyUI.UIElement _categoriesSelectorMenu;
		public BuildMenuCategory[] categories;
		public CategoryInspectorNode[] categoriesNotifications;

        [SerializeField]
        private Zombies.UI.Widgets.Buttons.SaleButton _sale;

        [Inject]
        private zaltanix.ui.MenuProvider _menuProvider;
        [Inject(Id = "buildMenuWidgets")]
		private ObjectPool _buildMenuWidgetsPool;
		[Inject]
		private BaseCampController _baseCampController;
		[Inject(Id = "mainCamera")]
		private CameraBoxedZoom _mainCamera;
		[Inject]
		private SnapshotCamera _snapshotCamera;
		[Inject]
		private GameStaticModel _gameStaticModel;
		[Inject]
		private RoomSystem _roomSystem;
		[Inject]
		private IWarehouse<ISale> _salesWarehouse;
		[Inject]
		private TutorialSystem _tutorialSystem;
		[Inject]
		private ServerTimeController _serverTimeController;
        [Inject]
        private UIController _uiController;

        [HideInInspector]
		public MainMenu mainMenu;

		[SerializeField]
		private RectTransform _saleRectTransform;

		[SerializeField]
		private RectTransform _buildMenuWithoutSaleRectTransform;

		[SerializeField]
		private UIButton _backButton;

		protected override void InitializeMenu()
		{
			// This runs before the categories are initialized, because category initialization
			// provides widgets from a pool injected under the same id.
			_buildMenuWidgetsPool.Initialize();
			for (int i = 0; i < categories.Length; i++)
			{
				categories[i].Initialize();
				DoozyUI.UIElement categoryElement = categories[i].GetComponent<DoozyUI.UIElement>();
				// Each category starts hidden and deactivated, so only the selector is visible
				// until a category is opened.
				categoryElement.Hide(true);
				categoryElement.gameObject.SetActive(false);
			}
		}

		protected override void CleanMenu()
		{
			for (int i = 0; i < categories.Length; i++)
			{
				categories[i].Hide(true);
			}
		}

		protected override void ShowMenu()
		{
			// Default state
			for (int i = 0; i < categories.Length; i++)
			{
				DoozyUI.UIElement categoryElement = categories[i].GetComponent<DoozyUI.UIElement>();
				categoryElement.Hide(true);
				categoryElement.gameObject.SetActive(false);
			}
			_categoriesSelectorMenu.Show(true);

			// The snapshot is taken before rendering is turned off, and HideMenu turns the main
			// camera back on.
			_snapshotCamera.TakeSnapshot();
			_mainCamera.DisableRendering();

			RefreshRoomNotification();
            RefreshSale();
        }

        private void RefreshRoomNotification()
		{
			int productionRoomsToBuild = 0;
			int defenseRoomsToBuild = 0;
			int accessRoomsToBuild = 0;

			foreach (string id in _gameStaticModel.Rooms)
			{
				RoomStaticModel room = _gameStaticModel.GetRoom(id);
				// Only the three room types that have badges are counted; any other type string,
				// compared case-sensitively, is ignored.
				if (room.type != "Production" && room.type != "Access" && room.type != "Defense") continue;

				// A room that fails CanBuild, called with 0 as the second argument, adds nothing
				// to any badge.
				if (!_roomSystem.CanBuild(room, 0))
					continue;

				switch (room.type)
				{
					case "Production":
						productionRoomsToBuild += _roomSystem.CalculateRoomsToBuildUntilCurrentMax(room);
						break;
					case "Defense":
						defenseRoomsToBuild += _roomSystem.CalculateRoomsToBuildUntilCurrentMax(room);
						break;
					case "Access":
						accessRoomsToBuild += _roomSystem.CalculateRoomsToBuildUntilCurrentMax(room);
						break;
				}
			}

			// Badge slots are fixed by index (0 production, 1 defense, 2 access), so
			// categoriesNotifications needs at least three entries in that order. Example: two
			// production rooms with 1 and 3 left to build give a visible badge reading "4", and a
			// total of 0 hides the badge.
			if (productionRoomsToBuild > 0)
			{
				categoriesNotifications[0].container.gameObject.SetActive(true);
				categoriesNotifications[0].amountLabel.text = productionRoomsToBuild.ToString();
			}
			else
			{
				categoriesNotifications[0].container.gameObject.SetActive(false);
			}

			if (defenseRoomsToBuild > 0)
			{
				categoriesNotifications[1].container.gameObject.SetActive(true);
				categoriesNotifications[1].amountLabel.text = defenseRoomsToBuild.ToString();
			}
			else
			{
				categoriesNotifications[1].container.gameObject.SetActive(false);
			}

			if (accessRoomsToBuild > 0)
			{
				categoriesNotifications[2].container.gameObject.SetActive(true);
				categoriesNotifications[2].amountLabel.text = accessRoomsToBuild.ToString();
			}
			else
			{
				categoriesNotifications[2].container.gameObject.SetActive(false);
			}
		}

        protected void RefreshSale()
        {
            Sale targetSale = null;
            // Keeps the last Sale whose StartTime is at or before the server timestamp and whose
            // EndTime is at or after it; entries that are not Sale are skipped.
            foreach (var sale in _salesWarehouse)
            {
                var itemSale = sale as Sale;
                if (itemSale == null)
                    continue;

                if (itemSale.EndTime < _serverTimeController.GetServerTimestamp())
                    continue;

                if (itemSale.StartTime > _serverTimeController.GetServerTimestamp())
                    continue;

                targetSale = itemSale;
            }

            HideSale();
        }

        private void ShowSale()
        {
            _sale.gameObject.SetActive(true);
            // Moves the left edge of the menu body right by the sale panel's width plus a 5-unit
            // gap, keeping the bottom offset.
            _buildMenuWithoutSaleRectTransform.offsetMin = new Vector2(_saleRectTransform.sizeDelta.x + 5, _buildMenuWithoutSaleRectTransform.offsetMin.y);
        }

        private void HideSale()
        {
            _sale.gameObject.SetActive(false);
            // Sets the left edge back to 0, again keeping the bottom offset.
            _buildMenuWithoutSaleRectTransform.offsetMin = new Vector2(0, _buildMenuWithoutSaleRectTransform.offsetMin.y);
        }

        protected override void HideMenu()
		{
			_mainCamera.EnableRendering();
		}
		
		public void OnGachaButtonClicked()
		{
			_uiController.TransitionToShop(UI.Menus.ShopMenu.Section.Boxes);
		}

		public void OnShopButtonClicked()
		{
			_uiController.TransitionToShop(UI.Menus.ShopMenu.Section.InApps);
		}

		public void OnCloseAllButtonClick()
		{
			base.OnCloseButtonClick();
		}

		/// <summary>
		/// A hidden selector means a category is open, so close acts as the back button;
		/// OnCloseAllButtonClick skips this check and closes the whole menu.
		/// </summary>
		public override void OnCloseButtonClick()
		{
			if (_categoriesSelectorMenu.isVisible == false)
			{
				_backButton.ExecuteButtonClick();
			}
			else
			{
				base.OnCloseButtonClick();
			}
		}
	}
}
