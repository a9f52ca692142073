/*
 * Lists combat log entries as pooled views under one container, with a defense tab and an attack
 * tab that each query the combat log system with a different type filter. Showing the menu takes a
 * camera snapshot, stops main-camera rendering and opens the defense tab. Each defense entry that
 * is displayed is marked as viewed in player prefs. Switching tabs frees the current views before
 * new ones are built. Hiding the menu restores rendering and calls the optional OnHideMenu
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Frameworks.CombatLog.Model;
using Zaltanix.Zombies.Controllers.CombatLog;
using Zaltanix.Zombies.Model.CombatLog;
using Zaltanix.Frameworks.CombatLog.Systems;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.CombatLog;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
    public class CombatLogMenu : Menu
    {
        [Header("Parameters")]
        [SerializeField] private string _context = null;

        [Header("References")]
        [SerializeField] private Transform _itemsContainer = null;
        [SerializeField] private TabButton _attackTab = null;
        [SerializeField] private TabButton _defenseTab = null;

        [Inject(Id = "mainCamera")] private CameraBoxedZoom _mainCamera = null;
        [Inject] private SnapshotCamera _snapshotCamera = null;
        [Inject] private CombatLogEntryController _combatLogEntryController = null;
        [Inject] private ICombatLogSystem _combatLogSystem = null;

        private List<CombatLogEntryView> _combatLogEntryViews = null;

        [HideInInspector] public MainMenu mainMenu;
        /// <summary>
        /// Called from HideMenu, then cleared in CleanMenu, so a caller has to set it again for
        /// each showing.
        /// </summary>
        public Action OnHideMenu;

        protected override void ShowMenu()
        {
            _snapshotCamera.TakeSnapshot();
            _mainCamera.DisableRendering();

            OnDefenseTabClick();
        }

        /// <summary>
        /// Records the entry under the key "combatLog" plus its id. An entry is recorded every time
        /// it is shown on the defense tab.
        /// </summary>
        private void StoreViewedDefenseLog(string id)
        {
            PlayerPrefsX.SetBool("combatLog" + id, true);
        }

        protected override void HideMenu()
        {
            _mainCamera.EnableRendering();

            if(OnHideMenu != null)
            {
                OnHideMenu();
            }
        }

        protected override void InitializeMenu()
        {
            _combatLogEntryViews = new List<CombatLogEntryView>();
        }

        protected override void CleanMenu()
        {
            CleanEntries();
            OnHideMenu = null;
        }

        /// <summary>
        /// Only appends views and never frees the old ones, so the tab handlers call CleanEntries
        /// first.
        /// </summary>
        private void Refresh(string context, EVictoryFilter victoryFilter, ETypeFilter typeFilter)
        {
            IEnumerable<ICombatLogEntry> entries = _combatLogSystem.FindEntries(context, victoryFilter, typeFilter);
            foreach (var entry in entries)
            {
                var view = _combatLogEntryController.Show(entry);
                view.GameObject.transform.SetParent(_itemsContainer);
                _combatLogEntryViews.Add(view as CombatLogEntryView);

                if(typeFilter == ETypeFilter.DEFENSE)
                {
                    StoreViewedDefenseLog(entry.Id);
                }
            }
        }

        private void ShowDefenseEntries()
        {
            Refresh(_context, EVictoryFilter.ALL, ETypeFilter.DEFENSE);
        }

        private void ShowAttackEntries()
        {
            Refresh(_context, EVictoryFilter.ALL, ETypeFilter.ATTACK);
        }

        private void CleanEntries()
        {
            // Each view is cleaned before it goes back to the pool, and then the list is emptied.
            foreach (var view in _combatLogEntryViews)
            {
                view.Clean();
                _combatLogEntryController.FreeView(view);
            }

            _combatLogEntryViews.Clear();
        }

        /// <summary>
        /// ShowMenu also calls this, so the menu always opens on the defense tab.
        /// </summary>
        public void OnDefenseTabClick()
        {
            _defenseTab.Select();
            _attackTab.Deselect();

            CleanEntries();
            ShowDefenseEntries();
        }

        public void OnAttackTabClick()
        {
            _defenseTab.Deselect();
            _attackTab.Select();

            CleanEntries();
            ShowAttackEntries();
        }
    }
}
