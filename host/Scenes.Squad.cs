using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;

namespace Zaltanix.Zombies.Host
{
    // The squad and character menus: the settings their prefabs hold.
    public static partial class Scenes
    {
        private static void ConfigureSquad(SceneBuilder scene)
        {
            UnityEngine.Networking.InProcessHosts.Register(GameHost.ServerUrl, EchoSquadCalls);
            StackedMenu("UI_NewOfferMenu", UIController.EState.NewOfferMenu);
            StackedMenu("UI_SquadMenu", UIController.EState.Squad);
            SquadMenu squad = Resources.Load<GameObject>("UI_SquadMenu").GetComponent<SquadMenu>();
            foreach (Component part in new Component[] {squad.GetComponentInChildren<Zaltanix.Zombies.UI.Widgets.SelectedCharacterWidget>(true), squad.GetComponentInChildren<UnityEngine.UI.ScrollRect>(true)})
            {
                if (part.GetComponent<DoozyUI.UIElement>() == null)
                {
                    part.gameObject.AddComponent<DoozyUI.UIElement>();
                }
            }
            if (squad.transform.Find("squadWidgetElement") == null)
            {
                GameObject squadWidget = new GameObject("squadWidgetElement", typeof(RectTransform));
                squadWidget.transform.SetParent(squad.transform, false);
                SceneBuilder.Set(squad, "_squadWidgetElement", squadWidget.AddComponent<DoozyUI.UIElement>());
            }
            Zaltanix.Zombies.UI.Widgets.CharacterInfoWidget info = squad.GetComponentInChildren<Zaltanix.Zombies.UI.Widgets.CharacterInfoWidget>(true);
            SceneBuilder.Set(info, "_uiElement", info.GetComponent<DoozyUI.UIElement>() ?? info.gameObject.AddComponent<DoozyUI.UIElement>());
            foreach (Zaltanix.Zombies.UI.Widgets.SquadCharacterSlotWidget slot in squad.GetComponentsInChildren<Zaltanix.Zombies.UI.Widgets.SquadCharacterSlotWidget>(true))
            {
                Transform requirement = slot.transform.Find("levelRequirementWidget") ?? new GameObject("levelRequirementWidget", typeof(RectTransform)).transform;
                requirement.SetParent(slot.transform, false);
                SceneBuilder.Set(slot, "_levelRequirementWidget", requirement.gameObject);
            }
        }

        // The server's answers to the squad, character and item calls, printed as they go by.
        private static string EchoSquadCalls(string command, IDictionary<string, string> form)
        {
            string reply = GameHost.Server.Handle(command, form);
            if (SquadCommands.Contains(command.Trim('/')))
            {
                Debug.Log("Server " + command + " " + string.Join(" ", form.Where(p => p.Key != "session").Select(p => p.Key + "=" + p.Value)) + " -> " + reply);
            }
            return reply;
        }

        private static readonly string[] SquadCommands = {"User/UpdateSquad", "CharacterService/LevelUp", "Item/LevelUp", "Matchmaking/CancelAttack", "Matchmaking/BattleEnd", "User/EndLevel"};
    }
}
