using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;

namespace Zaltanix.Zombies.Host
{
    // The clans, chat, tutorial and the other social menus.
    public static partial class Scenes
    {
        private static readonly string[] SocialMenus = { };

        static partial void ConfigureSocial(SceneBuilder scene)
        {
            StackedMenu("UI_Factions", UIController.EState.SearchFactions);
            Part<CanvasGroup>("UI_Factions");
            MenuButton("UI_MainMenu", "_clanButton", "OnFactionsMenuButtonClicked");
            MenuButton("UI_Nickname_Popup", "acceptButton", "OnAcceptButtonClicked");
            MenuButton("UI_Nickname_Popup", "cancelButton", "OnCancelButtonClicked");
            ConfigureTutorial(scene);
        }

        private static void Part<T>(string menu) where T : Component
        {
            GameObject prefab = Resources.Load<GameObject>(menu);
            if (prefab.GetComponent<T>() == null)
            {
                prefab.AddComponent<T>();
            }
        }

        // A button of a menu's prefab whose onClick calls a method of the menu, as the prefab asset holds it; a menu field of that name holds the button.
        private static void MenuButton(string menu, string name, string method)
        {
            GameObject prefab = Resources.Load<GameObject>(menu);
            Component target = prefab.GetComponents<Component>().First(c => c.GetType().Assembly == typeof(zaltanix.kernel.Kernel).Assembly && c.GetType().GetMethod(method) != null);
            if (prefab.transform.Find(name.TrimStart('_')) != null)
            {
                return;
            }
            GameObject button = new GameObject(name.TrimStart('_'), typeof(RectTransform));
            button.transform.SetParent(prefab.transform, false);
            Clicks.Join(button.AddComponent<Button>().onClick, target, method);
            System.Reflection.FieldInfo field = target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (field != null && field.FieldType == typeof(GameObject))
            {
                field.SetValue(target, button);
            }
        }
    }
}
