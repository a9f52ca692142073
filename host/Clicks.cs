using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.Host
{
    // The onClick calls the prefabs and scene files hold (Unity's persistent listeners), per component type: "button:Method",
    // the button being the component's serialized field of that name, else its child of that name ("" for its own object).
    public static class Clicks
    {
        private static readonly Dictionary<string, string[]> Calls = new Dictionary<string, string[]>
        {
            {"Menu", new[] {"closeButton:OnCloseButtonClick"}},
            {"MainMenu", new[] {"_squadButton:OnSquadButtonClicked"}},
            {"SquadMenu", new[] {"_fightersTabButton:OnFightersTabClick", "_workersTabButton:OnWorkersTabClick", "characterInfoCloseButton:OnCharacterInfoCloseButtonClick"}},
            {"CharacterWidgetView", new[] {"_button:OnButtonClick"}},
            {"SquadCharacterSlotWidget", new[] {"_button:OnButtonClick"}},
            {"SelectedCharacterWidget", new[] {"_useButton:OnUseButtonClick", "_infoButton:OnInfoButtonClick", "_upgradeButton:OnInfoButtonClick"}},
            {"ConfirmablePriceButton", new[] {"_priceButton:AskForConfirmation", "_confirmButton:ConfirmPurhcase"}}
        };

        public static void Join(IEnumerable<GameObject> roots)
        {
            foreach (MonoBehaviour owner in roots.SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true)).ToList())
            {
                for (Type type = owner.GetType(); type != null && type.Assembly == owner.GetType().Assembly; type = type.BaseType)
                {
                    string[] calls;
                    if (Calls.TryGetValue(type.Name, out calls))
                    {
                        foreach (string[] call in calls.Select(c => c.Split(':')))
                        {
                            Join(owner, Button(owner, call[0]), call[1]);
                        }
                    }
                }
            }
        }

        private static GameObject Button(MonoBehaviour owner, string name)
        {
            if (name.Length == 0)
            {
                return owner.gameObject;
            }
            FieldInfo field = null;
            for (Type type = owner.GetType(); field == null && type != null; type = type.BaseType)
            {
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            }
            object value = field?.GetValue(owner);
            if (value is Component component && component != null)
            {
                return component.gameObject;
            }
            if (value is GameObject gameObject && gameObject != null && gameObject.transform.IsChildOf(owner.transform))
            {
                return gameObject;
            }
            Transform child = owner.transform.Find(name);
            if (child == null)
            {
                child = new GameObject(name, typeof(RectTransform)).transform;
                child.SetParent(owner.transform, false);
            }
            return child.gameObject;
        }

        private static void Join(MonoBehaviour owner, GameObject button, string method)
        {
            if (button.GetComponents<OnClickCall>().Any(call => call.target == owner && call.method == method))
            {
                return;
            }
            if (button.GetComponent<Button>() == null)
            {
                button.AddComponent<Button>();
            }
            OnClickCall persistent = button.AddComponent<OnClickCall>();
            persistent.target = owner;
            persistent.method = method;
        }
    }

    // A persistent onClick listener as a prefab holds it: cloned with its prefab, it calls its target's method when the button is clicked.
    public class OnClickCall : MonoBehaviour
    {
        public Component target;
        public string method;

        private void Awake()
        {
            MethodInfo call = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            GetComponent<Button>().onClick.AddListener((UnityEngine.Events.UnityAction) Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), target, call));
        }
    }
}
