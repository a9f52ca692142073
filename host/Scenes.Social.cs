using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.Zombies.Installers;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Views.Factions;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The clans, chat, tutorial and the other social menus.
    public static partial class Scenes
    {
        private static readonly string[] SocialMenus = { };

        static partial void ConfigureSocial(SceneBuilder scene)
        {
            UnityEngine.Networking.InProcessHosts.Register(GameHost.ServerUrl, EchoSocialCalls);
            MenuButton("UI_MainMenu", "_clanButton", "OnFactionsMenuButtonClicked");
            MenuButton("UI_Nickname_Popup", "acceptButton", "OnAcceptButtonClicked");
            MenuButton("UI_Nickname_Popup", "cancelButton", "OnCancelButtonClicked");
            ConfigureClans(scene);
            ConfigureChat(scene);
            ConfigureCombatLog(scene);
            ConfigureTutorial(scene);
        }

        // The server's answers to the nickname, clan and combat log calls, printed as they go by (the squad's echo prints its own).
        private static string EchoSocialCalls(string command, System.Collections.Generic.IDictionary<string, string> form)
        {
            string reply = EchoSquadCalls(command, form);
            string path = command.Trim('/');
            if (path.StartsWith("Clan/") || path.StartsWith("CombatLog/") || path == "User/UpdateNick")
            {
                Debug.Log("Server " + command + " " + string.Join(" ", form.Where(p => p.Key != "session").Select(p => p.Key + "=" + p.Value)) + " -> " + (reply.Length > 160 ? reply.Substring(0, 160) + "..." : reply));
            }
            return reply;
        }

        // A menu prefab holds no main menu of its own: the UIController hands it the scene's one.
        private static void NoMainMenu(string menu)
        {
            MainMenu own = Resources.Load<GameObject>(menu).GetComponentsInChildren<MainMenu>(true).FirstOrDefault(m => m.name == "mainMenu");
            if (own != null)
            {
                Object.DestroyImmediate(own.gameObject);
            }
        }

        private static void ConfigureClans(SceneBuilder scene)
        {
            StackedMenu("UI_Factions", UIController.EState.SearchFactions);
            foreach (string menu in new[] {"UI_Factions", "UI_CreateFactionMenu", "UI_OwnFactionMenu"})
            {
                NoMainMenu(menu);
            }
            Part<CanvasGroup>(Resources.Load<GameObject>("UI_Factions"));
            SceneBuilder.Set(Resources.Load<GameObject>("UI_Factions").GetComponent<FactionsMenu>(), "_cleanOnHide", true);
            MenuButton("UI_Factions", "createFactionButton", "OnCreateFactionButtonClicked");
            StackedMenu("UI_CreateFactionMenu", UIController.EState.CreateFaction);
            CreateFactionMenu create = Resources.Load<GameObject>("UI_CreateFactionMenu").GetComponent<CreateFactionMenu>();
            SceneBuilder.Set(create, "_colors", new[] {new Color(0.55f, 0.11f, 0.07f), new Color(0.11f, 0.25f, 0.55f), new Color(0.2f, 0.5f, 0.2f), Color.black});
            ShieldScroller(create, "_baseScroller", "_showBase", 440f);
            SceneBuilder.Set(ShieldScroller(create, "_insigniaScroller", "_showInsignia", 840f), "_poolName", "insigniaCell");
            MenuButton("UI_CreateFactionMenu", "createButton", "OnCreateFactionButtonClicked");
            StackedMenu("UI_OwnFactionMenu", UIController.EState.OwnFaction);
            MenuButton("UI_OwnFactionMenu", "abandonButton", "OnAbandonButtonClicked");
            PrefabButton(Resources.Load<GameObject>("UI_OwnFactionMenu").GetComponentInChildren<Zaltanix.Assets.Zaltanix.Zombies.UI.Widgets.ClanContextualWidget>(true).gameObject, "kickButton", "OnKikClickEvent");
            Zaltanix.Zombies.Controllers.Factions.FactionsController factions = scene.Get<Zaltanix.Zombies.Controllers.Factions.FactionsController>();
            GameObject insigniaCell = new GameObject("insigniaCell", typeof(RectTransform));
            GameObject icon = new GameObject("iconImage", typeof(RectTransform), typeof(Image));
            icon.transform.SetParent(insigniaCell.transform, false);
            SceneBuilder.Set(insigniaCell.AddComponent<FactionCellView>(), "_iconImage", icon.GetComponent<Image>());
            EngineLoop.MakeAsset(insigniaCell);
            Zaltanix.Frameworks.MVC.GenericPooledController cells = scene.Add<Zaltanix.Frameworks.MVC.GenericPooledController>(scene.Child(factions.gameObject, "Pool insigniaCell"));
            cells.Pool = scene.Pool(cells.gameObject, null);
            cells.Pool.pooledObject = insigniaCell;
            factions.Pools = factions.Pools.Concat(new[] {new Zaltanix.Frameworks.MVC.PoolByTypeNode {Type = "insigniaCell", Pool = cells}}).ToArray();
            DIUIControllerInstaller pools = scene.Get<DIUIControllerInstaller>();
            pools.factionWidgetsPool = scene.Pool(pools.gameObject, typeof(FactionJoinView));
            PrefabButton(pools.factionWidgetsPool.pooledObject, "joinButton", "OnJoinButtonClick", "_button");
            pools.memberFactionPool = scene.Pool(pools.gameObject, typeof(MemberFactionView));
            PrefabButton(pools.memberFactionPool.pooledObject, null, "OnClickCallback");
            pools.colorTooglePool = scene.Pool(pools.gameObject, typeof(ColorToggleWidget));
        }

        private static void ConfigureChat(SceneBuilder scene)
        {
            zaltanix.chat.PhotonChatController photon = ProjectContext.Instance.GetComponentInChildren<Zaltanix.Game.GameSystemsInstaller>().photonChatController;
            if (photon.GetComponent<ChatCommandIsAlive>() == null)
            {
                photon.gameObject.AddComponent<ChatCommandIsAlive>();
            }
            StackedMenu("UI_ChatMenu", UIController.EState.Chat);
            MenuButton("UI_MainMenu", "chatButton", "OnChatButtonClicked");
            MenuButton("UI_ChatMenu", "tabGeneral", "OnGeneralTabSelected");
            MenuButton("UI_ChatMenu", "tabFaction", "OnFactionTabSelected");
            ChatMenu chat = Resources.Load<GameObject>("UI_ChatMenu").GetComponent<ChatMenu>();
            chat.chatMessagesLimit = ProjectContext.Instance.GetComponentInChildren<DIChatInstaller>().chatSettings.HistoryLength;
            if (chat.ChatInput.onEndEdit.GetPersistentEventCount() == 0)
            {
                chat.ChatInput.onEndEdit.AddPersistentListener(chat, "OnInputEditionFinished");
            }
            Zaltanix.Zombies.Controllers.Chat.ChatMessagesController messages = chat.GetComponentInChildren<Zaltanix.Zombies.Controllers.Chat.ChatMessagesController>(true);
            if (messages.Pools == null || messages.Pools.Length == 0)
            {
                messages.Pools = new[] {"own", "other"}.Select(type =>
                {
                    Zaltanix.Frameworks.MVC.GenericPooledController pool = scene.Add<Zaltanix.Frameworks.MVC.GenericPooledController>(scene.Child(messages.gameObject, "Pool " + type));
                    pool.Pool = scene.Pool(pool.gameObject, typeof(Zaltanix.Zombies.UI.Widgets.ChatMessageView));
                    return new Zaltanix.Frameworks.MVC.PoolByTypeNode {Type = type, Pool = pool};
                }).ToArray();
            }
        }

        private static void ConfigureCombatLog(SceneBuilder scene)
        {
            StackedMenu("UI_CombatLogMenu", UIController.EState.BattleLog);
            MenuButton("UI_MainMenu", "battleLogButton", "OnBattleLogButtonClicked");
            MenuButton("UI_CombatLogMenu", "attackTab", "OnAttackTabClick");
            MenuButton("UI_CombatLogMenu", "defenseTab", "OnDefenseTabClick");
            PrefabButton(scene.Get<Zaltanix.Zombies.Controllers.CombatLog.CombatLogEntryController>().Pool.pooledObject, "revengeButton", "OnRevengeButtonClick");
        }

        // A scroller of the clan creation's shields: four of them, its cells from the factions controller's pool; on screen a cell high, centred at x, 360.
        private static FactionShieldEnhancedScroller ShieldScroller(CreateFactionMenu menu, string field, string shows, float x)
        {
            FactionShieldEnhancedScroller scroller = (FactionShieldEnhancedScroller) typeof(CreateFactionMenu).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
            SceneBuilder.Set(scroller, "_numberOfShields", 4);
            SceneBuilder.Set(scroller, shows, true);
            if (scroller.scroller.GetComponent<ScrollRect>() == null)
            {
                scroller.scroller.gameObject.AddComponent<ScrollRect>();
            }
            RectTransform rect = (RectTransform) scroller.scroller.transform;
            rect.position = new Vector3(x, 360f, 0f);
            rect.sizeDelta = new Vector2(200f, 100f);
            return scroller;
        }

        private static void Part<T>(GameObject prefab) where T : Component
        {
            if (prefab.GetComponent<T>() == null)
            {
                prefab.AddComponent<T>();
            }
        }

        private static void MenuButton(string menu, string name, string method)
        {
            PrefabButton(Resources.Load<GameObject>(menu), name, method);
        }

        // A button of a prefab (its child of that name, else the prefab itself) whose persistent onClick calls a method of the prefab's
        // game component, as the prefab asset holds it; a GameObject field of that name holds the button.
        private static GameObject PrefabButton(GameObject prefab, string name, string method, string fieldName = null)
        {
            Component target = prefab.GetComponents<Component>().First(c => c.GetType().Assembly == typeof(zaltanix.kernel.Kernel).Assembly && c.GetType().GetMethod(method) != null);
            GameObject button = name == null ? prefab : prefab.transform.Find(name.TrimStart('_'))?.gameObject;
            if (button == null)
            {
                button = new GameObject(name.TrimStart('_'), typeof(RectTransform));
                button.transform.SetParent(prefab.transform, false);
            }
            Clicks.Join((button.GetComponent<Button>() ?? button.AddComponent<Button>()).onClick, target, method);
            FieldInfo field = name == null ? null : target.GetType().GetField(fieldName ?? name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null && field.FieldType == typeof(GameObject))
            {
                field.SetValue(target, button);
            }
            return button;
        }
    }
}
