/*
 * Shows a time-limited sale offer and handles its purchase. Each time the menu is shown it picks
 * the first unexpired sale from the player's sale ids and reports a show event to analytics. It
 * then fills in the featured character, title, bonus multiplier, reward widgets and price, and
 * plays a chained entrance animation. A one-second server tick from the message bus updates the
 * countdown and deactivates the menu once the sale ends. Buying goes through the sales system
 * behind a loading popup. Success plays resource collect effects, opens a gacha opening menu if
 * prizes came back, and navigates back; failure shows a one-button error popup.
 */
using System;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.coreserver.controllers;
using zaltanix.inapp;
using zaltanix.ui;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Funnel;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Game;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Sales;
using Sale = Zaltanix.Zombies.Model.Sales.Sale;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus.Offer
{
    /// <summary>
    /// The Offer menu.
    /// </summary>
    public class NewOfferMenu : Menu
    {
        [Inject]
        private GameStaticModel _gameTemplates;

        [Inject(Id = "player")]
        private Faction playerFaction;

        [Inject]
        private IMessageBus _messageBus;

        [Inject]
        private ServerTimeController _serverTimeController;

        /// <summary>
        /// Sale ids from the player's dynamic model are resolved to sale objects through this
        /// warehouse.
        /// </summary>
        [Inject]
        private IWarehouse<ISale> _sales;

        [Inject(Id = "localplayer")]
        private IGameDynamicModel _gameDynamicModel;

        [Inject]
        private ISalesSystem _salesSystem;

        [Inject]
        private MenuProvider _menuProvider;

        [Inject]
        private ResourcesController _resourcesController;

        [Inject]
        private INativeInAppSystem _nativeInAppSystem;

        [Inject]
        private IAnalyticsProvider _analyticsProvider;

        [Inject]
        private IconManager _iconManager;

        [Inject]
        private BuildingsController _buildingsController;

        [Inject]
        private zaltanix.corebase.user.UserModel _userModel;

        [Inject]
        private IFunnelSystem _funnelSystem;

        [Inject]
        private CharacterCamera _characterCamera;

        [Inject]
        private GachaSystem _gachaSystem;

        public System.Action OnHideMenu;

        [HideInInspector]
        public MainMenu mainMenu;

        [SerializeField]
        private RectTransform _payButton;

        [SerializeField]
        private RectTransform _gems;

        [SerializeField]
        private RectTransform _gemsInfo;

        [SerializeField]
        private RectTransform _characterInfo;

        [SerializeField]
        private RectTransform _title;

        [SerializeField]
        private Image _background;

        [SerializeField]
        private Image _textureBackground;

        [SerializeField]
        private RectTransform _value;

        [SerializeField]
        private RectTransform _timer;

        [SerializeField]
        private RectTransform _box;

        [SerializeField]
        private RectTransform _boxInfo;

        [SerializeField]
        private RectTransform _constructor;

        [SerializeField]
        private RectTransform _constructorInfo;

        [SerializeField]
        private RectTransform _closeButton;

        [SerializeField]
        private RectTransform _fillMaterials;

        [SerializeField]
        private RectTransform _fillMaterialInfo;

        [SerializeField]
        private TextMeshProUGUI _timeLabel;

        [SerializeField]
        private TextMeshProUGUI _characterNameLabel;

        [SerializeField]
        private TextMeshProUGUI _characterRarityLabel;

        [SerializeField]
        private TextMeshProUGUI _buyButtonLabel;

        [SerializeField]
        private TextMeshProUGUI _valueLabel;

        [SerializeField]
        private TextMeshProUGUI _titleLabel;

        /// <summary>
        /// Each widget is matched to a reward by its Resource string ("gems", "builder", "gacha",
        /// "fillMaterial" or a resource name).
        /// </summary>
        [SerializeField]
        private OfferRewardWidget[] _offerRewardWidgets;

        [SerializeField]
        private Image _titleBackgroundCharacter;

        [SerializeField]
        private float _scaleTime = 0.26f;

        [SerializeField]
        private float _moveTime = 0.425f;

        [SerializeField]
        private GameObject[] _particles;

        [SerializeField]
        private ParticleSystem _chestParticlesBackgrountStart;

        [SerializeField]
        private ParticleSystem _chestParticlesBackgrountSoftColour;

        [SerializeField]
        private ParticleSystem _chestParticlesPoints;

        [Header("Limited Stock")]
        [SerializeField]
        private GameObject _limitedStockArea;

        [SerializeField]
        private TextMeshProUGUI _availableStockLabel;

        /// <summary>
        /// The sale currently on display, picked again on every ShowMenu; the countdown and
        /// purchase handlers read it.
        /// </summary>
        private Sale _sale;

        private string _currencySymbol;

        private float _userVariance;

        /// <summary>
        /// The second-elapsed subscription drives the countdown label and the end-of-sale check in
        /// OnSecondElapsed.
        /// </summary>
        protected override void SubscribeInternal()
        {
            _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }

        protected override void UnsubscribeInternal()
        {
            _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }

        protected override void CleanMenu()
        {
            _characterCamera.Clean();
            // Clearing the callback means a handler a caller assigned fires only on hides before
            // the next clean.
            OnHideMenu = null;
        }

        protected override void HideMenu()
        {
            foreach (var particle in _particles)
            {
                particle.SetActive(false);
            }

            _characterCamera.Hide();
            OnHideMenu?.Invoke();
        }

        protected override void InitializeMenu()
        {
            _sale = (Sale)FindValidSale();
            
            if (_sale == null)
            {
                return;
            }
        }

        /// <summary>
        /// For each resource reward, every widget with the same Resource is switched on and
        /// labelled like "+1.000". Widgets with no match stay off, as ShowMenu left them.
        /// </summary>
        private void SetResources()
        {
            for (int i = 0; i < _sale.ResourceRewardCount; i++)
            {
                string resourceName = _sale.GetResourceName(i);
                int resourceAmount = _sale.GetResourceAmount(i);

                foreach (OfferRewardWidget widget in _offerRewardWidgets)
                {
                    if (widget.Resource != resourceName)
                    {
                        continue;
                    }
                    // The builder reward is hidden once builder capacity reaches the length of the
                    // builder_guild per-level array. For example, a five-entry array and a
                    // capacity of 5 leave the builder widget off.
                    if (widget.Resource == "builder")
                    {
                        int amountBuilders = _buildingsController.CalculateMaxCapacity("builder");
                        int builderBase = _buildingsController.GetTemplate("builder_guild").max_per_main_building_level.Length;
                        if (amountBuilders >= builderBase)
                        {
                            continue;
                        }
                    }

                    widget.IsActivated = true;
                    widget.SetValueLabel("+" + resourceAmount.ToDotSeparated());

                    if (widget.Resource == "gems")
                    {
                        // The gem icon depends on the amount, so larger gem rewards can show a
                        // different pack image.
                        widget.SetIcon(_iconManager.GetGemPack(resourceAmount));
                    }
                }
            }

            // GACHA SETUP
            if (!string.IsNullOrEmpty(_sale.FeaturedSpinNameKey))
            {
                foreach (OfferRewardWidget widget in _offerRewardWidgets)
                {
                    if (widget.Resource != "gacha")
                    {
                        continue;
                    }

                    widget.IsActivated = true;
                    widget.SetIcon(_sale.FeaturedSpinImage);
                    widget.SetResourceLabel(LocalizationSystem.Localize(_sale.FeaturedSpinNameKey, LocalizationSystem.ECategory.GachaSpins));
                }
            }

            // FILL MATERIALS
            if (_sale.IsWarehouseFilled("materials"))
            {
                foreach (OfferRewardWidget widget in _offerRewardWidgets)
                {
                    if (widget.Resource != "fillMaterial")
                    {
                        continue;
                    }

                    widget.IsActivated = true;
                }
            }
        }

        /// <summary>
        /// The integer rarity is cast to ERarity and its enum name is appended to "CH_RARITY_" to
        /// build the localization key. The same rarity colour tints both the rarity label and the
        /// title background.
        /// </summary>
        private void SetCharacterInfo()
        {
            _characterNameLabel.text = LocalizationSystem.Localize(_sale.FeaturedCharacter.name, LocalizationSystem.ECategory.Characters);

            ERarity rarity = (ERarity)_sale.FeaturedCharacter.rarity;
            _characterRarityLabel.text = LocalizationSystem.Localize("CH_RARITY_" + rarity, LocalizationSystem.ECategory.Characters);

            Color rarityColor = Character.GetRarityColor(rarity);

            _characterRarityLabel.color = rarityColor;
            _titleBackgroundCharacter.color = rarityColor;
        }

        /// <summary>
        /// The store's own price is preferred when native in-apps are loaded and contain the sale's
        /// sku. It uses the preformatted price string if the store gives no currency symbol, else
        /// the symbol plus priceValue with two decimals. Otherwise the label falls back to "$ " and
        /// the sale's pseudoprice.
        /// </summary>
        private void SetBuyButtonInfo()
        {
            if (_nativeInAppSystem.areNativeInAppsLoaded
                && _nativeInAppSystem.nativeInApps.ContainsKey(_sale.InApp.sku))
            {
                var nativeInApp = _nativeInAppSystem.nativeInApps[_sale.InApp.sku];
                if (string.IsNullOrEmpty(nativeInApp.currencySymbol))
                {
                    _buyButtonLabel.text = nativeInApp.price;
                }
                else
                {
                    _buyButtonLabel.text = nativeInApp.currencySymbol + " " + nativeInApp.priceValue.ToDotSeparated("N2");
                }
            }
            else
            {
                _buyButtonLabel.text = "$ " + _sale.InApp.pseudoprice.ToDotSeparated();
            }        
        }

        protected override void ShowMenu()
        {
            // The sound plays before the sale lookup, so it also plays when no valid sale exists
            // and nothing else is set up.
            un.Play("offer_sound", AudioSystem.ECategory.SFX, 1f, AudioSystem.EPlayMode.Sequence, AudioSystem.EPriority.Highest);

            _limitedStockArea.SetActive(false);

            _sale = (Sale)FindValidSale();
            if (_sale == null)
            {
                return;
            }
            SendShowAnalytic(_sale);

            // Every widget is switched off before the character check. A sale with no featured
            // character therefore leaves all rewards hidden and skips the animation and camera.
            for(int j = 0; j < _offerRewardWidgets.Length; j++)
            {
                _offerRewardWidgets[j].IsActivated = false;
            }

            if (_sale.FeaturedCharacter == null)
            {
                return;
            }

            SetCharacterInfo();

            _titleLabel.text = LocalizationSystem.Localize(_sale.TitleKey, LocalizationSystem.ECategory.Store);
            _valueLabel.text = "x" + _sale.PreviousPriceBonus;

            SetResources();
            SetBuyButtonInfo();

            foreach (var particle in _particles)
            {
                particle.SetActive(true);
            }

            // The reset must come first, because the tweens scale from zero and slide from the
            // offscreen offsets that ResetAnimation sets.
            ResetAnimation();
            AnimateMenu();

            // The camera is cleaned before a new character is set, then initialized and shown in
            // that order.
            _characterCamera.Clean();
            _characterCamera.SetCharacter(_sale.FeaturedCharacter.id, true);
            _characterCamera.Initialize();
            _characterCamera.Show();

            RefreshLimitedPurchases();
        }

        public void RefreshLimitedPurchases()
        {
        }

        /// <summary>
        /// Walks the player's sale ids in order and skips empty ids, ids with no sale in the
        /// warehouse or a non-Sale object, and expired sales. It returns the first one left, or
        /// null if none remain.
        /// </summary>
        public ISale FindValidSale()
        {
            foreach (string saleId in _gameDynamicModel.Sales)
            {
                if (string.IsNullOrEmpty(saleId))
                {
                    continue;
                }

                var sale = _sales.Find(saleId) as Sale;
                if (sale == null)
                {
                    continue;
                }

                if (!IsValidSale(sale))
                {
                    continue;
                }

                return sale;
            }

            return null;
        }

        /// <summary>
        /// A sale is still valid when its end time equals the current server time; it fails only
        /// once EndTime is strictly earlier.
        /// </summary>
        private bool IsValidSale(Sale sale)
        {
            if (sale == null)
            {
                return false;
            }
            if (sale.EndTime < _serverTimeController.Time)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each stage starts in the OnComplete of the one before. With the default 0.26 s scale and
        /// 0.425 s move times, the close button starts at 0.5 + 4 × 0.26 + 0.425 + 0.26 = 2.225 s
        /// and is fully scaled by about 2.485 s.
        /// </summary>
        private void AnimateMenu()
        {
            Ease ease = Ease.OutBack;

            // The half-second Z move on the title runs before anything scales in.
            _title.DOMoveZ(0, 0.5f).OnComplete(() =>{
                _title.DOScale(1, _scaleTime).SetEase(ease);
                _payButton.DOScale(1, _scaleTime).SetEase(ease).OnComplete(() =>{
                    _gems.DOScale(1, _scaleTime).SetEase(ease).OnComplete(() =>{
                        _box.DOScale(1, _scaleTime).SetEase(ease).OnComplete(() =>{
                            _fillMaterials.DOScale(1, _scaleTime).SetEase(ease);
                            _constructor.DOScale(1, _scaleTime).SetEase(ease).OnComplete(() =>{
                                _constructorInfo.gameObject.SetActive(true);
                                _boxInfo.gameObject.SetActive(true);
                                _gemsInfo.gameObject.SetActive(true);

                                // These end positions are the resting layout: box info settles at
                                // x 15 and character info at x -180 rather than 0.
                                _constructorInfo.DOLocalMoveX(0, _moveTime).SetEase(ease);
                                _boxInfo.DOLocalMoveX(15, _moveTime).SetEase(ease);
                                _gemsInfo.DOLocalMoveX(0, _moveTime).SetEase(ease);

                                _fillMaterialInfo.gameObject.SetActive(true);
                                _fillMaterialInfo.DOLocalMoveX(0, _moveTime).SetEase(ease);
                                _characterInfo.DOLocalMoveX(-180, _moveTime).SetEase(ease).OnComplete(() =>{
                                    _value.DOScale(1, _scaleTime).SetEase(ease);
                                    _timer.DOScale(1, _scaleTime).SetEase(ease).OnComplete(() =>{
                                        _closeButton.DOScale(1, _scaleTime).SetEase(ease);
                                    });
                                });
                            });
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Remaining time is the sale end minus the current server timestamp, formatted for the
        /// timer label.
        /// </summary>
        protected void RefreshTime(Sale sale)
        {
            var time = sale.EndTime - _serverTimeController.GetServerTimestamp();

            _timeLabel.text = time.ToReadableTime();
        }

        /// <summary>
        /// Does nothing without a sale. Otherwise it refreshes the countdown first, then
        /// deactivates the whole object once the tick time reaches the sale's end time.
        /// </summary>
        protected void OnSecondElapsed(IMessageBusEvent eventData)
        {
            if (_sale == null)
            {
                return;
            }

            RefreshTime(_sale);

            var secondEvent = eventData as ServerTimeController.SecondElapsedEvent;
            if (secondEvent.Time >= _sale.EndTime)
            {
                gameObject.SetActive(false);
            }

            RefreshLimitedPurchases();
        }

        /// <summary>
        /// Sets every animated element to its start state. Panels go to scale zero, and info panels
        /// go to offscreen x offsets (-900, 500, 800, -1100) that AnimateMenu later moves back in.
        /// </summary>
        private void ResetAnimation()
        {
            _title.localScale = Vector2.zero;
            _payButton.localScale = Vector2.zero;
            _gems.localScale = Vector2.zero;
            _box.localScale = Vector2.zero;
            _constructor.localScale = Vector2.zero;
            _fillMaterials.localScale = Vector2.zero;

            _constructorInfo.localPosition = new Vector2(-900, 0);
            // Box info is moved with a zero-duration tween rather than by assigning localPosition
            // like the others.
            _boxInfo.DOLocalMoveX(500, 0);

            _gemsInfo.localPosition = new Vector2(-900, 0);
            _value.localScale = Vector2.zero;
            _timer.localScale = Vector2.zero;
            // Only x is reset here; character info keeps its current y.
            _characterInfo.localPosition = new Vector2(-1100, _characterInfo.localPosition.y); ;
            _closeButton.localScale = Vector2.zero;
            _constructorInfo.gameObject.SetActive(false);

            _fillMaterialInfo.gameObject.SetActive(false);
            _fillMaterialInfo.localPosition = new Vector2(800, 0);

            _boxInfo.gameObject.SetActive(false);
            _gemsInfo.gameObject.SetActive(false);
        }

        /// <summary>
        /// The loading popup is fetched synchronously, centred, described and shown before the
        /// purchase starts. Both purchase outcomes hide it before handling the result.
        /// </summary>
        public void OnBuyCallback()
        {
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.SetLocalPosition(Vector3.zero);
            loadingPopup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_LOADING", LocalizationSystem.ECategory.UI));
            loadingPopup.Initialize();
            loadingPopup.Show(false);

            _salesSystem.Purchase(_sale.Id, 
                (CallPurchaseSale reply) =>
                {
                    loadingPopup.Hide(false);
                    OnPurchaseSuccess(reply);
                },
                () =>
                {
                    loadingPopup.Hide(false);
                    OnPurchaseError();
                }
            );
        }

        /// <summary>
        /// Collect effects play for the in-app's three resource slots. If the reply has prizes, a
        /// gacha opening menu is opened for this sale. The menu navigates back either way.
        /// </summary>
        private void OnPurchaseSuccess(CallPurchaseSale reply)
        {
            InAppStaticModel inApp = _gameTemplates.GetInApp(_sale.InAppId);

            ShowResourceReward(inApp.resource1);
            ShowResourceReward(inApp.resource2);
            ShowResourceReward(inApp.resource3);

            zaltanix.coreserver.calls.gachas.GachaPrizesModel[] prizeReward = reply.prizes;
            if (prizeReward.Length > 0)
            {
                string box = string.Empty;
                // The box name is the last '/'-separated segment of the spin image name; for
                // example "a/b/chest" gives "chest".
                string[] featuredSpinImageNameSplit = _sale.FeaturedSpinImageName.Split("/".ToCharArray());

                if (featuredSpinImageNameSplit.Length > 0)
                {
                    box = featuredSpinImageNameSplit[featuredSpinImageNameSplit.Length - 1];
                }

                GachaOpeningMenu gachaOpeningMenu = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");
                gachaOpeningMenu.Context = "Sale";
                gachaOpeningMenu.GachaId = _sale.Id;
                // Prizes from the purchase reply are converted by the gacha system before the
                // opening menu receives them.
                gachaOpeningMenu.Prizes = _gachaSystem.ConvertFromLegacy(prizeReward);
                gachaOpeningMenu.OnFinishAction = OnGachaMenuEnds;
                gachaOpeningMenu.Box = box;
                gachaOpeningMenu.Initialize();
                gachaOpeningMenu.Show(false);
            }

            MenuNavigator.GoBack();
        }

        private void OnGachaMenuEnds()
        {
            
        }

        private void OnPurchaseError()
        {
            // A one-button popup with no accept callback, so accepting only closes it.
            ConfirmationPopup popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            popup.Initialize();
            popup.SetLocalPosition(Vector3.zero);
            popup.SetAcceptCallback(null);
            popup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_ERROR", LocalizationSystem.ECategory.UI));
            popup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
            popup.DisableCancelButton();

            popup.Show(false);
        }

        /// <summary>
        /// Empty names and "-" are skipped, so a slot with either value plays no collect effect.
        /// </summary>
        private void ShowResourceReward(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                return;
            }

            if (resourceName == "-")
            {
                return;
            }

            _resourcesController.ShowCollectFX(resourceName, transform.position);
        }

        private void SendShowAnalytic(Sale sale)
        {
            // The event carries the sale id and the path Sales, the current funnel id, Show.
            var analyticEvent = new DesignEvent(sale.Id, null, new [] { "Sales", _funnelSystem.FunnelId, "Show" });
            _analyticsProvider.SendEvent(analyticEvent);
        }
    }
}
