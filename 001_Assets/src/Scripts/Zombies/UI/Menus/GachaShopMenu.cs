/*
 * Lists the gacha spins currently on offer. Each show frees the previous widgets, then provides a
 * pooled widget for every gacha that is marked for the store, is active, and lies within its start
 * and end dates at the current server time. Hiding returns all widgets to the pool, and the pool
 * is initialized once in InitializeMenu.
 */
namespace Zaltanix.Zombies.UI.Menus
{
	using System.Collections.Generic;
	using Zaltanix.Core.Game.Utils.Pools;
	using Zaltanix.Game;
	using Zaltanix.Zombies.Model.Gachas;
	using Zaltanix.Zombies.UI.Widgets;
	using UnityEngine;
	using Zenject;
	using zaltanix.coreserver.controllers;

	public class GachaShopMenu : Menu
	{
		public delegate void OnPurchase();

		[Header("References")]
		public Transform widgetsParent;
		[Inject(Id = "gachaShopItemWidgets")]
		private ObjectPool _gachaWidgetsPool;
		[Inject]
		private GameStaticModel _gameStaticModel;
		[Inject]
		private ServerTimeController _serverTime;

		private OnPurchase _purchaseSuccessCallback;
		private List<StoreGachaItemWidget> _gachaWidgets = new List<StoreGachaItemWidget>();

		public void SetPurchaseSuccessCallback(OnPurchase purchaseSuccessCallback)
		{
			_purchaseSuccessCallback = purchaseSuccessCallback;
		}

		private void RefreshGachas()
		{
			CleanGachas();

			var currentTime = _serverTime.GetServerTime();
			foreach (var gachaId in _gameStaticModel.GachaSpins)
			{
				var gachaTemplate = (GachaSpinStaticModel) _gameStaticModel.GetGachaSpin(gachaId);
				if (!gachaTemplate.show_in_store) continue;
				if (!gachaTemplate.active) continue;

				// Time checks
				if (currentTime < gachaTemplate.start_date) continue;
				// Both date bounds are inclusive: a gacha passes when the server time equals its
				// start date or its end date.
				if (currentTime > gachaTemplate.end_date) continue;

				// Create Gacha widget
				GameObject poolObj = _gachaWidgetsPool.Provide();
				StoreGachaItemWidget gachaWidget = poolObj.GetComponent<StoreGachaItemWidget>();
				// If a pooled object lacks the widget component, the error is logged and the
				// refresh stops; widgets already added stay listed.
				if (gachaWidget == null)
				{
					Debug.LogError("Objects from the pool " + _gachaWidgetsPool + " are not of the appropiate type (" + typeof(StoreGachaItemWidget) + ")");
					return;
				}

				// Set up Gacha widget
				gachaWidget.transform.SetParent(widgetsParent);
				gachaWidget.transform.localScale = Vector3.one;
				gachaWidget.GachaModel = gachaTemplate;
				gachaWidget.Initialize();
				_gachaWidgets.Add(gachaWidget);
			}
		}

		public void CleanGachas()
		{
			// Every tracked widget is freed before the list is cleared, so repeated calls never
			// free the same tracked object twice.
			for (int i = 0; i < _gachaWidgets.Count; i++)
			{
				_gachaWidgetsPool.Free(_gachaWidgets[i].gameObject);
			}
			_gachaWidgets.Clear();
		}

		protected override void ShowMenu()
		{
			RefreshGachas();
		}

		protected override void HideMenu()
		{
			CleanGachas();
		}

		protected override void InitializeMenu()
		{
			_gachaWidgetsPool.Initialize();
		}

		protected override void CleanMenu()
		{

		}
    }
}
