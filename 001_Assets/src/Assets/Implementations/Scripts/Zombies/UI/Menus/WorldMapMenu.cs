/*
 * Drives the world map screen, where the player picks a PvP opponent or a PvE chapter. Showing the
 * menu snapshots the scene, stops the main camera rendering and lays out enemy widgets and chapter
 * views on fixed slot transforms; hiding it turns rendering back on. Clicking an enemy opens the
 * attack widget. Its attack button checks supplies, asks the chat service whether the opponent is
 * connected and, on the second callback, binds a PvP Battle and loads another scene. Clicking a
 * chapter opens the PvE attack widget under the same supply check.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils.Pools;
using zaltanix.kernel;
using zaltanix.ui;
using zaltanix.corebase.user;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Enemies;
using Zaltanix.Zombies.Model.PvE;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.UI.Widgets;
using DoozyUI;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.PvE;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Views.PvE;

namespace Zaltanix.Zombies.UI.Menus
{
    public class WorldMapMenu : Menu
    {
        #region Variables

        #region Injects

        [Inject]
        private IWarehouse<Enemy> _enemyWarehouse;

        [Inject]
        private IWarehouse<Chapter> _chaptersWarehouse;

        [Inject]
        private ChaptersController _chaptersController;

        [Inject]
        private zaltanix.kernel.Kernel _kernel;

        [Inject]
        private ResourcesController _resourceController;

        [Inject(Id = "localplayer")]
        private GameDynamicModel _gameDynamic;

        [Inject(Id = "worldMapMenuEnemyWidgets")]
        private ObjectPool _enemyWidgetPool;

        [Inject(Id = "mainCamera")]
        private CameraBoxedZoom _mainCamera;

        [Inject]
        private SnapshotCamera _snapshotCamera;
        #endregion Injects

        /// <summary>
        /// Hidden from the Inspector, so it has to be assigned in code before OnCloseButtonClicked
        /// runs.
        /// </summary>
        [HideInInspector]
        public MainMenu mainMenu;

        /// <summary>
        /// Each child of this transform is one enemy slot, and the child count caps how many
        /// enemies appear.
        /// </summary>
        [Header("PvP")]
        public Transform enemiesPositionsHolder;
        public AttackEnemyWidget attackEnemyWidget;

        /// <summary>
        /// The i-th child holds the i-th chapter whose template has show set.
        /// </summary>
        [Header("PvE")]
        public Transform chaptersPositionsHolder;
        public PVEAttackWidget pveAttackWidget;
        [Inject]
        private ChatIsConnected.Factory _factoryIsConnected;
        [Inject]
        private GameStaticModel _gameStaticModel;
        [Inject]
        private BaseCampController _baseCampController;
        [Inject]
        private MenuProvider _menuProvider;
        [Inject(Id = "localplayer")]
        private UserModel _userModel;

        #endregion Variables

        #region Menu Override
        protected override void CleanMenu()
        {

        }

        protected override void HideMenu()
        {
            _mainCamera.EnableRendering();
        }

        protected override void InitializeMenu()
        {
            // Wires the attack button to OnAttackEnemyClicked here, so ShowMenu only has to place
            // enemies.
            _enemyWidgetPool.Initialize();
            attackEnemyWidget.SetClickCallBack(OnAttackEnemyClicked);
            attackEnemyWidget.Initialize();
            pveAttackWidget.Initialize();
        }

        private void ShowPVPEnemies()
        {
            // Returns every widget to the pool first, so showing the menu again does not stack new
            // widgets on the old ones.
            _enemyWidgetPool.FreeAll();

            
            ConfigurationStaticModel configuration = (ConfigurationStaticModel)_gameStaticModel.GetConfiguration();
            int tutorialPvpProgress = _gameDynamic.GetProgressLevel("tutorial_PVP");
            // Enemies appear only when the main room level reaches pvp_min_level from the
            // configuration. Below that level the slots stay empty.
            if (_baseCampController.GetMainRoomLevel(_baseCampController.View.Model) >= configuration.pvp_min_level)
            {
                int index = 0;
                // Enemies fill slots in warehouse order, and the loop stops at the first enemy
                // past the last slot. With 5 enemies and 3 slots, the first 3 are placed and the
                // rest are skipped. The index only advances when the pooled object has an
                // EnemyWidget.
                foreach (Enemy e in _enemyWarehouse)
                {
                    if (index < enemiesPositionsHolder.childCount)
                    {
                        EnemyWidget enemyWidget = _enemyWidgetPool.Provide().GetComponent<EnemyWidget>();

                        if (enemyWidget != null)
                        {
                            Transform widgetParent = enemiesPositionsHolder.GetChild(index);

                            enemyWidget.enemy = e;
                            enemyWidget.SetClickCallBack(OnEnemyWidgetClicked);
                            enemyWidget.transform.SetParent(widgetParent);
                            enemyWidget.transform.position = widgetParent.position;
                            enemyWidget.Initialize();

                            index++;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Chapter views are not pooled here. The controller returns the existing view for the
        /// chapter, or creates one, and the view is moved into its slot.
        /// </summary>
        private void ShowPvEChapters()
        {
            int index = 0;

            foreach (Chapter chapter in _chaptersWarehouse)
            {
                if (chapter.Template.show)
                {
                    if (index < chaptersPositionsHolder.childCount)
                    {
                        // Looks up the view by chapter reference, so a later show updates the same
                        // view instead of making a new one.
                        ChapterView chapterView = _chaptersController.Find(c => c == chapter);
                        
                        if(chapterView == null)
                        {
                            chapterView = _chaptersController.Show(chapter);
                        }
                        else
                        {
                            chapterView.UpdateView(chapter);
                        }
                        
                        chapterView.SetClickCallBack(OnChapterViewClicked);
                        chapterView.transform.SetParent(chaptersPositionsHolder.GetChild(index));
                        // SetParent keeps the old world position, so zeroing the local position
                        // centres the view on its slot.
                        chapterView.transform.localPosition = Vector3.zero;
                    }
                    else
                    {
                        Debug.LogWarning("No enough chapter positions defined in the world map to show chapter " + chapter.Id);
                    }

                    // Counts every shown chapter even when it has no slot. Once slots run out,
                    // each later shown chapter also logs the warning: with 4 slots, the fifth and
                    // later visible chapters are not placed.
                    index++;
                }
            }
        }

        private void OnEnemyWidgetClicked(EnemyWidget widget)
        {
            attackEnemyWidget.gameObject.SetActive(true);
            attackEnemyWidget.EnemyWidget = widget;
            attackEnemyWidget.Show();
        }

        private void OnAttackEnemyClicked(AttackEnemyWidget widget)
        {
            string opponentId = widget.EnemyWidget.enemy.Id;


            // Attacking needs at least one supplies. With zero, the player only gets a
            // notification and nothing else runs.
            if(_userModel.resources["supplies"].Value>0)
            {
                LoadingPopup menuLoading = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
                menuLoading.SetLocalPosition(Vector3.zero);
                menuLoading.SetDescription(LocalizationSystem.Localize("UI_OPPONENT_CHECK_LOADING", LocalizationSystem.ECategory.UI));
                menuLoading.Initialize();
                menuLoading.Show();
                ChatIsConnected s = _factoryIsConnected.Create();
                // Both callbacks hide the loading popup first. The first ends the flow with an
                // accept-only popup showing the opponent-connected error text; only the second
                // goes on to DoPVPAttack.
                s.IsUserConnected(opponentId, 5f, () =>{
                    menuLoading.Hide();
                    ConfirmationPopup popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
                    popup.Initialize();
                    popup.SetLocalPosition(Vector3.zero);
                    popup.SetAcceptCallback(null);
                    popup.SetDescription(LocalizationSystem.Localize("UI_OPPONENT_CONNECTED_ERROR", LocalizationSystem.ECategory.UI));
                    popup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
                    popup.DisableCancelButton();
                    popup.Show();
                },()=>
                {
                    menuLoading.Hide() ;
                    DoPVPAttack(opponentId);
                } );
            }
            else
            {
                UIManager.ShowNotification("Notification-Zombies", 3.5f, false, LocalizationSystem.Localize("UI_NOT_ENOUGH_SUPPLIES", LocalizationSystem.ECategory.UI),LocalizationSystem.Localize("UI_NOT_ENOUGH_SUPPLIES", LocalizationSystem.ECategory.UI));
            }

        }


        private void DoPVPAttack(string enemyId)
        {
            Battle battle = new Battle();

            battle.opponentId = enemyId;
            battle.gameMode = Battle.GAME_MODE.PVP;
            battle.localPlayer = _gameDynamic;

            // Rebinding in the project-wide container lets code that resolves Battle after the
            // scene change get this instance, with the opponent id, PvP mode and local player
            // model.
            ProjectContext.Instance.Container.Rebind<Battle>().FromInstance(battle);


            // Picks a scene from the kernel settings by id 2 and enters it, leaving the world map.
            SceneModel colosseumSceen = _kernel.settings.GetSceneById(2);
            _kernel.EnterScene(colosseumSceen);
        }

        private void OnChapterViewClicked(ChapterView widget)
        {
            // Uses the same supply rule as the PvP attack: the PvE widget opens only when supplies
            // is above zero.
            if(_userModel.resources["supplies"].Value>0)
            {
                pveAttackWidget.gameObject.SetActive(true);
                pveAttackWidget.chapterView = widget;
                pveAttackWidget.Show();
            }
            else
            {
                UIManager.ShowNotification("Notification-Zombies", 3.5f, false, LocalizationSystem.Localize("UI_NOT_ENOUGH_SUPPLIES", LocalizationSystem.ECategory.UI), LocalizationSystem.Localize("UI_NOT_ENOUGH_SUPPLIES", LocalizationSystem.ECategory.UI));
            }
        }

        protected override void ShowMenu()
        {
            // The snapshot is taken before the main camera stops rendering, and HideMenu turns
            // rendering back on.
            _snapshotCamera.TakeSnapshot();
            _mainCamera.DisableRendering();
            ShowPVPEnemies();
            ShowPvEChapters();
        }
        #endregion Menu Override

        public void OnCloseButtonClicked()
        {
            Hide();
            mainMenu.OnBackToManagement();
        }
    }
}
