using System.Linq;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The platform's pieces: game settings, local push notifications, achievements, sign-in, settings and rating.
    public static partial class Scenes
    {
        // The game settings asset, as the boot scene's file sets it.
        private static void ConfigurePlatform(ProjectContext project)
        {
            Settings.ZombiesGameSettings settings = ScriptableObject.CreateInstance<Settings.ZombiesGameSettings>();
            settings.APP_NAME = "Zombies";
            settings.URL_GOOGLE_PLAY = "https://play.google.com/store/apps/details?id=" + Application.identifier;
            project.GetComponentInChildren<Installers.DIGameSettingsInstaller>().gameSettings = settings;
            GameObject scheduler = new GameObject("LocalPushNotificationScheduler");
            scheduler.transform.SetParent(project.transform, false);
            scheduler.AddComponent<zaltanix.localpushnotification.LocalPushNotificationScheduler>();
            foreach (System.Type generator in typeof(LocalPush.LocalPushMineFull).Assembly.GetTypes().Where(t => t.Namespace == "Zaltanix.Zombies.LocalPush" && t.IsSubclassOf(typeof(zaltanix.localpushnotification.LocalPushNotificationGenerator))))
            {
                GameObject child = new GameObject(generator.Name);
                child.transform.SetParent(scheduler.transform, false);
                child.AddComponent(generator);
            }
        }

        private static void ConfigurePlatformScene(SceneBuilder scene)
        {
            StackedMenu("UI_SettingsMenu", UI.UIController.EState.Settings);
            JoinButton<UI.Menus.MainMenu>("UI_MainMenu", "settingsButton", "OnSettingsClicked");
            JoinButton<UI.Menus.SettingsMenu>("UI_SettingsMenu", "musicToggle/button", "OnMusicButton");
            JoinButton<UI.Menus.SettingsMenu>("UI_SettingsMenu", "effectsToggle/button", "OnEffectsButton");
            JoinButton<UI.Widgets.Buttons.SocialButton>("UI_SettingsMenu", "socialButton/connectedToggle/button", "OnConnectButton", Resources.Load<GameObject>("UI_SettingsMenu").GetComponentInChildren<UI.Widgets.Buttons.SocialButton>(true));
        }
    }
}
