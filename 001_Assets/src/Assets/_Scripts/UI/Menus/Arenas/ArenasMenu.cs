/*
 * Arena selection menu. On initialize it asks the arena controller for one view per arena in the
 * warehouse and parents each view under the scroll content. On show it takes a snapshot, disables
 * the main camera, refreshes every view and scrolls to the chosen arena. Hiding re-enables the
 * camera, and cleaning frees every view so the list can be rebuilt.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Arena;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Model.Arena;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Extensions;
using Zaltanix.Zombies.Views.Arenas;
using Zaltanix.Core.Analytics;
using zaltanix.corebase.user;
using zaltanix.ui;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus.Arenas
{
    public class ArenasMenu : Menu
    {
        [Inject] private ArenaController _arenaController;
        [Inject] private IWarehouse<Core.Game.Arenas.Arena> _arenasWarehouse;
        [Inject] private SnapshotCamera _snapshotCamera;
        [Inject(Id = "mainCamera")] private CameraBoxedZoom _mainCamera;
        [Inject] private GameStaticModel _staticModel;
        [Inject(Id = "localplayer")] private GameDynamicModel _dynamicModel;
        [Inject] private IAnalyticsProvider _analytics;
        [Inject] private UserController _userController;
        [Inject] private MenuProvider _menuProvider;

        [Inject] private IEnemyProvider _enemyProvider;

        public ScrollRect scrollRect;

        [HideInInspector] public MainMenu mainMenu;

        /// <summary>
        /// Views in warehouse order, each tagged with its position as index.
        /// </summary>
        private List<ArenaUIView> _arenaViews;

        protected override void InitializeMenu()
        {
            _arenaViews = new List<ArenaUIView>();

            int index = 0;

            foreach(var arenaModel in _arenasWarehouse)
            {
                // Expects the controller to build an ArenaUIView for each model; the index records
                // warehouse order, so the third arena gets 2.
                var arenaView = _arenaController.Show(arenaModel) as ArenaUIView;
                arenaView.index = index;
                arenaView.GameObject.transform.SetParent(scrollRect.content); 
                _arenaViews.Add(arenaView);
                index++;
            }
        }

        /// <summary>
        /// Frees the views through the controller and forgets them, so the next InitializeMenu
        /// rebuilds the list from the warehouse.
        /// </summary>
        protected override void CleanMenu()
        {
            _arenaController.FreeAll();
            _arenaViews.Clear();
        }

        protected override void ShowMenu ()
        {
            // Taken while the main camera is still enabled; HideMenu turns the camera back on.
            _snapshotCamera.TakeSnapshot();

            _mainCamera.Camera.enabled = false;

            // Defaults to the first arena, so at least one view must exist. The loop overwrites it
            // with every arena that qualifies, so the last one wins: if arenas 0 and 2 qualify and
            // 1 does not, focus goes to 2.
            var playableView = _arenaViews[0];
            for(var i = 0; i < _arenaViews.Count; i++)
            {
                // Each view is cleaned and redrawn from its own model before its state is checked,
                // so the playable and Elo tests see current data.
                _arenaViews[i].Clean();
                _arenaViews[i].UpdateView(_arenaViews[i].Model);
                _arenaViews[i].RefreshState();
                if(_arenaViews[i].IsPlayable() && _arenaViews[i].HasEnoughElo())
                {
                    playableView = _arenaViews[i];
                }
            }

            Focus(playableView);
        }

        protected override void HideMenu ()
        {
            // Unity's null check also catches a destroyed camera object or component, so hiding
            // does nothing in that case.
            if(_mainCamera == null) return;

            if(_mainCamera.Camera == null) return;

            _mainCamera.Camera.enabled = true;
        }

        private bool HasEnoughLevel()
        {
            var configuration = _staticModel.GetConfiguration() as ConfigurationStaticModel;

            var requiredLevel = configuration.pvp_min_level;

            var playerLevel = _dynamicModel.GetMainCharacter().level;

            // A level equal to the configured pvp_min_level passes: level 5 against a minimum of 5
            // returns true.
            return playerLevel >= requiredLevel;
        }

        private bool HasNick()
        {
            var playerName = _userController.GetNick();

            // Only the exact nick "guest" counts as missing; any other value counts as set.
            return playerName != "guest";
        }

        private bool HasSupplies()
        {
            var playerSupplies = _userController.GetResourceAmount("supplies");

            // Zero or negative supplies fail the check.
            return playerSupplies > 0;
        }

        private void Focus(ArenaUIView arenaView)
        {
            var width = arenaView.rectTransform().rect.width;


            // Content's local position minus the view's local position in scroll space, shifted
            // right by half the view's width (subtracting Vector3.left adds +x). Content at x 0,
            // view at x 600, width 200: x becomes 0 - 600 + 100 = -500.
            scrollRect.content.rectTransform().anchoredPosition = scrollRect.transform.InverseTransformPoint(scrollRect.content.position) - scrollRect.transform.InverseTransformPoint(arenaView.transform.position) - Vector3.left * width * 0.5f;
        }
    }
}
