/*
 * Shows one sale offer and runs its purchase. Show picks the currency symbol from the native store
 * entry for the sale's SKU. Refresh then fills the labels, prices, reward slots and countdown, and
 * subscribes to the per-second server time event, which keeps the countdown current and hides the
 * button at the sale's end time. Clean removes that subscription and the success callback.
 * OnClicked buys through the sales system behind a loading popup. Success plays reward effects,
 * may open the gacha opening menu, hides the button and raises OnSaleButtonSuccess, while failure
 * re-enables the button and shows an error popup.
 */
namespace Zaltanix.Zombies.UI.Widgets.Buttons
{
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using Zenject;
	using Zaltanix.Zombies.Utils;
	using Zaltanix.Zombies.UI.Menus;
	using Zaltanix.Zombies.UI.Menus.Gacha;
	using Zaltanix.Zombies.Utils.Localization;
	using Zaltanix.Zombies.Model.Sales;
	using Zaltanix.Frameworks.MVC;
	using Zaltanix.Messaging;
	using Zaltanix.Zombies.Model.User;
	using Zaltanix.Core.Analytics;
	using zaltanix.ui;
	using System;
	using Zaltanix.Core.Game.Funnel;
	using Zaltanix.Zombies.Systems.Gacha;
    using zaltanix.coreserver.controllers;
    using Zaltanix.Core.Game.Utils.ExtensionMethods;
    using Zaltanix.Core.Game.Analytics;

	public class SaleButton : View<Sale>
	{
		#region Editor Properties

		[SerializeField] private LocalizedLabel _titleLabel;
		[SerializeField] private LocalizedLabel _descriptionLabel;
		[SerializeField] private TextMeshProUGUI _valueMultiplierLabel;
		[SerializeField] private Image _featuredImage;
		[SerializeField] private ResourceRelatedLabel[] _resourceRewards;
		[SerializeField] private TextMeshProUGUI _timeLeftLabel;
		[SerializeField] private TextMeshProUGUI _previousPriceLabel;
		[SerializeField] private TextMeshProUGUI _currentPrice;

		#endregion

		#region Injections

		[Inject] private global::zaltanix.inapp.ISalesSystem _salesSystem;
		[Inject] private global::zaltanix.inapp.INativeInAppSystem _nativeInAppSystem;
		[Inject] private global::zaltanix.inapp.IInAppSystem _inAppSystem;
		[Inject] private IMessageBus _messageBus;
		[Inject] private zaltanix.coreserver.controllers.ServerTimeController _serverTimeController;
		[Inject] private Zaltanix.Game.GameStaticModel _gameStaticModel;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private Zaltanix.Zombies.Controllers.Resources.ResourcesController _resourcesController;
		[Inject] private UserModel _userModel;
		[Inject] private IAnalyticsProvider _analyticsProvider;
		[Inject] private IFunnelSystem _funnelSystem;
		[Inject] private GachaSystem _gachaSystem;

		#endregion

		/// <summary>
		/// These are write-only setters that push each value into its label, and the key setters
		/// localize it at once.
		/// </summary>
		public string TitleKey
		{
			set
			{
				_titleLabel.key = value;
				_titleLabel.Localize();
			}
		}

		public string DescriptionKey
		{
			set
			{
				_descriptionLabel.key = value;
				_descriptionLabel.Localize();
			}
		}

		public int ValueMultiplier
		{
			set
			{
				_valueMultiplierLabel.text = string.Format("x{0}", value);
			}
		}

		public Sprite FeaturedImage
		{
			set
			{
				_featuredImage.sprite = value;
			}
		}

		public int TimeLeft
		{
			set
			{
				_timeLeftLabel.text = value.ToReadableTime();
			}
		}

		/// <summary>
		/// Both price setters prefix _currencySymbol, so they must run after Show has chosen it.
		/// </summary>
		public float PreviousPrice
		{
			set
			{
				_previousPriceLabel.text = string.Format("{0} {1}", _currencySymbol, value.ToDotSeparated());
			}
		}

		public float CurrentPrice
		{
			set
			{
				_currentPrice.text = string.Format("{0} {1}", _currencySymbol, value.ToDotSeparated());
			}
		}

		private Button _button;
		private string _currencySymbol;

		/// <summary>
		/// This is invoked after a successful purchase, and Clean clears it.
		/// </summary>
		public Action OnSaleButtonSuccess;

		protected override void Show(Sale model)
		{
			_button = GetComponent<Button>();

			// The store's symbol is used only when native in-apps are loaded and one of them
			// matches the SKU. Otherwise the symbol falls back to "$".
			if (_nativeInAppSystem.areNativeInAppsLoaded &&
				_nativeInAppSystem.nativeInApps.TryGetValue(model.InApp.sku, out var nativeInApp))
			{
				_currencySymbol = nativeInApp.currencySymbol;
			}
			else
			{
				_currencySymbol = "$";
			}

			Refresh(model);
		}

		protected void Refresh(Sale sale)
		{
			TitleKey = sale.TitleKey;
			DescriptionKey = sale.DescriptionKey;
			ValueMultiplier = sale.PreviousPriceBonus;
			FeaturedImage = sale.FeaturedSpinImage;
			PreviousPrice = sale.PreviousPrice;

			// The current price must come from the native store entry. If that entry is missing, a
			// fatal error event is sent and the exception ends Refresh, so the rewards, timer and
			// subscription are never set up.
			if (_nativeInAppSystem.nativeInApps.TryGetValue(sale.InApp.sku, out var nativeInApp))
			{
				CurrentPrice = nativeInApp.priceValue;
			}
			else
			{
				string error = "Missing Native InApp with SKU " + sale.InApp.sku + ". Make sure it is defined in iTunes and Google Play";
				_analyticsProvider.SendEvent(new ErrorEvent("MISSING_INAPP", ErrorEvent.ESeverity.Fatal, error));
				throw new Exception(error);
			}

			// Slots are filled up to the smaller of the reward count and the slot count, and their
			// parent objects are shown. The next loop hides the remaining slots. With 2 rewards
			// and 4 slots, slots 0 and 1 are shown and slots 2 and 3 are hidden.
			for (int i = 0; i < sale.ResourceRewardCount && i < _resourceRewards.Length; i++)
			{
				string resource = sale.GetResourceName(i);
				int amount = sale.GetResourceAmount(i);

				ResourceRelatedLabel resourceRelatedLabel = _resourceRewards[i];
				resourceRelatedLabel.transform.parent.gameObject.SetActive(true);
				resourceRelatedLabel.ResourceId = resource;
				resourceRelatedLabel.Amount = amount;
			}

			for (int i = sale.ResourceRewardCount; i < _resourceRewards.Length; i++)
			{
				ResourceRelatedLabel resourceRelatedLabel = _resourceRewards[i];
				resourceRelatedLabel.transform.parent.gameObject.SetActive(false);
			}

			// The show event is sent only when a funnel exists, under Sales, the funnel id and
			// Show.
			if (_funnelSystem.HasFunnel)
			{
				var eventData = new DesignEvent(sale.Id, null, new string[]{"Sales", _funnelSystem.FunnelId, "Show"});
				_analyticsProvider.SendEvent(eventData);
			}

			RefreshTime(sale);

			_messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
		}

		protected void RefreshTime(Sale sale)
		{
			// The remaining time is the sale's end time minus the current server timestamp, and it
			// turns negative once the end has passed.
			int timeLeft = sale.EndTime - _serverTimeController.GetServerTimestamp();

			TimeLeft = timeLeft;
		}

		public override void Clean()
		{
			_messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
			OnSaleButtonSuccess = null;
		}

		protected void OnSecondElapsed(IMessageBusEvent eventData)
		{
			RefreshTime(Model);

			ServerTimeController.SecondElapsedEvent secondElapsedEvent = eventData as ServerTimeController.SecondElapsedEvent;

			// Once the event's time reaches or passes the end time, the button's game object is
			// deactivated.
			if (secondElapsedEvent.Time >= Model.EndTime)
			{
				gameObject.SetActive(false);
			}
		}

		public void OnClicked()
		{
			LoadingPopup popup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");

			// The button stays disabled while the purchase is pending, and both the success and
			// error handlers re-enable it.
			_button.interactable = false;

			popup.SetLocalPosition(Vector3.zero);
			popup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_LOADING", LocalizationSystem.ECategory.UI));
			popup.Initialize();
			popup.Show();

			// Both callbacks hide the loading popup before handling the result.
			_salesSystem.Purchase(Model.Id, (reply) =>
			{
				popup.Hide();

				OnPurchaseSuccess(reply);
			}, () =>
			{
				popup.Hide();

				OnPurchaseError();
			});
		}

		private void OnPurchaseSuccess(Core.Game.Server.Calls.InApp.Sales.CallPurchaseSale reply)
		{
			// Collect effects are played at this button's position for up to three resource names
			// taken from the static in-app entry.
			var inApp = _gameStaticModel.GetInApp(Model.InAppId);

			ShowResourceReward(inApp.resource1);
			ShowResourceReward(inApp.resource2);
			ShowResourceReward(inApp.resource3);

			var legacyPrizes = reply.prizes;

			// Server prizes are converted by the gacha system and shown in the gacha opening menu,
			// with the sale's image name set as the box.
			if (legacyPrizes.Length > 0)
			{
				GachaOpeningMenu gachaOpeningMenu = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");
				gachaOpeningMenu.Context = "Sale";
				gachaOpeningMenu.GachaId = Model.Id;
				gachaOpeningMenu.Box = Model.FeaturedSpinImageName;
				gachaOpeningMenu.OnFinishAction = OnGachaMenuEnds;
				gachaOpeningMenu.Prizes = _gachaSystem.ConvertFromLegacy(legacyPrizes);
				gachaOpeningMenu.Initialize();
				gachaOpeningMenu.Show();
			}

			// The button hides itself after a purchase but is left interactable for when it is
			// shown again.
			gameObject.SetActive(false);
			_button.interactable = true;

			if (OnSaleButtonSuccess != null)
			{
				OnSaleButtonSuccess();
			}
		}

		private void OnGachaMenuEnds()
		{
		}

		private void OnPurchaseError()
		{
			_button.interactable = true;

			// The error popup has only an accept button, and that button has no callback.
			ConfirmationPopup popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");

			popup.Initialize();
			popup.SetLocalPosition(Vector3.zero);
			popup.SetAcceptCallback(null);
			popup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_ERROR", LocalizationSystem.ECategory.UI));
			popup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
			popup.DisableCancelButton();
			popup.Show();
		}

		private void ShowResourceReward(string resourceName)
		{
			// Empty names and "-" mean no reward and are skipped.
			if (string.IsNullOrEmpty(resourceName))
				return;

			if (resourceName == "-")
				return;

			_resourcesController.ShowCollectFX(resourceName, transform.position);
		}
	}
}
