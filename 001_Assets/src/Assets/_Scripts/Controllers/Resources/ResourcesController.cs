/*
 * Makes sure the local player has enough of a resource and, when short, runs a purchase flow
 * through popups; it also checks builder availability and plays resource collection effects.
 * CheckResource records the pending purchase (resource, shortfall, premium price, callbacks) in
 * fields. The popups and OnBuyResourcesSuccess then read those fields, so one purchase is pending
 * at a time and a later shortfall overwrites it. Buying converts premium currency and then runs
 * the success callback, while cancelling runs the error callback through OnError; the callbacks
 * are cleared after either one runs.
 */
using System;
using System.Collections.Generic;
using zaltanix.buildings;
using zaltanix.configurations;
using zaltanix.corebase.user;
using zaltanix.ui;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Particles;
using Zaltanix.Zombies.Utils.Localization;
using Zenject;
using Zaltanix.Zombies.Utils.Richtext;
using UnityEngine;
using UserModel = Zaltanix.Zombies.Model.User.UserModel;

namespace Zaltanix.Zombies.Controllers.Resources {
public class ResourcesController : MonoBehaviour {
	/// <summary>
	/// Source of the resource balances behind every check in this class.
	/// </summary>
	[Inject] private UserController _userController;
	/// <summary>
	/// The local player's user model; OnBuyResourcesSuccess asks it to convert premium currency
	/// into the purchased resource.
	/// </summary>
	[Inject(Id = "localplayer")] private UserModel _userModel;
	
	/// <summary>
	/// Supplies the premium resource id, premium conversion prices, worker availability and
	/// remaining build times.
	/// </summary>
	[Inject] private BuildingsController _buildingsController;
	[Inject] private MenuProvider _menuProvider;
	[Inject] private IWarehouse<Building> _buildingsWarehouse;
	/// <summary>
	/// Resolves the room ids in the local dynamic model to RoomModel instances when searching for
	/// busy workers.
	/// </summary>
	[Inject] private IWarehouse<RoomModel> _roomsWarehouse;

	[Inject] private GameStaticModel _gameStaticModel;
	/// <summary>
	/// The local player's dynamic state; its Rooms list holds the room ids that
	/// FindBuildingsUsingWorker scans.
	/// </summary>
	[Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;

	/// <summary>
	/// Hands out, by id, the one-shot effects used by the collection effect methods.
	/// </summary>
	[Inject] private OneShotFXSystem _oneShotFxSystem;
	/// <summary>
	/// Receives the spend and gain events recorded for each premium conversion.
	/// </summary>
	[Inject] private IAnalyticsProvider _analyticsProvider;

    [Inject] private BaseCampController _baseCampController;
	/// <summary>
	/// Its current state id decides whether collection effects fly to the battle menu or to the
	/// base camp menu.
	/// </summary>
	[Inject] private StatesController _statesController;
	
	/// <summary>
	/// Shows and hides the loading popup around a premium conversion.
	/// </summary>
	[Inject] private UIController _uiController;

	/// <summary>
	/// The resource being bought and the amount still needed; CheckResource sets them, and the
	/// popups and the conversion read them.
	/// </summary>
	string _resourceToPurchase;
	int _amountToPurchase;

	/// <summary>
	/// The premium currency id and what the pending purchase costs in it; OnBuyResourcesSuccess can
	/// lower this cost to the remaining shortfall.
	/// </summary>
	string _premiumResourceId;
	int _premiumCost;

	/// <summary>
	/// Callbacks of the pending CheckResource call, held until the conversion finishes or the
	/// purchase is cancelled.
	/// </summary>
	OnResourceProvided _successCallback;
	OnResourceProvided _errorCallback;

	public int Get(string resourceId) {
		return _userController.GetResourceAmount(resourceId);
	}

	/// <summary>
	/// Passes the spend straight to UserController and returns its result unchanged.
	/// </summary>
	public int Spend(string resourceId, int amount) {
		return _userController.SpendResource(resourceId, amount);
	}

	/// <summary>
	/// Runs successCallback at once when the balance already covers quantity. Otherwise it buys the
	/// shortfall, raised to at least minQuantityToPurchase, and defers both callbacks until the
	/// purchase ends. Example: quantity 100, balance 70 and minimum 50 give max(30, 50) = 50 to
	/// buy.
	/// </summary>
	public void CheckResource(string id, int quantity, OnResourceProvided successCallback, OnResourceProvided errorCallback = null, int minQuantityToPurchase = 1) {
		var balance = _userController.GetResourceAmount(id);
		if (balance >= quantity) {
			// successCallback may be null here, and an affordable request stores nothing.
			if (successCallback != null) successCallback();
			return;
		}

		// Kept in fields because the popup buttons call back later without arguments.
		_resourceToPurchase = id;
		_amountToPurchase = Mathf.Max(quantity - balance, minQuantityToPurchase);
		_successCallback = successCallback;
		_errorCallback = errorCallback;

		// When the missing resource is the premium currency itself, its price equals the amount
		// and the premium purchase popup opens directly.
		if (_resourceToPurchase == _buildingsController.resources.GetPremiumId()) {
			_premiumResourceId = _resourceToPurchase;
			_premiumCost = _amountToPurchase;
			ShowBuyPremiumPopup();
		} else {
			// Any other resource is priced by converting the missing amount into premium currency,
			// and the player confirms in the resource purchase popup.
			_premiumResourceId = _buildingsController.resources.GetPremiumId();
			_premiumCost = _buildingsController.resources.CalculateConversionToPremium(_resourceToPurchase, _amountToPurchase);
			ShowBuyResourcesPopup();
		}
	}

	/// <summary>
	/// Calls successCallback right away when the target room's building needs no worker ("none") or
	/// that worker is free. Otherwise it opens a popup suggesting the room whose construction ends
	/// soonest.
	/// </summary>
	public void CheckBuilder(RoomStaticModel targetRoom, System.Action successCallback, System.Action errorCallback) {
		BuildingStaticModel building = _gameStaticModel.GetBuilding(targetRoom.building_static_id);
		string workerId = building.worker_required;
		//Check if worker is required and they are available 
		if (workerId == "none" || _buildingsController.IsWorkerAvailable(workerId, false)) {
			successCallback();
		} else {
			//Find buildings using the selected worker
			var buildings = FindBuildingsUsingWorker(workerId);

			//From all the buildings found, select the room closer to finish its construction
			RoomModel suggestedRoom = FindBuildingClosestToFinish(buildings);
			ShowFinishBuildingConstruction(suggestedRoom, targetRoom, successCallback, errorCallback);
		}
	}

	/// <summary>
	/// Fetches the finish room popup and passes both rooms and both callbacks to it; suggestedRoom
	/// is null when no room under construction uses the worker.
	/// </summary>
	void ShowFinishBuildingConstruction(RoomModel suggestedRoom, RoomStaticModel targetRoom, System.Action successAction, System.Action failureAction) {
		_menuProvider.GetMenu<FinishRoomPopup>("UI_FinishRoomPopup", menu => {
			menu.Setup(suggestedRoom, targetRoom, successAction, failureAction);
			menu.Initialize();
			menu.Show();
		});
	}

	/// <summary>
	/// Lazy iterator: each of the local player's room ids is resolved through the warehouse, and
	/// only rooms whose building is under construction and needs workerId are yielded. Nothing runs
	/// until FindBuildingClosestToFinish enumerates the result.
	/// </summary>
	IEnumerable<RoomModel> FindBuildingsUsingWorker(string workerId) {
		foreach (var roomId in _gameDynamicModel.Rooms) {
			var room = _roomsWarehouse.Find(roomId);
			if (room.Building.IsBuilding)
				if (room.Building.Template.worker_required == workerId)
					yield return room;
		}
	}

	/// <summary>
	/// Compares the remaining build time for each room's next level (Level + 1) and keeps the
	/// smallest. The strict less-than keeps the earlier room on ties, and an empty sequence gives
	/// null. Example: times 120, 45, 45 pick the second room.
	/// </summary>
	RoomModel FindBuildingClosestToFinish(IEnumerable<RoomModel> buildings) {
		RoomModel bestOption = null;
		var shortestTime = int.MaxValue;
		foreach (var building in buildings) {
			var time = this._buildingsController.CalculateBuildRemainingTime(building.Building.Id, building.Level + 1);
			if (time < shortestTime) {
				shortestTime = time;
				bestOption = building;
			}
		}
		return bestOption;
	}

	/// <summary>
	/// Drops both stored callbacks so that a later purchase starts without them.
	/// </summary>
	void ClearCallbacks()
    {
		_successCallback = null;
		_errorCallback = null;
	}

	/// <summary>
	/// Shows the premium purchase popup with the current premium id and cost; only cancel is wired,
	/// to OnError.
	/// </summary>
	void ShowBuyPremiumPopup() {
		_menuProvider.GetMenu<BuyPremiumPopup>("UI_BuyPremiumPopup", menu => {
			menu.Initialize();
			menu.SetResources(_premiumResourceId, _premiumCost);
			menu.SetCancelCallback(OnError);
			menu.Show();
		});
	}

	/// <summary>
	/// Shows the resource being bought with its premium price; buying leads to
	/// OnBuyResourcesSuccess and cancelling leads to OnError.
	/// </summary>
	void ShowBuyResourcesPopup() {
		_menuProvider.GetMenu<BuyResourcesPopup>("UI_BuyResourcesPopup", menu => {
		    menu.Initialize();
			menu.SetResources(_resourceToPurchase, _amountToPurchase);
			menu.SetPrice(_premiumResourceId, _premiumCost);
			menu.SetBuyCallback(OnBuyResourcesSuccess);
			menu.SetCancelCallback(OnError);
			menu.Show();
		});
	}

	/// <summary>
	/// Converts premium currency into the purchased resource when the premium balance covers
	/// _premiumCost; otherwise it asks the player to buy the missing premium amount first.
	/// </summary>
	public void OnBuyResourcesSuccess() {
		var premiumBalance = _userController.GetResourceAmount(_premiumResourceId);
		if (premiumBalance >= _premiumCost) {
			var loadingMsg = LocalizationSystem.Localize("UI_CONVERTING_RESOURCES", LocalizationSystem.ECategory.UI);
			// The loading popup stays up until the conversion callback hides it; only then does
			// the success callback run and the callbacks get cleared.
			_uiController.ShowLoadingPopup(loadingMsg);
			_userModel.ConvertResourcesFromPremium(_premiumResourceId, _resourceToPurchase, _amountToPurchase, () => {
				_uiController.HideLoadingPopup();
				_successCallback();
				this.ClearCallbacks();
			});

			// Analytics go out right after the conversion request, without waiting for it to
			// complete. The target id joins both resource ids around "_TO_", so ids gems and
			// materials give gems_TO_materials.
			var targetId = $"{_premiumResourceId}_TO_{_resourceToPurchase}";
			var spendEvent = new ResourceEvent(ResourceEvent.EType.Spend, "Conversion", targetId, _premiumCost, _premiumResourceId);
			_analyticsProvider.SendEvent(spendEvent);
			var gainEvent = new ResourceEvent(ResourceEvent.EType.Gain, "Conversion", targetId, _amountToPurchase, _resourceToPurchase);
			_analyticsProvider.SendEvent(gainEvent);
		} else {
			// Lowers the cost to the premium still missing, then reopens the premium popup.
			// Example: a cost of 40 with a balance of 25 leaves 15.
			_premiumCost -= _userController.GetResourceAmount(_premiumResourceId);
			ShowBuyPremiumPopup();
		}
	}

	/// <summary>
	/// The callback is copied to a local before the fields are cleared, so it still runs, and any
	/// new purchase it starts keeps the callbacks that purchase stores.
	/// </summary>
	void OnError() {
		OnResourceProvided errorCallback = _errorCallback;
		this.ClearCallbacks();
		if (errorCallback != null) errorCallback();
	}
	
	/// <summary>
	/// Plays the collection explosion at startLocation and, when a destination menu is found, a
	/// flying effect from there to the matching widget. Resource names outside the four listed
	/// cases produce no effect.
	/// </summary>
	public void ShowCollectFX(string resourceName, Vector3 startLocation) {
		string flyingFx = null;
		string explosionFx = null;
		switch (resourceName) {
			case "materials":
				explosionFx = "FX_ExplosionMaterialsUI";
				flyingFx = "FX_FlyingMaterials";
				break;
			case "supplies":
				explosionFx = "FX_ExplosionSuppliesUI";
				flyingFx = "FX_FlyingSupplies";
				break;
			case "characters_currency":
				explosionFx = "FX_ExplosionChickenUI";
				flyingFx = "FX_FlyingChicken";
				break;
			case "gems":
				explosionFx = "FX_ExplosionPremiumUI";
				flyingFx = "FX_FlyingPremium";
				break;

			default:
				return;
		}

		OneShotFx effect = _oneShotFxSystem.Provide(explosionFx);
		// Provide may return null; the explosion is then skipped, but the flying effect is still
		// attempted.
		if (effect != null) {
			effect.transform.position = startLocation;
			effect.Play();
		}

		Vector3 endLocation = Vector3.zero;
		bool doFlying = false;

		// In battle the destination is the gameplay menu's material widget, used only when that
		// menu is visible; in any other state it is the base camp menu's widget for this resource.
		if (_statesController.CurrentStateId == "Battle") {
			_menuProvider.GetMenu<GameplayMenu>("UI_GameplayMenu", menu => {
				if (menu != null && menu.IsVisible) {
					doFlying = true;
					endLocation = menu.GetMaterialWidgetLocation();
				}
			});
		} else {
			_menuProvider.GetMenu<BaseCampMenu>("UI_BaseCampMenu", menu => {
				if (menu != null && !doFlying) {
					doFlying = true;
					endLocation = menu.GetResourceWidgetLocation(resourceName);
				}
			});
		}


		// doFlying is set only inside a GetMenu callback above, so the flying effect starts only
		// if that callback has already run and found a menu.
		if (doFlying) {
			// The effect must be a TravelParticle to receive an origin, a target and timings; an
			// effect of any other type is not played.
			var flying = _oneShotFxSystem.Provide(flyingFx) as TravelParticle;
			if (flying != null) {
				flying.originPoint = startLocation;
				flying.targetPoint = endLocation;
				flying.duration = 1f;
				flying.stopDelay = 1f;
				flying.Play();
			}
		}
	}

    /// <summary>
    /// Returns the collected effect for one of the four known resource names, or null for any other
    /// name. The effect is returned unplayed, so the caller places and plays it.
    /// </summary>
    public OneShotFx ProvideCollectedResourceFX(string resourceName)
    {
        string flyingFx = String.Empty;
        switch (resourceName)
        {
			case "materials":
				flyingFx = "FX_CollectedMaterials";
				break;
			case "supplies":
				flyingFx = "FX_CollectedSupplies";
				break;
			case "characters_currency":
				flyingFx = "FX_CollectedChicken";
				break;
			case "gems":
				flyingFx = "FX_CollectedPremium";
				break;
			default:
				return null;
        }
        
        return _oneShotFxSystem.Provide(flyingFx);
    }

	/// <summary>
	/// Parameterless callback type used for the success and error callbacks of CheckResource.
	/// </summary>
	public delegate void OnResourceProvided();
}
}
