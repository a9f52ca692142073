/*
 * Attack prompt that appears beside a chapter on the PvE map and launches a battle against that
 * chapter's next level. Show places the widget on a pivot chosen by the chapter's screen side and
 * enables the button. Update hides the widget when a touch begins outside it.
 * OnAttackButtonClicked builds the enemy model from the level's base camp, rebinds it together
 * with the chapter and a new Battle, enters the battle scene and sends an analytics event.
 */
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Model.PvE;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Unlockables;
using Zaltanix.Zombies.Model.Warehouses;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Menus.App.Battle;
using Zaltanix.Zombies.Utils.Injection;
using Zaltanix.Zombies.Views.PvE;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.battle;
using zaltanix.coreserver.calls.battle.character;
using zaltanix.coreserver.calls.battle.combat;
using zaltanix.coreserver.calls.battle.response;
using zaltanix.coreserver.calls.resources;
using zaltanix.kernel;
using zaltanix.ui;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Character = Zaltanix.Zombies.Model.Characters.Character;
using Warehouse = Zaltanix.Zombies.Model.Rooms.Warehouse;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class PVEAttackWidget : Widget
    {
        public delegate void OnClicked(AttackEnemyWidget widget);

        [Inject] private GameStaticModel _gameStaticModel;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
        [Inject] private UserController _userController;
        [Inject] private MenuProvider _menuProvider;

        [Header("References")]
        public Image AttackButton;
        public Color AttackButtonDisableColor;
        public Color AttackButtonEnableColor;
        public GameObject ArrowObject;
        /// <summary>
        /// Horizontal local offset of the arrow; Show flips its sign depending on which pivot the
        /// widget is placed on.
        /// </summary>
        public float ArrowObjectXPos = 125f;
        [SerializeField] private DoozyUI.UIElement _uiElement;
        
        /// <summary>
        /// Must be set before Show, which does nothing while it is null. OnAttackButtonClicked
        /// reads its chapter.
        /// </summary>
        [HideInInspector] public ChapterView chapterView;

        [Inject] zaltanix.kernel.Kernel _kernel;
        [Inject(Id = "localplayer")] private UserModel _userModel;
        
        
        
        private RectTransform _rectTransform;
        private OnClicked _clickCallback;
        private ConfigurationStaticModel _configStaticModel;
        /// <summary>
        /// Gates OnAttackButtonClicked. It is false after InitializeWidget, true after Show or
        /// EnableButton, and false again after DisableButton.
        /// </summary>
        private bool enable;
        [Inject] private IAnalyticsProvider _analytics;


        protected override void InitializeWidget()
        {
            enable = false;
            _configStaticModel = _gameStaticModel.GetConfiguration() as ConfigurationStaticModel;
            _rectTransform = GetComponent<RectTransform>();
            HideElement(true);
        }
        protected override void CleanWidget() {}


        public void Show()
        {
            if (chapterView != null)
            {
                // Hides instantly first, so the non-instant show below starts from hidden at the
                // new pivot.
                HideElement(true);
                Vector3 chapterPos = ui.uiCamera.WorldToViewportPoint(chapterView.transform.position);
                Vector3 arrowPos = ArrowObject.transform.localPosition;
                Vector3 arrowRot = ArrowObject.transform.localEulerAngles;
                // A viewport x below 0.5 means the chapter sits in the left half of the screen.
                // For example, x = 0.3 uses the right pivot, puts the arrow at -125 by default and
                // applies no y rotation. x = 0.7 uses the left pivot, +125 and a -180 degree y
                // rotation.
                if (chapterPos.x < 0.5f)
                {
                    _rectTransform.SetParent(chapterView.AttackWidgetPivotRight);
                    arrowPos.x = -1 * ArrowObjectXPos;
                    arrowRot.y = 0;
                }
                else
                {
                    _rectTransform.SetParent(chapterView.AttackWidgetPivotLeft);
                    arrowPos.x = ArrowObjectXPos;
                    arrowRot.y = -180;
                }
                ArrowObject.transform.localPosition = arrowPos;
                ArrowObject.transform.localEulerAngles = arrowRot;
                ShowElement(false);
                EnableButton();
            }
        }

        public void ShowElement(bool instantAction)
        {
            _uiElement.Show(instantAction);
        }
        
        public void HideElement(bool instantAction)
        {
            _uiElement.Hide(instantAction);
        }
        
        void Update()
        { 
            if (IsInitialized && !_userModel.isTutorialRunning)
            {
                if (Input.touchCount > 0)
                {
                    Touch touch = Input.touches[0];
                    // Only the first touch, only as it begins, and only outside this widget's
                    // rectangle (tested with the UI camera) hides the widget. The enable flag is
                    // left unchanged.
                    if (touch.phase == TouchPhase.Began && !RectTransformUtility.RectangleContainsScreenPoint(_rectTransform, touch.position, ui.uiCamera))
                    {
                        HideElement(false);
                    }
                }
            }
        }

        public void SetClickCallBack(OnClicked clickCallback)
        {
            _clickCallback = clickCallback;
        }

        
        public void OnAttackButtonClicked()
        {
            if (!enable)
                return;
            var chapter = chapterView.Chapter;
            ProgressDynamicModel chapterProgress = _gameDynamicModel.GetProgressByTemplateId(chapter.Id);
            int levelNumber = 0;
            
            // Targets the level after the last recorded one, capped at the last index. With 5
            // levels, currentLevel 2 gives 3, and currentLevel 4 gives min(5, 4) = 4. A chapter
            // with no progress record starts at level 0.
            if (chapterProgress != null)
                levelNumber = Mathf.Min(chapterProgress.currentLevel+1, chapter.Levels.Length-1);
            
            Level level = chapter.Levels[levelNumber];
            
            // generate enemy instance
            var level_template_instance = GenerateEnemyGameModel(level);
            // Rebind replaces any earlier binding, so later resolutions of "rival" and "current"
            // return this enemy model and this chapter.
            InjectionSystem.Zenject.Rebind<GameDynamicModel>("rival").FromInstance(level_template_instance);
            InjectionSystem.Zenject.Rebind<Chapter>("current").FromInstance(chapter);;
            level_template_instance.main_player_id = _gameDynamicModel.GetMainCharacter().id;
            
            Battle battle = new Battle
            {
                opponentId = "pve",
                opponent = level_template_instance,
                gameMode = Battle.GAME_MODE.PVE,
                localPlayer = _gameDynamicModel,
                chapter = chapter.Id,
                nextLevel = levelNumber
            };

            // Each building whose template id is "warehouse" becomes a plunderable, keyed by its
            // building key and carrying its stored resources.
            foreach (var building in level_template_instance.buildings)
            {
                if (building.Value.templateId == "warehouse")
                    battle.plunderables.Add(building.Key, building.Value.storedResources);
            }

            // Bound in the project-wide context, which Zenject keeps across scene loads, so the
            // Battle can still be resolved after the scene change below.
            ProjectContext.Instance.Container.Rebind<Battle>().FromInstance(battle);

            SceneModel scene = _kernel.settings.GetSceneById(2);
            _kernel.EnterScene(scene);

            SendPvEAttackAnalytic(chapter.Id, chapter.CurrentLevel.Id);
        }
        
        
        private GameDynamicModel GenerateEnemyGameModel(Model.PvE.Level level)
        {
            // Starts from whatever GameDynamicModel the container resolves. It then writes each
            // base-camp room's building, room data and non-null improvements, followed by every
            // base-camp character.
            var gdm = InjectionSystem.Zenject.Resolve<GameDynamicModel>();

            foreach (var room in level.BaseCamp)
            {
                gdm.SetBuilding(room.Building.Id, room.Building.Data);
                gdm.SetRoom(room.Id, room.Data);
                for (int i=0; i<room.Improvements.Length; i++)
                {
                    if(room.Improvements[i] == null) continue;
                    gdm.SetRoomImprovement(room.Improvements[i].Id, room.Improvements[i].Data);
                }
            }

            foreach (var character in level.BaseCamp.Characters)
            {
                gdm.SetCharacter(character.Id, character.Data);
            }

            return gdm;
        }

        public void EnableButton()
        {
            enable = true;
            AttackButton.color = AttackButtonEnableColor;
        }

        public void DisableButton()
        {
            enable = false;
            AttackButton.color = AttackButtonDisableColor;
        }
        
        /// <summary>
        /// Sends a PVE_ATTACK design event keyed by "PvE" and the chapter id, with the level id as
        /// its only parameter. The failed variant below differs only in its event name.
        /// </summary>
        public void SendPvEAttackAnalytic(string chapter, string level)
        {
            var parameters = new Dictionary<string, string>();
            var keys       = new List<string>();
            keys.Add("PvE");
            keys.Add(chapter);
            parameters.Add("level", level);
            
            var analyticEvent = new DesignEvent("PVE_ATTACK", parameters, keys);
            _analytics.SendEvent(analyticEvent);
        }

        public void SendPvEAttackFailedAnalytic(string chapter, string level)
        {
            var parameters = new Dictionary<string, string>();
            var keys       = new List<string>();
            keys.Add("PvE");
            keys.Add(chapter);
            parameters.Add("level", level);
            
            var analyticEvent = new DesignEvent("PVE_ATTACK_FAILED", parameters, keys);
            _analytics.SendEvent(analyticEvent);
        }
        
    }
}
