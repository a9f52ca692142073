using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using zaltanix.coreserver;
using zaltanix.game.ui;
using zaltanix.kernel;
using zaltanix.ui;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Frameworks.MVC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The scenes of the game's build settings, built in code as their scene files would hold them.
    // Each area of the game adds its menus, its scene wiring and its scenes in its own part (Scenes.<Area>.cs).
    public static partial class Scenes
    {
        public static readonly string[] SceneNames = {"Boot", "City", "Battle", "HordeEvent", "Restart", "Inactivity"};

        public static readonly string[] BootTasks =
        {
            "TaskSetupGraphics", "TaskShowLoginErrorAlert", "TaskShowForceUpdateMenu", "TaskShowBanMenu", "TaskLoadBundles", "TaskLogin",
            "TaskAuthenticate", "TaskRefreshSplashScreen", "TaskDemandToken", "TaskInitRegionChat", "TaskInitControllers", "TaskInitializePools"
        };

        public static readonly string[] CityTasks =
        {
            "TaskClearSceneEnterModel", "TaskSetupFactions", "Zaltanix.Zombies.Tasks.TaskInitWarehouses", "TaskInitializeCombatLogWarehouse",
            "TaskLoadPvELevelsData", "TaskInitializeControllers", "TaskInitializeUIController", "TaskSetupStates", "TaskSetupPathfinding", "TaskBuildCamp", "TaskCheckTutorialProgress",
            "TaskInitTutorial", "TaskSetupCamera", "TaskCenterCamera", "TaskSetupLightmapping", "TaskSetupSkybox", "TaskLoadPrefabLightmaps",
            "TaskOptimizeBaseCamp", "TaskRefreshInbox", "TaskApplySceneEnterModel", "TaskShowInitialMenus", "TaskShowClaimEventRewardsPopup",
            "TaskShowClaimSeasonRewardsPopup", "TaskShowOfferMenu", "TaskPlaySound"
        };

        // The game's model layer: it lives in the ProjectContext and outlives the scenes.
        public static readonly string[] ProjectInstallers =
        {
            "KernelInstaller", "CoreServerInstaller", "DIAudioSystemInstaller", "GameDataInstaller", "GameSystemsInstaller", "DIUserInstaller", "DIWarehousesInstaller",
            "DiCustomFactoriesInstaller", "DiHordeEventInstaller",
            "DISalesInstaller", "DiCombatLogInstaller", "DIRoomServiceInstaller", "DISquadServiceInstaller", "DIBattleServiceInstaller",
            "DICharacterServiceInstaller", "DITutorialSystemInstaller", "DISystemsInstaller", "DiAuthenticationInstaller",
            "DIGameSettingsInstaller", "DIRankingInstaller", "DIFactionsSystemInstaller", "DIChatInstaller",
            "DiClanSystemInstaller", "DiDebugInstaller"
        };

        // The views, controllers and menus of a scene with a base camp: the city, the battle and the horde event.
        public static readonly string[] SceneInstallers =
        {
            "DIUIControllerInstaller", "DIUIWidgetInstaller", "DIRoomsControllersInstaller", "DIRoomImprovementsInstaller",
            "DIResourcesControllersInstaller", "DIQuestControllersInstaller", "DIFxInstaller", "DIIconManagerInstaller",
            "DISnapshotCameraInstaller", "DIProjectilesControllersInstaller", "DICharactersControllersInstaller", "DiMovementSystemInstaller",
            "DiNumberDisplayerInstaller", "DiStatesControllerInstaller", "DiRoomSystemInstaller", "DiSkillSystemInstaller", "DiWeaponsInstaller",
            "DIFactionsControllerInstaller", "DITutorialControllersInstaller", "DiCombatLogUiInstaller", "DIArenasInstaller", "DIPathfindingInstaller",
            "DIARInstaller", "DIARStudioInstaller", "DiGachaPrizesInstaller", "DiEnemyProviderInstaller", "DIBattleControllersInstaller", "DiItemInstaller", "DiCharacterInstaller", "DiHordeEventGameplayInstaller",
            "Zaltanix.Zombies.Achievements.DiAchievementSystemInstaller",
            "DIAREngineInstaller"
        };

        public static readonly string[] Menus =
        {
            "UI_MainMenu:MainMenu", "UI_BaseCampMenu:BaseCampMenu", "UI_BuildMenu:BuildMenu", "UI_BuildingMenu:BuildingMenu",
            "UI_BuildImprovementsMenu:BuildImprovementsMenu", "UI_EditImprovementsMenu:EditImprovementsMenu", "UI_EditMenu:EditMenu",
            "UI_RoomMenu:RoomMenu", "UI_GameplayMenu:GameplayMenu", "UI_SquadMenu:SquadMenu", "UI_ArenasMenu:ArenasMenu",
            "UI_QuestMenu:QuestGroupMenu", "UI_RankingMenu:RankingMenu", "UI_ShopMenu:ShopMenu", "UI_Factions:FactionsMenu",
            "UI_CreateFactionMenu:CreateFactionMenu", "UI_OwnFactionMenu:OwnFactionMenu", "UI_CombatLogMenu:CombatLogMenu",
            "UI_SettingsMenu:SettingsMenu", "UI_ChatMenu:ChatMenu", "UI_Nickname_Popup:NicknameMenu", "UI_RatePopup:RatePopup",
            "UI_NewOfferMenu:NewOfferMenu", "UI_GachaOpeningMenu:GachaOpeningMenu", "UI_HordeEventMainMenu:HordeEventMainMenu",
            "UI_HordeEventRankingMenu:HordeEventRankingMenu", "UI_HordeEventRewardMenu:HordeEventRewardMenu",
            "UI_HordeEventOfferMenu:HordeEventOfferMenu", "UI_HordeEventEndMenu:HordeEventEndMenu",
            "UI_HordeEventClaimRewardsMenu:HordeEventClaimRewardsMenu", "UI_ClaimSeasonRewardsPopup:ClaimSeasonRewardsPopup",
            "UI_LoadingPopup:LoadingPopup", "UI_ConfirmationPopup:ConfirmationPopup", "UI_FinishRoomPopup:FinishRoomPopup",
            "UI_BuyPremiumPopup:BuyPremiumPopup", "UI_BuyResourcesPopup:BuyResourcesPopup", "UI_PveBattleResultPopup:PveBattleResultPopup",
            "UI_PvpBattleResultPopup:PvpBattleResultPopup", "UI_DialogMenu:DialogMenu", "UI_TutorialTipMenu:TutorialTipMenu",
            "UI_TutorialArrowWidget:ArrowWidget", "UI_TutorialHandWidget:HandWidget", "UI_EmoticonWidget:EmoticonWidget", "UI_BanMenu:BanMenu"
        };

        public static void Register()
        {
            Resources.root = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
            RegisterMenus();
            SceneManager.RegisterScene(0, SceneNames[0], BuildBoot);
            SceneManager.RegisterScene(1, SceneNames[1], BuildCity);
            SceneManager.RegisterScene(2, SceneNames[2], BuildBattle);
            SceneManager.RegisterScene(3, SceneNames[3], BuildHordeEvent);
            SceneManager.RegisterScene(4, SceneNames[4], () => BuildPopupScene("TaskShowRestartPopup"));
            SceneManager.RegisterScene(5, SceneNames[5], () => BuildPopupScene("TaskShowInactivityPopup", "TaskShowRestartPopup"));
        }

        private static void RegisterMenus()
        {
            foreach (string entry in AllMenus())
            {
                string[] parts = entry.Split(':');
                Type type = SceneBuilder.FindType(parts[1]);
                if (type == null)
                {
                    continue;
                }
                GameObject prefab = SceneBuilder.Prefab(parts[0], type);
                DoozyUI.UIElement element = prefab.GetComponent<DoozyUI.UIElement>() ?? prefab.AddComponent<DoozyUI.UIElement>();
                element.elementName = parts[0];
                element.startHidden = true;
                Resources.Register(parts[0], prefab);
            }
        }

        public static IEnumerable<string> AllMenus()
        {
            return Menus.Concat(BaseMenus).Concat(CombatMenus).Concat(LiveOpsMenus).Concat(SocialMenus);
        }

        private static KernelSettings Settings()
        {
            KernelSettings settings = ScriptableObject.CreateInstance<KernelSettings>();
            for (int i = 0; i < SceneNames.Length; i++)
            {
                settings.scenes.Add(new SceneModel {id = i, name = SceneNames[i]});
            }
            return settings;
        }

        private static void BuildProjectContext(SceneBuilder scene, zaltanix.kernel.Kernel kernel)
        {
            ProjectContext project = ProjectContext.Instance;
            scene.AddInstallers(project, ProjectInstallers);
            project.GetComponentInChildren<KernelInstaller>().kernel = kernel;
            project.GetComponentInChildren<CoreServerInstaller>().settings.serverUrl = GameHost.ServerUrl;
            UISettings uiSettings = ScriptableObject.CreateInstance<UISettings>();
            uiSettings.menus.AddRange(AllMenus().Select(menu => new MenuModel {menuName = menu.Split(':')[0]}));
            project.GetComponentInChildren<GameSystemsInstaller>().uiSettings = uiSettings;
            RestartManager restart = scene.Add<RestartManager>(scene.Child(project.GetComponentInChildren<GameSystemsInstaller>().gameObject, "restartManager"));
            restart.restartSceneId = Array.IndexOf(SceneNames, "Restart");
            restart.inactivitySceneId = Array.IndexOf(SceneNames, "Inactivity");
            project.GetComponentInChildren<GameSystemsInstaller>().restartManager = restart;
            ConfigurePlatform(project);
        }

        private static void BuildBoot()
        {
            SceneBuilder scene = new SceneBuilder();
            zaltanix.kernel.Kernel kernel = scene.Object<zaltanix.kernel.Kernel>("Kernel");
            kernel.settings = Settings();
            scene.AddChildren(kernel.gameObject, BootTasks);
            if (ProjectContext.Instance.Installers.Count == 0)
            {
                BuildProjectContext(scene, kernel);
            }

            GameObject canvas = scene.Root("Canvas");
            scene.Add<Canvas>(canvas);
            scene.Add<TextMeshProUGUI>(scene.Child(scene.Add<SplashScreen>(scene.Child(canvas, "SplashScreen")).gameObject, "DownloadingText"));
            foreach (string menu in new[] {"BanMenu", "ForceUpdateMenu"})
            {
                GameObject menuObject = scene.Child(canvas, menu);
                menuObject.SetActive(false);
                scene.Add<DoozyUI.UIElement>(menuObject).elementName = menu;
                scene.Add(menuObject, menu);
            }
            scene.Bind(scene.Object<PooledByTypeController>("Controllers"));

            scene.Finish(scene.Object<SceneContext>("SceneContext"));
        }

        // The scenes a restart passes through: their tasks and the UI that shows the confirmation popup.
        private static void BuildPopupScene(params string[] tasks)
        {
            SceneBuilder scene = new SceneBuilder();
            scene.AddChildren(scene.Root("Tasks"), tasks);
            SceneContext context = scene.Object<SceneContext>("SceneContext");
            scene.Object<Zaltanix.Zombies.Utils.Injection.InjectionSystem>("InjectionSystem").sceneContext = context;
            scene.AddCameraRig();
            AddTutorial(scene, "TutorialPVP", "PVP");
            GameObject canvas = scene.Root("Canvas");
            scene.Add<Canvas>(canvas);
            scene.Add<Zaltanix.Zombies.UI.UIController>(canvas);
            scene.Bind(scene.Add<MenuProvider>(canvas));
            scene.AddInstallers(context, SceneInstallers.Where(installer => installer != "DiHordeEventGameplayInstaller"));
            scene.Finish(context);
        }

        private static void BuildCity()
        {
            BuildBaseCampScene(CityTasks, CityStates, scene => { });
        }

        // A scene around a base camp (the city, the battle, the horde event): its tasks, the scene's installers, the states it registers and the prefabs and menus every such scene holds.
        private static void BuildBaseCampScene(string[] tasks, string[] states, Action<SceneBuilder> configure)
        {
            SceneBuilder scene = new SceneBuilder();
            scene.AddChildren(scene.Root("Tasks"), tasks);
            SceneContext context = scene.Object<SceneContext>("SceneContext");
            scene.Add<Canvas>(context.gameObject);
            scene.Object<Zaltanix.Zombies.Utils.Injection.InjectionSystem>("InjectionSystem").sceneContext = context;
            scene.AddCameraRig();
            scene.Object<AstarPath>("A*").graphs = new Pathfinding.NavGraph[] {new Pathfinding.PointGraph()};
            AddTutorial(scene, "Tutorial", "MAIN");
            AddTutorial(scene, "TutorialPVP", "PVP").gameObject.AddComponent<PVPTutorialCondition>();
            GameObject canvas = scene.Root("Canvas");
            scene.Add<Canvas>(canvas);
            scene.Add<Zaltanix.Zombies.UI.UIController>(canvas);
            scene.Bind(scene.Add<MenuProvider>(canvas));
            scene.AddInstallers(context, SceneInstallers);
            scene.Finish(context, () =>
            {
                ConfigureBaseScene(scene, states);
                ConfigureBase(scene);
                ConfigureCombat(scene);
                ConfigureLiveOps(scene);
                ConfigureSocial(scene);
                configure(scene);
            });
        }

        // The values a scene with a base camp sets in its scene file: the size of a sector and of the input plane over the base.
        private static readonly string[] CityStates = {"Management", "Building", "Edit", "RoomInfo", "EditRoomImprovements", "BuildRoomImprovements", "HordeEvent"};

        private static void ConfigureBaseScene(SceneBuilder scene, string[] states)
        {
            scene.Get<Zaltanix.Zombies.Tasks.TaskSetupStates>().states = states;
            Zaltanix.Zombies.Controllers.Events.HordeEventEnemySpawner spawner = scene.Get<Zaltanix.Zombies.Controllers.Events.HordeEventEnemySpawner>();
            SceneBuilder.Set(spawner, "_regularEnemyId", "Zombie");
            SceneBuilder.Set(spawner, "_bossEnemyId", "Zombie");
            Vector2 sector = new Vector2(4f, 3f);
            scene.Get<Zaltanix.Zombies.Controllers.Rooms.RoomController>().SectorDimensions = sector;
            ScenePools.Fill(scene);
            foreach (Zaltanix.Zombies.Utils.Input.InputPlane plane in scene.GetAll<Zaltanix.Zombies.Utils.Input.InputPlane>())
            {
                SceneBuilder.Set(plane, "_width", 16 * sector.x);
                SceneBuilder.Set(plane, "_height", 6 * sector.y);
            }
        }

        private static TutorialController AddTutorial(SceneBuilder scene, string name, string tutorialId)
        {
            TutorialController tutorial = scene.Object<TutorialController>(name);
            tutorial.tutorialId = tutorialId;
            tutorial.fsm = scene.Add<PlayMakerFSM>(tutorial.gameObject);
            tutorial.fsm.enabled = false;
            return tutorial;
        }

        static partial void ConfigureBase(SceneBuilder scene);

        static partial void ConfigureCombat(SceneBuilder scene);

        static partial void ConfigureLiveOps(SceneBuilder scene);

        static partial void ConfigureSocial(SceneBuilder scene);
    }
}
