/*
 * Shows the outcome of a PvE battle and moves the player on from it. On show it resolves the
 * current Battle from the container and reports the level end to the battle system. It then fills
 * the chapter, level and result labels, sends a victory or defeat analytics event, and hands the
 * battle to the plundered-resources widget. The widget container stays hidden from the start of
 * the in animation until the level-end callback arrives. That callback also stores any gacha
 * prizes, which the accept button opens before the scene change.
 */
using zaltanix.corebase;
using zaltanix.coreserver.calls.gachas;
using zaltanix.kernel;
using zaltanix.ui;
using DoozyUI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase.user;
using zaltanix.gui.texts;
using zaltanix.services;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Common;
using Zaltanix.Game;
using Zaltanix.Zombies.Calls.BattleService.Calls;
using Zaltanix.Zombies.Controllers;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.Menus;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Inventories;
using Zaltanix.Zombies.Model.PvE;
using Zaltanix.Zombies.Model.PvP;
using Zaltanix.Zombies.Model.Utils;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Zombies.UI.Menus.Base;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.UI.UIModel;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus {
    public class PveBattleResultPopup : Menu {

        #region Public Fields
        public DoozyUI.UIElement darkBackground;
        public TextMeshProUGUI resultLabel;
        public GameObject widgetContainer;

        public TextMeshProUGUI chapterNameLabel;
        public TextMeshProUGUI levelNameLabel;
        public Image levelPortrait;

        public PlunderedWarehouseIconsWidget plunderedWarehouseIconsWidget;
        #endregion Public Fields

        #region Private Serialized Fields
        [Inject] private zaltanix.kernel.Kernel _kernel;
        [Inject] private BaseCampController _baseCampController;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
        [Inject] private GameStaticModel _gameStaticModel;
        [Inject] private IWarehouse<Chapter> _chapterWarehouse;
        [Inject] private IWarehouse<zaltanix.core.model.character.Character> _characterWarehouse;
        [Inject] private IWarehouse<Item> _itemWarehouse;
        [Inject] private IWarehouse<Inventory> _inventoriesWarehouse;
        [Inject] private BattleController _battleController;
        [Inject] private BattleSystem _battleSystem;
        [Inject] private DiContainer _zenject;
        [Inject] private MenuProvider _menuProvider;
        [Inject] private GachaSystem _gachaSystem;
        [Inject] private IAnalyticsProvider _analytics;

        #endregion Private Serialized Fields

        #region Private Fields
        private Battle _battle;

        /// <summary>
        /// Holds the prizes from the level-end response. It starts empty and is replaced in
        /// OnEndLevelSuccess, so accepting before the callback skips the gacha menu.
        /// </summary>
        private List<GachaPrizesModel> _gachas = new List<GachaPrizesModel>();
        #endregion Private Fields
        
        #region Controller MonoBehaviours
        protected override void InitializeMenu() { }
        protected override void CleanMenu() { }
        #endregion Controller MonoBehaviours

        #region Menu Specifics
        protected override void ShowMenu() {
            // The battle is resolved on every show and cleared on hide, so each showing uses the
            // battle registered at that time.
            _battle = _zenject.Resolve<Battle>();
            bool isVictory = _battle.result.Value == Battle.BATTLE_RESULT.VICTORY;

            // The level end is reported before the labels are filled. Its result arrives later
            // through OnEndLevelSuccess.
            EndLevel(isVictory);

            Chapter chapter = _chapterWarehouse.Find(_battle.chapter);
            chapterNameLabel.text = LocalizationSystem.Localize(chapter.Id, LocalizationSystem.ECategory.PVE);
            // CurrentLevelIndex is zero-based, so index 0 is shown as level 1.
            levelNameLabel.text = string.Format(LocalizationSystem.Localize("UI_PVE_BATTLE_RESULT_POPUP_LEVEL", LocalizationSystem.ECategory.UI), (chapter.CurrentLevelIndex + 1).ToString());
            
            if (isVictory) {
                resultLabel.text = Language.Get("UI_BATTLE_RESULT_POPUP_VICTORY");
                SendPvEVictoryAnalytic(chapter.CurrentLevel.Id);
            }
            else {
                resultLabel.text = Language.Get("UI_BATTLE_RESULT_POPUP_DEFEAT");
                SendPvEDefateAnalytic(chapter.CurrentLevel.Id);
            }
            
            // The widget is given the battle before it is enabled, and HideMenu frees it again.
            plunderedWarehouseIconsWidget.SetBattle(_battle);
            plunderedWarehouseIconsWidget.Enable();
        }

        /// <summary>
        /// Drops the battle reference and has the widget release what ShowMenu set up.
        /// </summary>
        protected override void HideMenu() {
            _battle = null;
            plunderedWarehouseIconsWidget.FreeResources();
        }

        public void OnInAnimationStart() {
            // Kept hidden until OnEndLevelSuccess turns it back on after the level end is handled.
            widgetContainer.SetActive(false);

            if (darkBackground != null) {
                darkBackground.Show();
            }
        }

        public void OnOutAnimationStart() {
            if (darkBackground != null) {
                darkBackground.Hide();
            }
        }
        #endregion Menu Specifics

        #region IViewCallbacks
        public void OnAcceptButtonClick() {
            // With prizes pending, the gacha opening menu is set up for the PvE context and calls
            // OnGachaMenuEnds when it finishes. Otherwise the scene change happens at once. The
            // null check is needed because the response's list is assigned as it is and may be
            // null.
            if (_gachas != null && _gachas.Count > 0) {
                var gachaOpeningMenu = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");
                gachaOpeningMenu.Context = "Gameplay";
                gachaOpeningMenu.GachaId = "PvE";
                gachaOpeningMenu.Box = "pvp_box";
                gachaOpeningMenu.OnFinishAction = OnGachaMenuEnds;
                gachaOpeningMenu.Prizes = _gachaSystem.ConvertFromLegacy(_gachas.ToArray());
                gachaOpeningMenu.Initialize();
                gachaOpeningMenu.Show();
            }
            else {
                OnGachaMenuEnds();
            }
        }

        private void EndLevel(bool isVictory) {
            var chapter = _chapterWarehouse.Find(_battle.chapter);
            _battleSystem.EndLevel(chapter.Id, _battle.nextLevel, isVictory, OnEndLevelSuccess);
        }

        private void OnEndLevelSuccess(CallLevelEnd call) {
            // Reset first, so a missing call or response leaves an empty list instead of prizes
            // kept from an earlier showing.
            _gachas = new List<GachaPrizesModel>();
            if (call != null && call.endLevelResponse != null && call.endLevelResponse != null) {
                _gachas = call.endLevelResponse.gacha;
            }

            widgetContainer.SetActive(true);
            // The battle controller's warehouses are reset only in this success path.
            _battleController.ResetWarehouses();
        }

        public void OnGachaMenuEnds() {
            // Leaves the popup by entering the kernel scene with id 1. Both the gacha path and the
            // no-prize path end here.
            var kernelSceneModel = _kernel.settings.GetSceneById(1);
            _kernel.EnterScene(kernelSceneModel);
        }
        #endregion IViewCallbacks

        #region Analytics
        /// <summary>
        /// Sends a PVE_VICTORY design event tagged PvE that carries the level id. The defeat method
        /// below differs only in the event name.
        /// </summary>
        public void SendPvEVictoryAnalytic(string level) {
            Dictionary<string, string> values = new Dictionary<string, string>();
            List<string> tags = new List<string>();

            tags.Add("PvE");
            values.Add("level", level);

            DesignEvent design = new DesignEvent("PVE_VICTORY", values, tags);
            _analytics.SendEvent(design);
        }

        public void SendPvEDefateAnalytic(string level) {
            Dictionary<string, string> values = new Dictionary<string, string>();
            List<string> tags = new List<string>();

            tags.Add("PvE");
            values.Add("level", level);

            DesignEvent design = new DesignEvent("PVE_DEFEAT", values, tags);
            _analytics.SendEvent(design);
        }
        #endregion
    }
}
