/*
 * Shows a button for a time-limited sale and opens the offer menu when it is clicked.
 * FindValidSale walks the player's sale ids and looks each one up in the sale warehouse. It
 * returns the first sale whose time window holds the current time and whose in-app sku the native
 * in-app system knows. Show caches components, subscribes to the per-second server time event,
 * then draws the character image and the remaining time. Each tick redraws the timer, and once the
 * sale runs out the button is disabled and its out animation plays. Clean and Dispose both
 * unsubscribe.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Context.GameInApp;
using Zaltanix.Zombies.Model.Arena;
using Zaltanix.Zombies.Model.Sales;
using Sale = Zaltanix.Zombies.Model.Sales.Sale;
using Zaltanix.Zombies.UI.Animations;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Pool;
using Zaltanix.Zombies.Utils.Localization;
using Coffee.UIExtensions;
using DG.Tweening;
using DG.Tweening.Core;
using DoozyUI;
using SocialPlatforms.Impl;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;
using Zaltanix.Zombies.Utils.InApp;
using Zaltanix.Core.Game.Model.Items;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.Model.Tutorial;

namespace Zaltanix.Zombies.UI.Widgets.Buttons
{
    /// <summary>
    /// Initialize fetches the Button with GetComponent, and this attribute makes Unity add one to
    /// the object if it has none.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class WelcomeSaleButton : View<Sale>, Zenject.IInitializable, IDisposable, IEventSubscriber
    {
        /// <summary>
        /// Initialize reads the IInAnimated and IOutAnimated components from this transform, so it
        /// must carry both.
        /// </summary>
        [SerializeField] private Transform _container;
        [SerializeField] private Image _featuredCharacterImage;
        [SerializeField] private TextMeshProUGUI _timeLeftLabel;
        [Inject] private IWarehouse<ISale> _sales;
        [Inject(Id = "localplayer")] private zaltanix.corebase.IGameDynamicModel _gameDynamicModel;
        [Inject] private zaltanix.inapp.ISalesSystem _salesSystem;
        [Inject] private Core.Game.Utils.ITimeProvider _timeProvider;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private TutorialSystem _tutorialSystem;
        [Inject] private zaltanix.ui.MenuProvider _menuProvider;
        [Inject] private zaltanix.inapp.INativeInAppSystem _nativeInAppSystem;
        [Inject] private UIController _uiController;

        private Button _button;
        private IInAnimated _inAnimated;
        private IOutAnimated _outAnimated;

        /// <summary>
        /// Set to true by ShowPopup; nothing in this class sets it back to false.
        /// </summary>
        public bool HasShownPopup { get; private set; }

        /// <summary>
        /// Sales are checked in the order of the player's id list. Empty ids, ids the warehouse
        /// doesn't resolve and entries that aren't Sale are skipped. Returns null when nothing
        /// qualifies.
        /// </summary>
        public ISale FindValidSale()
        {
            foreach (var id in _gameDynamicModel.Sales)
            {
                if (string.IsNullOrEmpty(id)) continue;
                var sale = _sales.Find(id) as Sale;
                if (sale == null) continue;
                if (!IsValidSale(sale)) continue;

                return sale;
            }

            return null;
        }

        public bool HasOfferToShow()
        {
            // Despite its name this local is a bool: true when any valid sale exists.
            var sale = FindValidSale() != null;
            return sale && _tutorialSystem.IsTutorialFinished;
        }

        /// <summary>
        /// The window is half-open. With StartTime 100 and EndTime 200, times 100 and 199 pass but
        /// 200 fails.
        /// </summary>
        private bool IsValidSale(Sale sale)
        {
            if (sale == null) return false;
            if (_timeProvider.Time < sale.StartTime) return false;
            else if (_timeProvider.Time >= sale.EndTime) return false;

            // A sale whose sku has no entry in the native store catalogue is treated as invalid.
            if (_nativeInAppSystem.nativeInApps.ContainsKey(sale.InApp.sku) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Initialize must run before RefreshTimer, which uses _button and _outAnimated.
        /// SubscribeToEvents is guarded by IsSubscribed, so repeated Show calls add one handler at
        /// most.
        /// </summary>
        protected override void Show(Sale model)
        {
            Initialize();
            SubscribeToEvents();

            RefreshCharacter(model);
            RefreshTimer(model, _timeProvider.Time);

            _button.interactable = true;
        }

        public override void Clean()
        {
            UnSubscribeToEvents();
        }

        private Sequence InAnimation()
        {
            return _inAnimated.Animation();
        }

        private Sequence OutAnimation()
        {
            return _outAnimated.Animation();
        }

        private void RefreshCharacter(Sale sale)
        {
            if (sale.FeaturedCharacter == null)
            {
                _featuredCharacterImage.gameObject.SetActive(false);
                return;
            }

            // For a featured character id "Hero" this gives "button_hero", which is then loaded
            // from the Characters sprite folder.
            var character = GenerateImageName(sale.FeaturedCharacter.id);

            var sprite = _assetProvider.ProvideResourceByName<Sprite>("Zaltanix/Zombies/Sprites/Characters/" + character);

            // If the sprite is missing, the image is hidden instead of keeping a previous sprite.
            if (sprite == null)
            {
                _featuredCharacterImage.gameObject.SetActive(false);
                return;
            }

            _featuredCharacterImage.gameObject.SetActive(true);
            _featuredCharacterImage.sprite = sprite;
        }

        /// <summary>
        /// The time is in the same units as sale.EndTime. With EndTime 500 and time 440, 60 is
        /// formatted by ToReadableTime. At time 500 or later the label shows "-", the button is
        /// disabled and the out animation plays.
        /// </summary>
        private void RefreshTimer(Sale sale, int time)
        {
            // Guards ticks that arrive while no model is set.
            if (sale == null) return;
            var timeLeft = sale.EndTime - time;
            if (timeLeft <= 0)
            {
                _timeLeftLabel.text = "-";
                _button.interactable = false;
                var outAnimation = OutAnimation();
                outAnimation.Play();
            }
            else
            {
                _timeLeftLabel.text = timeLeft.ToReadableTime();
            }
        }

        private void OnSecondElapsed(IMessageBusEvent messageBusEvent)
        {
            // The handler receives the base event type, so anything else is ignored.
            var secondElapsed = messageBusEvent as zaltanix.coreserver.controllers.ServerTimeController.SecondElapsedEvent;
            if (secondElapsed == null) return;

            // Uses the time carried by the event rather than asking _timeProvider again.
            RefreshTimer(Model, secondElapsed.Time);
        }

        private static string GenerateImageName(string character)
        {
            return string.Format("button_{0}", character.ToLower());
        }

        /// <summary>
        /// Only switches the UI controller to the new-offer state and records that the popup was
        /// shown.
        /// </summary>
        private void ShowPopup(Sale sale)
        {
            _uiController.TransitionTo(UIController.EState.NewOfferMenu);

            HasShownPopup = true;
        }

        public void OnClicked()
        {
            ShowPopup(Model);
        }

        /// <summary>
        /// Called from Show on every display; repeated calls just look the components up again.
        /// </summary>
        public void Initialize()
        {
            _button = GetComponent<Button>();
            _inAnimated = _container.GetComponent<IInAnimated>();
            _outAnimated = _container.GetComponent<IOutAnimated>();
        }

        public void Dispose()
        {
            UnSubscribeToEvents();
        }

        /// <summary>
        /// Keeps subscribe and unsubscribe idempotent, so Clean and Dispose can both run without
        /// unsubscribing twice.
        /// </summary>
        public bool IsSubscribed { get; private set; }

        public void SubscribeToEvents()
        {
            if (IsSubscribed) return;
            _messageBus.Subscribe<zaltanix.coreserver.controllers.ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);

            IsSubscribed = true;
        }

        public void UnSubscribeToEvents()
        {
            if (!IsSubscribed) return;
            _messageBus.UnSubscribe<zaltanix.coreserver.controllers.ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);

            IsSubscribed = false;
        }
    }
}
