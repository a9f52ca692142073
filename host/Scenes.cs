using TMPro;
using zaltanix.game.ui;
using zaltanix.kernel;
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

        public static readonly string[] CityInstallers = {"DIIconManagerInstaller", "DISnapshotCameraInstaller", "DIAREngineInstaller"};

        public static void Register()
        {
            SceneManager.RegisterScene(0, "Boot", BuildBoot);
            SceneManager.RegisterScene(1, "City", BuildCity);
            SceneManager.RegisterScene(2, "Battle", BuildEmpty);
            SceneManager.RegisterScene(3, "HordeEvent", BuildEmpty);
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
            scene.AddChildren(kernelObject, BootTasks);

            GameObject projectContext = ProjectContext.Instance.gameObject;
            KernelInstaller kernelInstaller = projectContext.AddComponent<KernelInstaller>();
            kernelInstaller.kernel = kernel;
            ProjectContext.Instance.Installers.Add(kernelInstaller);

            GameObject canvas = scene.Root("Canvas");
            scene.Add<Canvas>(canvas);
            GameObject splash = scene.Child(canvas, "SplashScreen");
            scene.Add<SplashScreen>(splash);
            scene.Add<TextMeshProUGUI>(scene.Child(splash, "DownloadingText"));

            SceneContext context = scene.Add<SceneContext>(scene.Root("SceneContext"));
            scene.Finish(context);
        }

        private static void BuildCity()
        {
            SceneBuilder scene = new SceneBuilder();
            SceneContext sceneContext = scene.Add<SceneContext>(scene.Root("SceneContext"));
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
