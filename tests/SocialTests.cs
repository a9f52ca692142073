using System.Linq;
using zaltanix.ui;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Views.Factions;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Views.CombatLog;
using ExitGames.Client.Photon.Chat;
using zaltanix.core.game.chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    public class SocialTests
    {
        private static T Menu<T>(string name) where T : Component
        {
            return Object.FindObjectOfType<MenuProvider>().GetComponentsInChildren<T>(true).First(m => m.name == name);
        }

        private static GameServer.Player Me(TestGame game)
        {
            return GameHost.Server.FindPlayer(game.Project<UserModel>("localplayer").id_user);
        }

        private static void Search(TestGame game, string name)
        {
            GameHost.Type("searchInput", name);
            Assert.True(game.RunUntil(() => Menu<FactionsMenu>("UI_Factions").GetComponentsInChildren<FactionJoinView>().Length == 1));
        }

        private static bool Click(TestGame game, string name, System.Func<bool> until)
        {
            return GameHost.Click(name) && game.RunUntil(until);
        }

        // From the first screen: the offer closed, the main menu's clan button, the nickname popup when the player is still a guest.
        private static void SetNick(TestGame game, string nick)
        {
            GameServer.SocialCommands.SeedWorld(GameHost.Server);
            GameHost.Click("closeButton");
            Assert.True(GameHost.Click("clanButton"));
            Assert.True(GameHost.Type("inputField", nick));
            Assert.True(GameHost.Click("acceptButton"));
            Assert.True(game.RunUntil(() => !Menu<NicknameMenu>("UI_Nickname_Popup").IsVisible || Menu<NicknameMenu>("UI_Nickname_Popup").errorLabel.gameObject.activeSelf));
        }

        [Fact]
        public void AGuestSetsANicknameBeforeTheClans()
        {
            using (TestGame game = new TestGame())
            {
                SetNick(game, "Rider");

                Assert.Equal("Rider", (string) Me(game).User["nick"]);
                Assert.Equal("Rider", game.Project<UserModel>("localplayer").nick.Value);
                Assert.True(Menu<FactionsMenu>("UI_Factions").IsVisible);
            }
        }

        [Fact]
        public void APlayerBrowsesSearchesJoinsAndLeavesAClan()
        {
            using (TestGame game = new TestGame())
            {
                SetNick(game, "Rider");
                FactionsMenu factions = Menu<FactionsMenu>("UI_Factions");
                Assert.True(game.RunUntil(() => factions.GetComponentsInChildren<FactionJoinView>().Length == 2));
                Search(game, "wolv");
                string wolves = factions.GetComponentInChildren<FactionJoinView>().Model.Id;

                Assert.True(Click(game, "joinButton", () => Menu<OwnFactionMenu>("UI_OwnFactionMenu").GetComponentsInChildren<MemberFactionView>().Length == 3));
                Assert.Equal(wolves, (string) Me(game).User["clanId"]);
                Assert.Equal(wolves, game.Project<UserModel>("localplayer").clanId);

                game.Restart();
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_NewOfferMenu"), 1200));
                Assert.NotNull(game.Project<Zaltanix.Core.Game.Base.Warehouses.IWarehouse<Zaltanix.Frameworks.Clans.Model.IClan>>().Find(wolves));
                GameHost.Click("closeButton");
                Assert.True(Click(game, "clanButton", () => Menu<OwnFactionMenu>("UI_OwnFactionMenu").GetComponentsInChildren<MemberFactionView>().Length == 3));

                GameHost.Click("abandonButton");
                Assert.True(Click(game, "AcceptButton", () => (string) Me(game).User["clanId"] == "none" && game.Project<UserModel>("localplayer").clanId == "none"));
                Assert.True(Menu<MainMenu>("UI_MainMenu").IsVisible);
            }
        }

        [Fact]
        public void ALeaderCreatesAClanWithItsShieldAndColourAndKicksAMember()
        {
            using (TestGame game = new TestGame())
            {
                SetNick(game, "Rider");
                GameHost.Click("createFactionButton");
                CreateFactionMenu create = Menu<CreateFactionMenu>("UI_CreateFactionMenu");
                GameHost.Drag(440f, 360f, 440f, 560f);
                GameHost.Drag(840f, 360f, 840f, 460f);
                UnityEngine.EventSystems.PointerInput.Click(create.GetComponentsInChildren<Toggle>()[1].gameObject);
                GameHost.Type("nameInputText", "Rangers");
                Assert.True(Click(game, "createButton", () => Menu<OwnFactionMenu>("UI_OwnFactionMenu").GetComponentsInChildren<MemberFactionView>().Length == 1));

                Newtonsoft.Json.Linq.JObject visuals = (Newtonsoft.Json.Linq.JObject) Me(game).User["clanVisuals"];
                Assert.Equal("ShieldBase2", (string) visuals["ShieldBase"]);
                Assert.Equal("ShieldInsignia1", (string) visuals["ShieldInsignia"]);
                Assert.Equal("#" + ColorUtility.ToHtmlStringRGBA(new Color(0.11f, 0.25f, 0.55f)), (string) visuals["ColorShield"]);
                string clanId = (string) Me(game).User["clanId"];
                string session = (string) Newtonsoft.Json.Linq.JObject.Parse(GameHost.Server.Handle("/User/Register", new System.Collections.Generic.Dictionary<string, string> {["version"] = "1.0.0", ["device"] = "friend"}))["session"];
                GameHost.Server.Handle("/Clan/Join", new System.Collections.Generic.Dictionary<string, string> {["session"] = session, ["clanId"] = clanId});

                GameHost.Click("closeButton");
                Assert.True(Click(game, "clanButton", () => Menu<OwnFactionMenu>("UI_OwnFactionMenu").GetComponentsInChildren<MemberFactionView>().Length == 2));
                MemberFactionView friend = Menu<OwnFactionMenu>("UI_OwnFactionMenu").GetComponentsInChildren<MemberFactionView>().First(m => m.Model.Id != Me(game).IdUser);
                UnityEngine.EventSystems.PointerInput.Click(friend.gameObject);
                GameHost.Click("kickButton");
                Assert.True(Click(game, "AcceptButton", () => Menu<OwnFactionMenu>("UI_OwnFactionMenu").GetComponentsInChildren<MemberFactionView>().Length == 1));
                Assert.Equal("none", (string) GameHost.Server.Players.First(p => p.Device == "friend").User["clanId"]);
            }
        }

        [Fact]
        public void RefusedNicksAndClanRequestsReachTheirErrorPaths()
        {
            using (TestGame game = new TestGame())
            {
                NicknameMenu popup = Menu<NicknameMenu>("UI_Nickname_Popup");
                SetNick(game, "Zed");
                Assert.True(popup.errorLabel.gameObject.activeSelf);
                popup.errorLabel.gameObject.SetActive(false);
                GameHost.Type("inputField", "hunter");
                Assert.True(Click(game, "acceptButton", () => popup.errorLabel.gameObject.activeSelf && popup.IsVisible));
                Assert.Equal("guest", (string) Me(game).User["nick"]);
                GameHost.Type("inputField", "Rider");
                Assert.True(Click(game, "acceptButton", () => Menu<FactionsMenu>("UI_Factions").IsVisible));

                GameHost.Click("createFactionButton");
                GameHost.Type("nameInputText", "wolves");
                Assert.True(Click(game, "createButton", () => game.Log.Contains("[Notification] UI_ERROR: ER_NameInUse")));
                GameHost.Click("closeButton");
                Search(game, "wolves");
                Assert.True(Click(game, "joinButton", () => Menu<OwnFactionMenu>("UI_OwnFactionMenu").IsVisible));
                GameHost.Click("abandonButton");
                Assert.True(Click(game, "AcceptButton", () => Menu<MainMenu>("UI_MainMenu").IsVisible && (string) Me(game).User["clanId"] == "none"));
                Assert.True(Click(game, "clanButton", () => Menu<FactionsMenu>("UI_Factions").GetComponentsInChildren<FactionJoinView>().Length == 2));
                Search(game, "wolves");
                Assert.True(Click(game, "joinButton", () => game.Log.Contains("[Notification] UI_ERROR: ER_InCooldownToLeave")));
                Assert.InRange(game.Project<Zaltanix.Frameworks.Clans.Systems.ClanSystem>().CalculateRemainigTimeToJoin(), 1, 24 * 3600);
                Assert.Equal("none", (string) Me(game).User["clanId"]);
            }
        }

        // Another player's chat client, as the Photon stand-in holds it.
        private class OtherPlayer : IChatClientListener
        {
            public readonly System.Collections.Generic.List<string> Received = new System.Collections.Generic.List<string>();
            public readonly ChatClient Client;

            public OtherPlayer(TestGame game, string nick, string channel)
            {
                ChatSettings settings = game.Project<ChatSettings>();
                Client = new ChatClient(this);
                Client.Connect(settings.AppId, settings.AppVersion, new AuthenticationValues(nick));
                Client.Service();
                Client.Subscribe(new[] {channel}, 0);
            }

            public bool Got(string text)
            {
                Client.Service();
                return Received.Any(m => m.Contains(text));
            }

            public void Say(string channel, string text, string sender = null)
            {
                Client.PublishMessage(channel, Newtonsoft.Json.JsonConvert.SerializeObject(new Zaltanix.Zombies.Model.Chat.ChatMessage {SenderId = sender ?? Client.UserId, MessageText = text, ClanId = string.Empty}));
            }

            public void OnGetMessages(string channelName, string[] senders, object[] messages)
            {
                Received.AddRange(messages.Select(m => channelName + ":" + m));
            }

            public void OnConnected() { }
            public void OnDisconnected() { }
            public void OnPrivateMessage(string sender, object message, string channelName) { }
            public void OnSubscribed(string[] channels, bool[] results) { }
            public void OnUnsubscribed(string[] channels) { }
        }

        private static bool Shows(string text)
        {
            return Menu<ChatMenu>("UI_ChatMenu").GetComponentsInChildren<ChatMessageView>().Any(v => v.messageLabel.text == text);
        }

        [Fact]
        public void AChatMessageReachesTheRegionAndAnotherPlayersReplyIsShown()
        {
            using (TestGame game = new TestGame())
            {
                string region = game.Project<ChatController>().chatRegion;
                Assert.Equal(Zaltanix.Core.Game.Utils.LanguageUtil.GetDeviceLanguage().ToString(), region);
                OtherPlayer hunter = new OtherPlayer(game, "Hunter", region);
                GameHost.Click("closeButton");
                Assert.True(GameHost.Click("chatButton"));
                Assert.True(GameHost.Type("ChatInput", "Anyone near the mall?"));
                Assert.True(Shows("Anyone near the mall?"));
                Assert.True(game.RunUntil(() => hunter.Got("Anyone near the mall?")));

                hunter.Say(region, "On my way");
                Assert.True(game.RunUntil(() => Shows("On my way")));

                // A message whose text names another sender shows who sent it.
                hunter.Say(region, "Crow here", "Crow");
                Assert.True(game.RunUntil(() => Shows("Crow here")));
                Assert.Equal("Hunter", Menu<ChatMenu>("UI_ChatMenu").GetComponentsInChildren<ChatMessageView>().First(v => v.messageLabel.text == "Crow here").userNameLabel.text);
                hunter.Client.Disconnect();
            }
        }

        [Fact]
        public void TheClanTabNeedsAClanAndReachesOnlyItsMembersAndOnlyAnOnlinePlayerAnswersAlive()
        {
            using (TestGame game = new TestGame())
            {
                SetNick(game, "Rider");
                GameHost.Click("closeButton");
                Assert.True(GameHost.Click("chatButton"));
                Assert.True(Click(game, "tabFaction", () => game.Log.Contains("[Notification] ER_NotInClan: ER_NotInClan")));
                Assert.Equal(ChatMenu.EChatMenuMode.REGION, Menu<ChatMenu>("UI_ChatMenu").ChatMenuMode);
                GameHost.Click("closeButton");

                Assert.True(Click(game, "clanButton", () => Menu<FactionsMenu>("UI_Factions").GetComponentsInChildren<FactionJoinView>().Length == 2));
                Search(game, "wolves");
                Assert.True(Click(game, "joinButton", () => Menu<OwnFactionMenu>("UI_OwnFactionMenu").IsVisible));
                string clanChannel = game.Project<ChatSettings>().ClanChannelSuffix + game.Project<UserModel>("localplayer").clanId;
                OtherPlayer maggie = new OtherPlayer(game, "Maggie", clanChannel);
                OtherPlayer crow = new OtherPlayer(game, "Crow", game.Project<ChatController>().chatRegion);
                GameHost.Click("closeButton");
                Assert.True(GameHost.Click("chatButton"));
                Assert.True(GameHost.Click("tabFaction"));
                Assert.True(GameHost.Type("ChatInput", "Wolves, gather"));
                Assert.True(game.RunUntil(() => maggie.Got(clanChannel + ":") && maggie.Got("Wolves, gather")));
                Assert.False(crow.Got("Wolves, gather"));
                maggie.Client.Disconnect();
                crow.Client.Disconnect();

                // Two checks at once: the answer to one leaves the other's timeout running.
                string alive = null, hunter = null;
                game.Project<ChatIsConnected.Factory>().Create().IsUserConnected(GameHost.Server.Players.First(p => p.Nick == "Hunter").IdUser, 1f, () => hunter = "alive", () => hunter = "timeout");
                game.Project<ChatIsConnected.Factory>().Create().IsUserConnected(Me(game).IdUser, 1f, () => alive = "alive", () => alive = "timeout");
                Assert.True(game.RunUntil(() => alive != null && hunter != null, 120));
                Assert.Equal("alive", alive);
                Assert.Equal("timeout", hunter);
            }
        }

        // The seeded world's raid (Hunter's) and raids recorded by the server as its battles record them, then the game restarted to load them and the combat log opened.
        // The main menu's ranking button: the global ranking from /Ranking/Get (the seeded players ordered by their score, the player at his position) and the running season.
        [Fact]
        public void TheGlobalRankingShowsThePlayersByScoreAndTheRunningSeason()
        {
            using (TestGame game = new TestGame())
            {
                GameServer.SocialCommands.SeedWorld(GameHost.Server);
                GameHost.Click("closeButton");
                Assert.True(GameHost.Click("rankingButton"));
                Assert.True(game.RunUntil(() => Object.FindObjectsOfType<Zaltanix.Zombies.Views.Ranking.PlayerRankingView>().Length > 1));
                var ranking = game.Scene<Zaltanix.Zombies.Controllers.Ranking.RankingController>().GetRanking("GLOBAL");
                int[] scores = GameHost.Server.Players.Select(p => p.GetResource("elo")).OrderByDescending(elo => elo).ToArray();
                Assert.Equal(scores, ranking.ranking.Select(item => item.ranking_score));
                Assert.Equal(scores.Count(elo => elo > Me(game).GetResource("elo")) + 1, ranking.position);
                Assert.True(Menu<RankingMenu>("UI_RankingMenu").IsVisible);
                SeasonWidget season = Menu<SeasonWidget>("seasonWidget");
                Assert.True(game.Project<Zaltanix.Core.Game.Base.System.SeasonSystem>().HasStarted(season.Model.Id));
                Assert.Contains(season.GetComponentsInChildren<TMPro.TextMeshProUGUI>(), label => label.name == "timeLeftLabel" && label.gameObject.activeInHierarchy && label.text.Length > 0);
            }
        }

        private static CombatLogMenu OpenCombatLog(TestGame game, System.Action<GameServer.Player> before, params string[] raiders)
        {
            GameServer.SocialCommands.SeedWorld(GameHost.Server);
            foreach (string raider in raiders)
            {
                GameServer.Player other = GameHost.Server.Players.First(p => p.Nick == raider.TrimStart('!'));
                bool attack = raider.StartsWith("!");
                GameServer.SocialCommands.RecordBattle(GameHost.Server, attack ? Me(game) : other, attack ? other : Me(game), "pvp", raider != "Crow", 12,
                    new System.Collections.Generic.Dictionary<string, int> {{"money", 40}}, new System.Collections.Generic.Dictionary<string, int>());
            }
            before(Me(game));
            game.Restart();
            Assert.True(game.RunUntil(() => game.Log.Count(l => l == "Kernel: TaskShowOfferMenu") == 2, 1200));
            GameHost.Frames(60);
            GameHost.Click("closeButton");
            Assert.True(Click(game, "battleLogButton", () => Menu<CombatLogMenu>("UI_CombatLogMenu").IsVisible));
            return Menu<CombatLogMenu>("UI_CombatLogMenu");
        }

        [Fact]
        public void ARaidShowsInTheDefenseLogAndItsRevengeEntersTheBattleScene()
        {
            using (TestGame game = new TestGame())
            {
                CombatLogEntryView entry = OpenCombatLog(game, me => { }).GetComponentsInChildren<CombatLogEntryView>().Single();
                Assert.Equal("Hunter", entry.Model.OpponentNick);

                Assert.True(Click(game, "revengeButton", () => GameHost.Kernel.CurrentScene.id == 2 && GameHost.Kernel.IsIdle));
                Zaltanix.Zombies.Model.Combat.Battle battle = game.Project<Zaltanix.Zombies.Model.Combat.Battle>();
                Assert.Equal(entry.Model.Id, battle.revengeCombatLogID);
                Assert.Equal(GameHost.Server.Players.First(p => p.Nick == "Hunter").IdUser, battle.opponentId);
            }
        }

        [Fact]
        public void TheLogTabsFilterAttacksFromDefensesAndRevengeNeedsAnOpenRevengeAndSupplies()
        {
            using (TestGame game = new TestGame())
            {
                CombatLogMenu log = OpenCombatLog(game, me => me.SetResource("supplies", 0), "Crow", "!Maggie");
                CombatLogEntryView[] defenses = log.GetComponentsInChildren<CombatLogEntryView>();
                Assert.Equal(new[] {"Crow", "Hunter"}, defenses.Select(e => e.Model.OpponentNick).OrderBy(n => n));
                Assert.False(defenses.First(e => e.Model.OpponentNick == "Crow").GetComponentsInChildren<Button>().First(b => b.name == "revengeButton").interactable);
                UnityEngine.EventSystems.PointerInput.Click(defenses.First(e => e.Model.OpponentNick == "Hunter").GetComponentsInChildren<Button>().First(b => b.name == "revengeButton").gameObject);
                Assert.True(game.RunUntil(() => game.Log.Any(l => l.Contains("UI_NOT_ENOUGH_SUPPLIES"))));
                Assert.Equal(1, GameHost.Kernel.CurrentScene.id);

                Assert.True(Click(game, "attackTab", () => log.GetComponentsInChildren<CombatLogEntryView>().Length == 1));
                Assert.Equal("Maggie", log.GetComponentInChildren<CombatLogEntryView>().Model.OpponentNick);
            }
        }
    }
}
