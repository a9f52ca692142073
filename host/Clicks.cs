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
            {"ConfirmablePriceButton", new[] {"_priceButton:AskForConfirmation", "_confirmButton:ConfirmPurhcase"}},
            {"RoomImprovementWidgetView", new[] {":OnButtonClick"}},
            {"HordeEventWidget", new[] {":OnClick"}},
            {"HordeEventMainMenu", new[] {"_playButton:OnPlayButtonClicked", "_rankingButton:OnRankingButtonClicked", "_storeButton:OnShopButtonClicked", "rewardsButton:OnRewardsButtonClicked"}}
        };

        public static void Join(IEnumerable<GameObject> roots)
        {
            foreach (MonoBehaviour owner in roots.SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true)).ToList())
            {
                for (Type type = owner.GetType(); type != null && type.Assembly == owner.GetType().Assembly; type = type.BaseType)
                {
                    string[] calls;
                    if (Calls.TryGetValue(type.Name, out calls) && !(type.Name == "Menu" && InMenu(owner.transform.parent)))
                    {
                        foreach (string[] call in calls.Select(c => c.Split(':')))
                        {
                            Join(owner, Button(owner, call[0]), call[1]);
                        }
                    }
                }
            }
        }

        // A menu inside another (a part of its screen) closes with it: its own close button is the outer menu's.
        private static bool InMenu(Transform transform)
        {
            return transform != null && (transform.GetComponent<Zaltanix.Zombies.UI.Menus.Menu>() != null || InMenu(transform.parent));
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
            Join((button.GetComponent<Button>() ?? button.AddComponent<Button>()).onClick, owner, method);
        }

        // A persistent onClick listener as a prefab holds it (once): cloned with its prefab, it calls its target's method when the button is clicked.
        public static void Join(UnityEngine.Events.UnityEvent onClick, Component target, string method)
        {
            for (int i = 0; i < onClick.GetPersistentEventCount(); i++)
            {
                if (onClick.GetPersistentTarget(i) == target && onClick.GetPersistentMethodName(i) == method)
                {
                    return;
                }
            }
            onClick.AddPersistentListener(target, method);
        }
    }
}
