using System.Linq;
using TMPro;
using zaltanix.game.ui;
using zaltanix.coreserver;
using zaltanix.kernel;
using zaltanix.ui;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Installers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The scenes of the game's build settings, built in code as their scene files would hold them.
    public static class Scenes
    {
        public static readonly string[] BootTasks =
        {
            "TaskSetupGraphics", "TaskShowLoginErrorAlert", "TaskShowForceUpdateMenu", "TaskShowBanMenu", "TaskLoadBundles", "TaskLogin",
            "TaskAuthenticate", "TaskRefreshSplashScreen", "TaskDemandToken", "TaskInitRegionChat", "TaskInitControllers", "TaskInitializePools"
        };

        // Boot objects whose bindings (game data, user, chat, sign-in) wait for the game's model classes to build.
        private static readonly string[] WaitingForGameData = {"TaskLoadBundles", "TaskLogin", "TaskAuthenticate", "TaskRefreshSplashScreen", "TaskInitRegionChat", "TaskShowForceUpdateMenu", "ForceUpdateMenu"};

        public static readonly string[] CityInstallers = {"DIIconManagerInstaller", "DISnapshotCameraInstaller", "DIAREngineInstaller"};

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
            Resources.root = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources");
            RegisterMenus();
            SceneManager.RegisterScene(0, "Boot", BuildBoot);
            SceneManager.RegisterScene(1, "City", BuildCity);
            SceneManager.RegisterScene(2, "Battle", BuildEmpty);
            SceneManager.RegisterScene(3, "HordeEvent", BuildEmpty);
        }

        private static void RegisterMenus()
        {
            foreach (string entry in Menus)
            {
                string[] parts = entry.Split(':');
                System.Type type = SceneBuilder.FindType(parts[1]);
                if (type == null)
                {
                    continue;
                }
                GameObject prefab = new GameObject(parts[0], typeof(RectTransform));
                prefab.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(prefab);
                prefab.AddComponent(type);
                DoozyUI.UIElement element = prefab.GetComponent<DoozyUI.UIElement>() ?? prefab.AddComponent<DoozyUI.UIElement>();
                element.elementName = parts[0];
                Resources.Register(parts[0], prefab);
            }
        }

        private static KernelSettings Settings()
        {
            KernelSettings settings = ScriptableObject.CreateInstance<KernelSettings>();
            string[] names = {"Boot", "City", "Battle", "HordeEvent"};
            for (int i = 0; i < names.Length; i++)
            {
                settings.scenes.Add(new SceneModel {id = i, name = names[i]});
            }
            return settings;
        }

        private static void BuildBoot()
        {
            SceneBuilder scene = new SceneBuilder();
            GameObject kernelObject = scene.Root("Kernel");
            zaltanix.kernel.Kernel kernel = scene.Add<zaltanix.kernel.Kernel>(kernelObject);
            kernel.settings = Settings();
            scene.AddChildren(kernelObject, BootTasks.Except(WaitingForGameData));

            GameObject projectContext = ProjectContext.Instance.gameObject;
            KernelInstaller kernelInstaller = projectContext.AddComponent<KernelInstaller>();
            kernelInstaller.kernel = kernel;
            ProjectContext.Instance.Installers.Add(kernelInstaller);
            CoreServerInstaller serverInstaller = projectContext.AddComponent<CoreServerInstaller>();
            serverInstaller.settings.serverUrl = GameHost.ServerUrl;
            ProjectContext.Instance.Installers.Add(serverInstaller);
            DIAudioSystemInstaller audioInstaller = projectContext.AddComponent<DIAudioSystemInstaller>();
            audioInstaller.audioSystem = new GameObject("AudioSystem").AddComponent<AudioSystem>();
            audioInstaller.audioSystem.transform.SetParent(projectContext.transform, false);
            ProjectContext.Instance.Installers.Add(audioInstaller);

            GameObject canvas = scene.Root("Canvas");
            scene.Add<Canvas>(canvas);
            GameObject splash = scene.Child(canvas, "SplashScreen");
            scene.Add<SplashScreen>(splash);
            scene.Add<TextMeshProUGUI>(scene.Child(splash, "DownloadingText"));
            foreach (string menu in new[] {"BanMenu", "ForceUpdateMenu"}.Except(WaitingForGameData))
            {
                GameObject menuObject = scene.Child(canvas, menu);
                menuObject.SetActive(false);
                if (scene.Add(menuObject, menu) != null)
                {
                    scene.Add<DoozyUI.UIElement>(menuObject).elementName = menu;
                }
            }
            scene.Bind(scene.Add<PooledByTypeController>(scene.Root("Controllers")));

            SceneContext context = scene.Add<SceneContext>(scene.Root("SceneContext"));
            scene.Finish(context);
        }

        private static void BuildCity()
        {
            SceneBuilder scene = new SceneBuilder();
            SceneContext sceneContext = scene.Add<SceneContext>(scene.Root("SceneContext"));
            GameObject canvas = scene.Root("Canvas");
            scene.Add<Canvas>(canvas);
            scene.Bind(scene.Add<MenuProvider>(canvas));
            scene.Add(scene.Root("IconManager"), "IconManager");
            scene.Add(scene.Root("SnapshotCamera"), "Zaltanix.Zombies.Utils.SnapshotCamera");
            scene.AddInstallers(sceneContext, CityInstallers);
            scene.Finish(sceneContext);
        }

        private static void BuildEmpty()
        {
            SceneBuilder scene = new SceneBuilder();
            SceneContext context = scene.Add<SceneContext>(scene.Root("SceneContext"));
            scene.Finish(context);
        }
    }
}
