/*
 * Picks at most one screen to open: a valid sale offer, the running horde event, or the defense
 * battle log, in that priority. If none applies, it goes straight to the close handler. It bails
 * out when a season or event reward claim is the UI's target state, leaving those screens to their
 * own tasks. The offer and battle log menus complete the task through OnMenuClosed, which may also
 * open the one-time rating screen. The horde event menu completes the task directly.
 */
using Zaltanix.Core.Game.Base.Model;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Menus.HordeEvent;
using Zaltanix.Zombies.UI.Menus.Offer;
using zaltanix.ui;
using zaltanix.inapp;
using Zaltanix.Core.Game.Utils;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskShowOfferMenu : zaltanix.taskmanager.Task
    {
        [Inject]
        private MenuProvider _menuProvider;

        [Inject]
        private IWarehouse<ISale> _sales;

        [Inject(Id = "localplayer")]
        private IGameDynamicModel _gameDynamicModel;

        [Inject]
        private ITimeProvider _timeProvider;

        [Inject]
        private TutorialSystem _tutorialSystem;

        [Inject]
        private INativeInAppSystem _nativeInAppSystem;

        [Inject]
        private BattleController _battleController;

        [Inject]
        private BaseCampController _baseCampController;

        [Inject]
        private UIController _uiController;

        [Inject]
        private HordeEventSystem _hordeEventSystem;

        /// <summary>
        /// IsCompleted is static, so it is shared by all instances and never cleared here. After
        /// the first OnMenuClosed, the rating check is skipped for the rest of the process.
        /// </summary>
        public static bool IsCompleted { get; private set; }

        protected override void DoStart()
        {
            dontRunAgain = true;

            var checkSeasonClaim = (_uiController.TargetState == UIController.EState.ClaimSeason);
            var checkEventClaim = (_uiController.TargetState == UIController.EState.ClaimEvent);
            
            if (checkSeasonClaim || checkEventClaim)
            {
                Complete();
                return;
            }

            MainMenu mainMenu = null;

            // mainMenu is set only if the callback runs before GetMenu returns. A deferred
            // callback leaves it null, and the task then finishes as if the main menu were
            // missing.
            _menuProvider.GetMenu<MainMenu>("UI_MainMenu", (MainMenu menu) => { mainMenu = menu;});

            if (mainMenu == null)
            {
                OnMenuClosed();
                Complete();
                return;
            }

            if (HasOfferToShow())
            {
                _uiController.TransitionTo(UIController.EState.NewOfferMenu);
                var menu = _menuProvider.GetMenuNow<NewOfferMenu>("UI_NewOfferMenu");
                menu.OnHideMenu = OnMenuClosed;
            }
            else if (_tutorialSystem.IsTutorialGuidedFinished && _hordeEventSystem.IsEventRunning() && _hordeEventSystem.HasEnoughtLevelToSeeTheEvent())
            {
                // Only the first available event is bound to the HordeEvent state, and with no
                // events nothing is bound before the transition.
                foreach (HordeEventModel hordeEventModel in _hordeEventSystem.AvailableEvents)
                {
                    _uiController.BindModelToState(hordeEventModel, UIController.EState.HordeEvent);
                    break;
                }
                _uiController.TransitionTo(UIController.EState.HordeEvent);
                HordeEventMainMenu menu = _menuProvider.GetMenuNow<HordeEventMainMenu>("UI_HordeEventMainMenu");
                // Completing here skips OnMenuClosed, so the rating screen is not considered on
                // this path.
                menu.OnCloseMenu = Complete;
            }
            else if (_uiController.IsDefenseLogFilled())
            {
                _uiController.TransitionTo(UIController.EState.BattleLog);
                var menu = _menuProvider.GetMenuNow<CombatLogMenu>("UI_CombatLogMenu");
                menu.OnHideMenu = OnMenuClosed;
            }
            else
            {
                OnMenuClosed();
            }
        }

        private void OnMenuClosed()
        {
            if (IsCompleted) {
                Complete();
                return;
            }

            IsCompleted = true;
            // The AskForReviewAsked preference is saved before the transition, so the rating
            // screen is requested at most once while that preference persists.
            if (!PlayerPrefsX.GetBool("AskForReviewAsked", false) && _tutorialSystem.IsTutorialFinished)
            {
                PlayerPrefsX.SetBool("AskForReviewAsked", true);
                _uiController.TransitionTo(UIController.EState.Rate);
            }

            Complete();
        }

        public ISale FindValidSale()
        {
            // Returns the first sale id that is non-empty, resolves to a Sale and passes
            // IsValidSale, or null if none does.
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

        public bool HasOfferToShow()
        {
            bool offerToShow = (FindValidSale() != null);
            // An offer only counts once the full tutorial is finished.
            return offerToShow && _tutorialSystem.IsTutorialFinished;
        }

        private bool IsValidSale(Sale sale)
        {
            if (sale == null)
            {
                return false;
            }

            // The sale window is half-open: with StartTime 100 and EndTime 200, times 100 and 199
            // are valid but 200 is not.
            if (_timeProvider.Time < sale.StartTime)
            {
                return false;
            }

            if (_timeProvider.Time >= sale.EndTime)
            {
                return false;
            }

            // The sale's SKU must also be present in the native in-app catalog.
            if (!_nativeInAppSystem.nativeInApps.ContainsKey(sale.InApp.sku))
            {
                return false;
            }

            return true;
        }
    }
}
