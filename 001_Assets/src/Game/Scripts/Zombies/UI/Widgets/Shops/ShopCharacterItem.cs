/*
 * Sells character fragments through an incremental sale whose price rises with every purchase, and
 * batches quick taps into one server purchase. SetModel supplies the sale, and InitializeWidget
 * then resolves the fragment's character, draws the widget and subscribes to a static id that all
 * items share. Each price-button tap spends resources locally, updates the display at once and
 * restarts a short countdown. When the countdown runs out, Update sends one purchase call for all
 * the taps counted so far, and the success or error handler hides the loading popup and reports
 * the result. While taps are pending, the shared id holds this sale, so every other item greys
 * itself out and ignores taps until the call is sent.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Server.Calls.IncrementalSales;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Game;
using Zaltanix.Zombies.Console;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Gachas.Prizes;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.gachas;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.corebase.user;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using Character = Zaltanix.Zombies.Model.Characters.Character;
using CharacterDynamicModel = Zaltanix.Zombies.Model.Characters.CharacterDynamicModel;
using CharacterStaticModel = Zaltanix.Zombies.Model.Characters.CharacterStaticModel;
using LoadingPopup = Zaltanix.Zombies.UI.Menus.LoadingPopup;
using UserModel = Zaltanix.Zombies.Model.User.UserModel;
using ItemStaticModel = Zaltanix.Zombies.Model.Items.ItemStaticModel;

namespace Zaltanix.Zombies.UI.Widgets
{

    /// <summary>
    /// SetModel must run before InitializeWidget, because initialization and every refresh read
    /// IncrementalSale without a null check.
    /// </summary>
    public class ShopCharacterItem : Widget
    {
        [Inject(Id = "localplayer")] private GameDynamicModel _dynamicData;
        [Inject] private zaltanix.ui.MenuProvider _menuProvider;
        [Inject] private GameStaticModel _gameStaticModel;
        [Inject] private ResourcesController _resourcesController;
        [Inject] private IconManager _iconManager;
        [Inject] private IWarehouse<zaltanix.core.model.character.Character> _characterWarehouse;
        [Inject] private zaltanix.coreserver.controllers.ServerTimeController _serverTime;
        [Inject] private CallPurchaseIncrementalSale.Factory _factory;
        [Inject] private IAnalyticsProvider _analyticsProvider;
        [Inject(Id = "localplayer")] private UserModel _userModel;
        [Inject] private UserController _userController;
        [Inject] private GachaSystem _gachaSystem;

        [SerializeField] private TextMeshProUGUI _nameLabel;
        [SerializeField] private TextMeshProUGUI _quantityLabel;
        [SerializeField] private PriceButton _priceButton;

        [SerializeField] private Image _characterImage;
        [SerializeField] private Image _splashImage;
        
        [SerializeField] private LevelProgressWidget _levelProgressWidget;

        /// <summary>
        /// Seconds of no tapping after the last tap before the batched call goes out; each tap
        /// restarts the count. With 0.4, taps at 0, 0.3 and 0.6 s send one call at about 1.0 s with
        /// three items.
        /// </summary>
        [SerializeField] private float TimeBeforeSendingBatchedCall = 0.4f;
        [SerializeField] private Color _materialsColor;
        [SerializeField] private Color _materialsPressedColor;
        [SerializeField] private Color _suppliesColor;
        [SerializeField] private Color _suppliesPressedColor;
        [SerializeField] private Color _charactersCurrencyColor;
        [SerializeField] private Color _charactersCurrencyPressedColor;
        [SerializeField] private Color _gemsColor;
        [SerializeField] private Color _gemsPressedColor;
        [SerializeField] private Color _gemsIconColor;
        [SerializeField] private Color _backgroundDisabled;
        [SerializeField] private Color _backgroundEnabled;
        [SerializeField] private Color _characterDisabled;
        [SerializeField] private Color _characterNormal;
        [SerializeField] private Color _characterRare;
        [SerializeField] private Color _characterLegendary;
        [SerializeField] private Color _characterEpic;
        [SerializeField] private Material _uiMaterial;
        [SerializeField] private Material _greyscaleMaterial;

        [SerializeField] private GameObject _characterInfoEnabled;
        [SerializeField] private GameObject _characterInfoDisabled;

        /// <summary>
        /// Resolved from IncrementalSale.Resource during initialization; the shown code does not
        /// read it again.
        /// </summary>
        private zaltanix.resources.ResourceStaticModel _costResource;
        private CharacterStaticModel _staticCharacterModel;
        private CharacterDynamicModel _dynamicCharacterModel;

        /// <summary>
        /// Cached by RefreshWidget so SetPriceButton can show it; taps recompute the cost instead
        /// of reading this value.
        /// </summary>
        private int _price;
        private bool _isTapping = false;
        private int _numberOfTaps = 0;
        /// <summary>
        /// Copied from _numberOfTaps when a batch is sent, so analytics can report that batch after
        /// the tap counter is reset; cleared on success only.
        /// </summary>
        private int _purchasesCount = 0;
        private float _startTappingTime = 0.0f;
        /// <summary>
        /// Limit minus TimesPurchased, recomputed on every refresh; zero or less means sold out.
        /// </summary>
        private int _fragmentsRemain;
        /// <summary>
        /// Total cost spent locally across the taps of the current batch, sent as the sink amount
        /// on success and cleared on success or error.
        /// </summary>
        private int _charactersCurrencyWasted;

        /// <summary>
        /// Static, so every ShopCharacterItem shares it. It holds the id of the sale with unsent
        /// taps, or null when no batch is pending.
        /// </summary>
        private static ReactiveProperty<string> _currentPurchasedIncrementalSaleId = new ReactiveProperty<string>();
        private IDisposable _incrementalSaleSubscription;
        private Action _purchaseSuccessCallback;
        private Action _purchaseErrorCallback;

        public IIncrementalSale IncrementalSale { get; private set; }

        public void SetModel(IIncrementalSale incrementalSale)
        {
            IncrementalSale = incrementalSale;
        }

        public void SetPurchaseSuccessCallback(Action purchaseSuccessCallback)
        {
            _purchaseSuccessCallback = purchaseSuccessCallback;
        }

        public void SetPurchaseErrorCallback(Action purchaseErrorCallback)
        {
            _purchaseErrorCallback = purchaseErrorCallback;
        }

        protected override void InitializeWidget()
        {
            // The sale's prize is an item whose static model names the character that its
            // fragments belong to; the explicit cast throws if the item model is of another type.
            var itemStaticModel = (ItemStaticModel)_gameStaticModel.GetItem(IncrementalSale.Prize);
            var characterStaticModelId = itemStaticModel.FragmentCharacter;

            _costResource = _gameStaticModel.GetResource(IncrementalSale.Resource);
            _staticCharacterModel = _gameStaticModel.GetCharacter(characterStaticModelId) as CharacterStaticModel;
            _nameLabel.text = LocalizationSystem.Localize(_staticCharacterModel.name, LocalizationSystem.ECategory.Characters);

            _characterImage.sprite = _iconManager.Get(characterStaticModelId);

            // Runs before subscribing so _fragmentsRemain is already set when the first
            // notification arrives.
            RefreshWidget();

            // A UniRx ReactiveProperty pushes its current value on subscribe, so an item created
            // while another sale holds the lock greys out at once.
            _incrementalSaleSubscription = _currentPurchasedIncrementalSaleId
                                            .Subscribe(CheckCurrentTappedIncrementalSale);
        }

        /// <summary>
        /// Runs on every change of the shared id. Sold-out items are skipped so they keep their
        /// disabled look. An item with fragments left is enabled when the lock is free or its own,
        /// and greyed out otherwise.
        /// </summary>
        private void CheckCurrentTappedIncrementalSale(string incrementalSaleId)
        {
            //if the incremental sale has fragments remaining
            if (_fragmentsRemain > 0)
            {
                if (IsUnlockedPurchasedIncrementalSale(IncrementalSale.Id))
                {
                    EnableWidget();
                    return;
                }

                LockedWidget();
            }
        }

        public void RefreshWidget()
        {
            // Fragments and price must be computed before EnableWidget, because SetPriceButton
            // shows _price.
            _fragmentsRemain = CalculateFragmentsRemain();

            _price = CalculateCost();

            _quantityLabel.text = _fragmentsRemain.ToDotSeparated();

            //Getting dynamic data from player if exists
            if (_dynamicCharacterModel == null)
            {
                // Looks for a character of this template that the player owns. If none is found,
                // the level bar shows the static model, and the lookup is tried again on the next
                // refresh until one is found.
                _dynamicCharacterModel = FindCharacterDynamic(_staticCharacterModel.id) as CharacterDynamicModel;
                if (_dynamicCharacterModel != null)
                {
                    var userCharacter = _characterWarehouse.Find(_dynamicCharacterModel.id) as Character;
                    _levelProgressWidget.EnableLevelProgressWidget(userCharacter);
                }
                else
                    _levelProgressWidget.EnableLevelProgressWidget(_staticCharacterModel);
            }
            else //If already exists just refresh
            {
                var userCharacter = _characterWarehouse.Find(_dynamicCharacterModel.id) as Character;
                _levelProgressWidget.EnableLevelProgressWidget(userCharacter);
            }

            // Sold out: at zero or fewer fragments the widget shows its disabled state instead of
            // a price button.
            if (_fragmentsRemain <= 0)
            {
                DisableWidget();
            }
            else
            {
                EnableWidget();
            }
        }

        public void EnableWidget()
        {
            _characterImage.material = _uiMaterial;

            SetPriceButton();

            _characterInfoDisabled.SetActive(false);
            _characterInfoEnabled.SetActive(true);

            // White is kept for any rarity value the switch does not list.
            var characterColor = Color.white;

            switch ((ERarity)_staticCharacterModel.rarity)
            {
                case ERarity.Common: characterColor = _characterNormal; break;
                case ERarity.Epic: characterColor = _characterEpic; break;
                case ERarity.Rare: characterColor = _characterRare; break;
                case ERarity.Legendary: characterColor = _characterLegendary; break;
            }

            _splashImage.color = characterColor;
            _nameLabel.color = characterColor;
        }

        /// <summary>
        /// Sold-out look: greyscale art, no price button, and the disabled info panel shown in
        /// place of the enabled one.
        /// </summary>
        public void DisableWidget()
        {
            _characterImage.material = _greyscaleMaterial;

            _priceButton.gameObject.SetActive(false);
            _nameLabel.color = _characterDisabled;
            _splashImage.color = _characterDisabled;

            _characterInfoDisabled.SetActive(true);
            _characterInfoEnabled.SetActive(false);
        }

        /// <summary>
        /// Look used while another sale holds the shared lock. It matches the disabled look but
        /// leaves the info panels as they are, so the item still shows its enabled info.
        /// </summary>
        public void LockedWidget()
        {
            _characterImage.material = _greyscaleMaterial;
            
            _priceButton.gameObject.SetActive(false);
            _nameLabel.color = _characterDisabled;
            _splashImage.color = _characterDisabled;
        }

        /// <summary>
        /// Claims the lock only when it is free, so a second sale never takes over a pending batch.
        /// </summary>
        private void LockPurchasedIncrementalSale()
        {
            if (_currentPurchasedIncrementalSaleId.Value == null)
            {
                _currentPurchasedIncrementalSaleId.Value = IncrementalSale.Id;
            }
        }

        /// <summary>
        /// True when no sale holds the lock or when this sale holds it.
        /// </summary>
        private bool IsUnlockedPurchasedIncrementalSale(string incrementalSaleID)
        {
            if (_currentPurchasedIncrementalSaleId == null)
            {
                return true;
            }

            if (_currentPurchasedIncrementalSaleId.Value == null)
            {
                return true;
            }

            if (_currentPurchasedIncrementalSaleId.Value == incrementalSaleID)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Releases the lock only if this sale holds it, so another sale's claim is never cleared
        /// here.
        /// </summary>
        private void UnlockPurchasedIncrementalSale()
        {
            if (_currentPurchasedIncrementalSaleId.Value == IncrementalSale.Id)
            {
                _currentPurchasedIncrementalSaleId.Value = null;
            }
        }

        /// <summary>
        /// Each purchase raises the price linearly: BasePrice 10, TimesPurchased 2 and Multiplier 3
        /// give 10 × 3 × 3 = 90. Because FakeVisualPurchaseUpdate increments TimesPurchased, the
        /// next tap costs 10 × 4 × 3 = 120.
        /// </summary>
        private int CalculateCost()
        {
            return IncrementalSale.BasePrice * (IncrementalSale.TimesPurchased + 1) * IncrementalSale.Multiplier;
        }

        /// <summary>
        /// For example, a Limit of 5 with 3 purchased leaves 2; with 5 purchased it leaves 0 and
        /// the widget is disabled.
        /// </summary>
        private int CalculateFragmentsRemain()
        {
            return IncrementalSale.Limit - IncrementalSale.TimesPurchased;
        }

        /// <summary>
        /// Returns the first owned character whose templateId matches, or null when the player owns
        /// none of that type.
        /// </summary>
        private zaltanix.core.model.character.CharacterDynamicModel FindCharacterDynamic(string characterType)
        {
            IEnumerable<string> characters = _dynamicData.Characters;
            zaltanix.core.model.character.CharacterDynamicModel characterModel = null;
            foreach (var characterId in characters)
            {
                zaltanix.core.model.character.CharacterDynamicModel currentCharacterModel = _dynamicData.GetCharacter(characterId);
                if (currentCharacterModel.templateId != characterType)
                {
                    continue;
                }

                characterModel = currentCharacterModel;
                break;
            }

            return characterModel;
        }

        /// <summary>
        /// Clears the shared lock whatever sale holds it, and does so before disposing the
        /// subscription; a change of the ReactiveProperty value notifies the items still
        /// subscribed.
        /// </summary>
        protected override void CleanWidget()
        {
            IncrementalSale = null;
            _purchaseSuccessCallback = null;

            _currentPurchasedIncrementalSaleId.Value = null;
            if (_incrementalSaleSubscription != null)
            {
                _incrementalSaleSubscription.Dispose();
            }
            _incrementalSaleSubscription = null;
        }

        /// <summary>
        /// Shows the button with the cached price and the icon of the cost resource.
        /// </summary>
        private void SetPriceButton()
        {
            _priceButton.gameObject.SetActive(true);

            _priceButton.priceLabel.text = _price.ToDotSeparated();
            _priceButton.icon.sprite = _iconManager.Get(IncrementalSale.Resource);

            // Only the four listed resource ids get a colour set; for any other resource the
            // button keeps its current ColorBlock.
            var buttonColors = new ColorBlock();
            switch (IncrementalSale.Resource)
            {
                case "gems":
                    buttonColors = new ColorBlock { normalColor = _gemsColor, disabledColor = Color.white, highlightedColor = _gemsColor, pressedColor = _gemsPressedColor, colorMultiplier = 1 };
                    _priceButton.button.colors = buttonColors;
                    break;
                case "materials":
                    buttonColors = new ColorBlock { normalColor = _materialsColor, disabledColor = Color.white, highlightedColor = _materialsColor, pressedColor = _materialsPressedColor, colorMultiplier = 1 };
                    _priceButton.button.colors = buttonColors;
                    break;
                case "supplies":
                    buttonColors = new ColorBlock { normalColor = _suppliesColor, disabledColor = Color.white, highlightedColor = _suppliesColor, pressedColor = _suppliesPressedColor, colorMultiplier = 1 };
                    _priceButton.button.colors = buttonColors;
                    break;
                case "characters_currency":
                    buttonColors = new ColorBlock { normalColor = _charactersCurrencyColor, disabledColor = Color.white, highlightedColor = _charactersCurrencyColor, pressedColor = _charactersCurrencyPressedColor, colorMultiplier = 1 };
                    _priceButton.button.colors = buttonColors;
                    break;
            }
        }

        /// <summary>
        /// Counts time only while a tap batch is open; otherwise it does nothing each frame.
        /// </summary>
        void Update()
        {
            if (!_isTapping)
            {
                return;
            }

            _startTappingTime += Time.deltaTime;
            if (_startTappingTime >= TimeBeforeSendingBatchedCall)
            {
                //send call to not block user until the call has finished
                _purchasesCount = _numberOfTaps;
                // The loading popup stays up until OnPurchaseSuccess or OnPurchaseError hides it.
                LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
                loadingPopup.SetLocalPosition(Vector3.zero);
                loadingPopup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_LOADING",LocalizationSystem.ECategory.UI));
                loadingPopup.Initialize();
                loadingPopup.Show(false);
                var purchase = _factory.Create();
                purchase.incrementalSaleId = IncrementalSale.Id;
                // All taps of the batch go in one call, so the server applies that many purchases
                // together.
                purchase.itemsBought = _numberOfTaps;
                purchase.Call((OnPurchaseSuccess), OnPurchaseError);
                // Resetting before the response arrives lets new taps start a fresh batch, and
                // releasing the lock lets other sales take taps again.
                _isTapping = false;
                _numberOfTaps = 0;
                UnlockPurchasedIncrementalSale();
            }
        }

        /// <summary>
        /// Called once per accepted tap: it restarts the countdown, counts the tap and claims the
        /// shared lock.
        /// </summary>
        private void StartTapCooldown()
        {
            _isTapping = true;
            _startTappingTime = 0.0f;
            _numberOfTaps++;
            LockPurchasedIncrementalSale();
        }

        public void OnPriceButtonClick()
        {
            // Taps on a sold-out sale are ignored; _fragmentsRemain already counts the taps made
            // locally in this batch.
            if (_fragmentsRemain <= 0)
                return;

            if (IncrementalSale == null) { return; }

            // Another sale holds the lock with taps not yet sent, so this tap is dropped.
            if (IsUnlockedPurchasedIncrementalSale(IncrementalSale.Id) == false)
            {
                Debug.Log("#IncrementalSale# Incremental sales locked by " + _currentPurchasedIncrementalSaleId.Value);
                return;
            }

            var currentTime = _serverTime.GetServerTimestamp();
            // Only a sale whose end time is still ahead of server time can be bought; an expired
            // sale goes to the error popup through OnPurchaseError(null).
            if (IncrementalSale.EndTime > currentTime) //If the sale has not ended
            {
                // On success, resources are spent locally before the server call, so the tap feels
                // instant.
                _resourcesController.CheckResource(IncrementalSale.Resource, CalculateCost(),
                    () =>
                    {
                        Debug.Log("#IncrementalSale# Fragment Id = " + IncrementalSale.Prize +
                        "Removing " + CalculateCost() + " from resources = " + _userModel.resources[IncrementalSale.Resource].Value +
                        " we should have now = " + (_userModel.resources[IncrementalSale.Resource].Value - CalculateCost()));
                            
                        // The cost is read before FakeVisualPurchaseUpdate raises TimesPurchased,
                        // so each tap is charged the price shown when it was made.
                        int costSpent = CalculateCost();
                        _userController.SpendResource(IncrementalSale.Resource, costSpent);
                        _charactersCurrencyWasted += costSpent;

                        FakeVisualPurchaseUpdate();
                        StartTapCooldown();
                    },
                    () =>
                    {
                        Debug.Log("#IncrementalSale# Error callback checking resources.");
                        Debug.Log("#IncrementalSale# Fragment Id = " + IncrementalSale.Prize + " trying to remove " + CalculateCost() +
                        " from resources = " + _userModel.resources[IncrementalSale.Resource].Value +
                        " we should have now = " + (_userModel.resources[IncrementalSale.Resource].Value - CalculateCost()));
                    }, 1);
                return;
            }

            OnPurchaseError(null);
        }

        //This method is for fake the purchase, until return the next purchase.
        private void FakeVisualPurchaseUpdate()
        {
            // Raises times_purchased on the sale's data and re-associates it, so RefreshWidget
            // shows one fewer fragment and the next price before the server replies; the level bar
            // also gets the sale's fragment amount.
            var incrementalSaleData = IncrementalSale.Data;
            incrementalSaleData.times_purchased++;
            IncrementalSale.AssociateWith(incrementalSaleData);
            RefreshWidget();
            _levelProgressWidget.AddFragments(IncrementalSale.Amount);
        }

        /// <summary>
        /// Rebuilds one legacy FRAGMENTS prize from the ids the server created and passes it to the
        /// gacha system, so the warehouses match the server after the batch.
        /// </summary>
        private void OnPurchaseSuccess(CallBase callBase)
        {        
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.Hide(false);
            RefreshWidget();
            var list = new List<GachaPrizesModel>();
            
            var itemsCreated = ((CallPurchaseIncrementalSale)callBase).items_created;
            var charactersCreated = ((CallPurchaseIncrementalSale)callBase).characters_created;


            var listItemsCreated = new List<string>();
            if(itemsCreated != null)
            foreach (var item in itemsCreated)
            {
                listItemsCreated.Add(item.Value);
            }
            var listCharactersCreated = new List<string>();
            if (charactersCreated != null)
                foreach (var item in charactersCreated)
            {
                listCharactersCreated.Add(item.Value);
            }
            
            // The prize template comes from the first created item, so one batch is treated as
            // fragments of a single template.
            var characterModel = _dynamicData.GetItem(listItemsCreated[0]);

            GachaPrizesModel gachaPrizeDevt = new GachaPrizesModel()
            {
                Type = GachaType.FRAGMENTS,
                json = characterModel.templateId,
                items_created = listItemsCreated.ToArray(),
                characters_created = listCharactersCreated.ToArray()
            };

            list.Add(gachaPrizeDevt);

            if(list.Count > 0)
            {
                GachaPrizeModel[] prizesGacha = _gachaSystem.ConvertFromLegacy(list.ToArray());
                _gachaSystem.RefreshWarehouses(prizesGacha);
            }

            // Analytics cover the whole batch: the summed spend and the number of taps saved in
            // Update. Both counters are then cleared for the next batch.
            SendPurchasedSuccessAnalytic(IncrementalSale.Resource, _charactersCurrencyWasted);
            _purchasesCount = 0;
            _charactersCurrencyWasted = 0;

            if (_purchaseSuccessCallback != null)
            {
                _purchaseSuccessCallback();
            }
        }

        /// <summary>
        /// Used both for failed calls and for taps on an expired sale, which pass null. It runs the
        /// caller's callback, then shows a one-button popup with the localized error.
        /// </summary>
        private void OnPurchaseError(CallBase callBase)
        {
            if (_purchaseErrorCallback != null)
            {
                _purchaseErrorCallback();
            }

            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.Hide(false);
            ConfirmationPopup confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            confirmationPopup.Initialize();
            confirmationPopup.SetLocalPosition(Vector3.zero);
            confirmationPopup.SetAcceptCallback(null);
            confirmationPopup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_ERROR", LocalizationSystem.ECategory.UI));
            confirmationPopup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
            confirmationPopup.DisableCancelButton();
            confirmationPopup.Show(false);
            // Only the spend counter is cleared here; _purchasesCount keeps the value Update gave
            // it.
            _charactersCurrencyWasted = 0;
        }

        /// <summary>
        /// Sends one sink event for the total amount, then one design event per batched tap. Three
        /// taps costing 10, 20 and 30 send a sink of 60 and three design events.
        /// </summary>
        private void SendPurchasedSuccessAnalytic(string resourceUsed, int amountSpent)
        {
            var customSinkEvent = new ResourceEvent(ResourceEvent.EType.Sink, "Shop", IncrementalSale.Prize, amountSpent, resourceUsed);
            _analyticsProvider.SendEvent(customSinkEvent);

            for (int i = 0; i < _purchasesCount; i++)
            {
                var designDictionary = new Dictionary<string, string>() { };
                var flowList = new string[] { "Shop", "Incremental" };
                var designEvent = new DesignEvent(IncrementalSale.Prize, designDictionary, flowList);
                _analyticsProvider.SendEvent(designEvent);
            }
        }
    }
}
