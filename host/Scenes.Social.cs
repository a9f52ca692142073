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
            MenuState("UI_NewOfferMenu", UIController.EState.NewOfferMenu, true);
            MenuButton("UI_NewOfferMenu", "closeButton", "OnCloseButtonClick");
            MenuState("UI_Factions", UIController.EState.SearchFactions, true);
            Part<CanvasGroup>("UI_Factions");
            MenuButton("UI_MainMenu", "_clanButton", "OnFactionsMenuButtonClicked");
            MenuButton("UI_Nickname_Popup", "acceptButton", "OnAcceptButtonClicked");
            MenuButton("UI_Nickname_Popup", "cancelButton", "OnCancelButtonClicked");
        }

        // The state a menu's prefab shows and whether it stacks over the menu below it (Menu's serialized setup).
        private static void MenuState(string menu, UIController.EState state, bool stacked)
        {
            Menu target = Resources.Load<GameObject>(menu).GetComponent<Menu>();
            target.State = state;
            SceneBuilder.Set(target, "_needToBeStacked", stacked);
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
        private static void MenuButton(string menu, string name, string method, string argument = null)
        {
            GameObject prefab = Resources.Load<GameObject>(menu);
            Component target = prefab.GetComponents<Component>().First(c => c.GetType().Assembly == typeof(zaltanix.kernel.Kernel).Assembly && c.GetType().GetMethod(method) != null);
            if (prefab.transform.Find(name.TrimStart('_')) != null)
            {
                return;
            }
            GameObject button = new GameObject(name.TrimStart('_'), typeof(RectTransform));
            button.transform.SetParent(prefab.transform, false);
            button.AddComponent<Button>();
            PersistentCall call = button.AddComponent<PersistentCall>();
            call.target = target;
            call.method = method;
            call.argument = argument;
            System.Reflection.FieldInfo field = target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (field != null && field.FieldType == typeof(GameObject))
            {
                field.SetValue(target, button);
            }
        }
    }

    // A persistent onClick listener of a prefab's button: the target component and the method it calls (with its one string argument, if any).
    public class PersistentCall : MonoBehaviour
    {
        public Component target;
        public string method;
        public string argument;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => target.GetType().GetMethod(method).Invoke(target, argument == null ? null : new object[] {argument}));
        }
    }
}
