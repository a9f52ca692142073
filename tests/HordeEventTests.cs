using System.Linq;
using Zaltanix.Zombies.Controllers.Events;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus.HordeEvent;
using Zaltanix.Zombies.Views.Characters;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    public class HordeEventTests
    {
        private static GameServer.Player Player
        {
            get { return GameHost.Server.Players.Single(); }
        }

        // From the first screen: the offer closed, the base camp menu's horde event widget.
        private static void OpenEvent()
        {
            Assert.True(GameHost.Click("closeButton"));
            Assert.True(GameHost.Click("hordeEventWidget"));
        }

        // Play, the guest's nickname asked first, then the event's scene until its first wave.
        private static void Play(TestGame game)
        {
            OpenEvent();
            Assert.True(GameHost.Click("playButton"));
            Assert.True(GameHost.Type("inputField", "Rider"));
            Assert.True(GameHost.Click("acceptButton"));
            Assert.True(game.RunUntil(() => game.Log.Contains("Wave 1 started"), 900));
        }

        [Fact]
        public void TheHordeEventWidgetOpensTheEventMenu()
        {
            using (TestGame game = new TestGame())
            {
                OpenEvent();

                Assert.Contains("UI_HordeEventMainMenu", GameHost.VisibleMenus());
                Assert.Equal(UIController.EState.HordeEvent, game.Scene<UIController>().CurrentState);
                Assert.Contains("[GameAnalytics] design HordeEvent:UI:Menu:Show 0", game.Log);
            }
        }

        // The wave's zombies walk in from both ends of the arena to the squad, which fights them until the first one's score reaches the level's.
        private static HordeEventController FirstKill(TestGame game)
        {
            HordeEventController controller = game.Scene<HordeEventController>();
            Assert.True(game.RunUntil(() => controller.LevelScore.Value > 0, 1200));
            return controller;
        }

        [Fact]
        public void PlayingPaysTheEntryEntersTheEventSceneAndScoresTheKills()
        {
            using (TestGame game = new TestGame())
            {
                int supplies = Player.GetResource("supplies");

                Play(game);

                Assert.Equal(3, GameHost.Kernel.CurrentScene.id);
                Assert.Equal(supplies - 100, Player.GetResource("supplies"));
                Assert.Equal(supplies - 100, game.Project<zaltanix.corebase.user.UserController>().GetResourceAmount("supplies"));
                CharacterView[] views = UnityEngine.Object.FindObjectsOfType<CharacterView>();
                Assert.Equal(3, game.Scene<HordeEventController>().Squad.Characters.Count(c => c != null));
                CharacterView zombie = views.First(v => v.Model.Id == "HORDE_1_LEVEL_1_WAVE_1_0");
                float start = zombie.transform.position.x;

                HordeEventController controller = FirstKill(game);

                Assert.Equal(10, controller.LevelScore.Value);
                Assert.Contains(views, v => v.Model.Id.StartsWith("HORDE_1_LEVEL_1_WAVE_1") && !v.Health.IsAlive);
                Assert.True(zombie.transform.position.x > start + 5f);
                Assert.True(controller.IsPlayingLevel);
            }
        }

        // A squad of the Sheriff alone (the squad system's update on the server, loaded by a restart) is outlasted by the first level's zombies: he dies, the level ends lost,
        // its score goes to the server and the end menu shows.
        [Fact]
        public void ALevelWhoseSquadDiesEndsLostWithItsScoreSent()
        {
            using (TestGame game = new TestGame())
            {
                game.Project<Zaltanix.Zombies.Systems.SquadSystem>().UpdateSquad("1", new[] {"Sheriff-1"});
                Assert.True(game.RunUntil(() => Player.DynamicData["squads"]["1"]["characterIds"].Count() == 1));
                game.Restart();
                Play(game);

                Assert.True(game.RunUntil(() => game.Log.Any(l => l.StartsWith("Horde event HORDE_1 level submitted")), 3000));
                Assert.Contains("UI_HordeEventEndMenu", GameHost.VisibleMenus());
                Assert.Contains("Horde event: Sheriff-1 died", game.Log);
                Assert.Contains("Level HORDE_1_LEVEL_1 finished. Victory: False", game.Log);
                Assert.Contains(game.Log, line => line.StartsWith("Server /ZombiesEvent/End") && line.Contains("completed=False"));
                Assert.Equal(0, (int) Player.DynamicData["hordeEvents"]["HORDE_1"]["currentLevel"]);
                Assert.Equal((int) Player.DynamicData["hordeEvents"]["HORDE_1"]["score"], game.Project<HordeEventSystem>().AvailableEvents.First().Score);
            }
        }

        // Surrender from the gameplay menu: the level ends, the end menu shows and its continue button goes back to the city.
        private static void Surrender(TestGame game)
        {
            Assert.True(GameHost.Click("UI_HordeEventGameplayMenu/closeButton"));
            Assert.True(GameHost.Click("AcceptButton"));
            Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_HordeEventEndMenu")));
        }

        // A level played to its first kill and surrendered, then back in the city with its score.
        private static void ScoreAndComeBack(TestGame game)
        {
            Play(game);
            FirstKill(game);
            Surrender(game);
            Assert.True(GameHost.Click("continueButton"));
            Assert.True(game.RunUntil(() => GameHost.Kernel.CurrentScene.id == 1 && GameHost.RunUntilIdle(600), 900));
        }

        [Fact]
        public void SurrenderingSubmitsTheScoreAndContinueGoesBackToTheCity()
        {
            using (TestGame game = new TestGame())
            {
                Play(game);
                FirstKill(game);

                Surrender(game);
                Assert.True(game.RunUntil(() => game.Log.Any(l => l.StartsWith("Horde event HORDE_1 level submitted"))));
                Assert.True(GameHost.Click("continueButton"));

                Assert.True(game.RunUntil(() => GameHost.Kernel.CurrentScene.id == 1 && GameHost.RunUntilIdle(600), 900));
                Assert.Equal(10, (int) Player.DynamicData["hordeEvents"]["HORDE_1"]["score"]);
                Assert.Equal(10, game.Project<HordeEventSystem>().AvailableEvents.First().Score);
                Assert.Contains("[GameAnalytics] design HordeEvent:Combat:Defeat:0 0", game.Log);
                Assert.True(GameHost.Click("closeButton"));
                Assert.Equal(UIController.EState.Management, game.Scene<UIController>().CurrentState);
                Assert.Contains("UI_MainMenu", GameHost.VisibleMenus());
            }
        }

        // The server takes a level's score only within what its waves can give, and only once per play (the token it started with).
        [Fact]
        public void AnImpossibleScoreAdoptsTheServersAndAPlayEndsOnce()
        {
            using (TestGame game = new TestGame())
            {
                Play(game);
                HordeEventSystem system = game.Project<HordeEventSystem>();
                HordeEventModel hordeEvent = system.AvailableEvents.First();
                hordeEvent.Data.score = 5;
                game.Scene<HordeEventController>().LevelScore.Value = 1000000;
                Surrender(game);
                Assert.True(game.RunUntil(() => hordeEvent.Score == 0));
                Assert.Equal(0, (int) Player.DynamicData["hordeEvents"]["HORDE_1"]["score"]);

                EHordeEventError error = EHordeEventError.None;
                system.FinishGameplay(hordeEvent, new HordeEventGameplayResultModel(hordeEvent, hordeEvent.Levels[0], 10, true), null, (e, score) => error = e);
                Assert.True(game.RunUntil(() => error != EHordeEventError.None));
                Assert.Equal(EHordeEventError.NotPlaying, error);
            }
        }

        [Fact]
        public void TheRewardsMenuShowsTheEventsTiers()
        {
            using (TestGame game = new TestGame())
            {
                OpenEvent();
                Assert.True(GameHost.Click("rewardsButton"));

                Assert.Contains("UI_HordeEventRewardMenu", GameHost.VisibleMenus());
                Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<HordeEventTierRewardWidget>().Length);
                Assert.Contains("[GameAnalytics] design HordeEvent:UI:RewardsMenu:Show 0", game.Log);
            }
        }

        [Fact]
        public void TheRankingListsThePlayersWithTheirScores()
        {
            using (TestGame game = new TestGame())
            {
                ScoreAndComeBack(game);
                OpenEvent();
                Assert.True(GameHost.Click("rankingButton"));
                Assert.True(game.RunUntil(() => game.Find<Zaltanix.Zombies.Views.Ranking.PlayerRankingView>() != null));

                Assert.Contains("UI_HordeEventRankingMenu", GameHost.VisibleMenus());
                Zaltanix.Zombies.Views.Ranking.PlayerRankingView row = game.Find<Zaltanix.Zombies.Views.Ranking.PlayerRankingView>();
                Assert.Equal("Rider", row.Model.nick);
                Assert.Equal((int) Player.DynamicData["hordeEvents"]["HORDE_1"]["score"], row.Model.ranking_score);
                Assert.Equal(10, row.Model.ranking_score);
            }
        }
    
        // The app sleeps past the end of the event and the season (their rewards then wait in the inbox) and restarts into the city, where the claim popup shows.
        private static void SleepPastTheEnd(TestGame game, string popup)
        {
            GameHost.Pause((int) GameHost.Server.StaticData["seasons"]["SEASON_1"]["end_date"] - GameHost.Server.Clock() + 60);
            game.AcceptRestart();
            Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains(popup), 1200));
        }

        // Both rewards wait in the inbox: the event's claim menu comes first, its prizes open; once they are left, the season's popup claims its own.
        [Fact]
        public void TheEventsAndThenTheSeasonsRewardsAreClaimedFromTheInboxWhenTheyHaveEnded()
        {
            using (TestGame game = new TestGame())
            {
                ScoreAndComeBack(game);
                int gems = Player.GetResource("gems");
                SleepPastTheEnd(game, "UI_HordeEventClaimRewardsMenu");
                Assert.True(GameHost.Click("claimButton"));

                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_GachaOpeningMenu")));
                Assert.NotEmpty(game.Find<Zaltanix.Zombies.UI.Menus.Gacha.GachaOpeningMenu>().Prizes);
                Assert.Null(Player.DynamicData["inbox"]["messages"]["EVENT-HORDE_1"]);
                Assert.True(Player.GetResource("gems") >= gems + 500);
                Assert.Equal(Player.GetResource("gems"), game.Project<zaltanix.corebase.user.UserController>().GetResourceAmount("gems"));
                int gold = Player.GetResource("gold");
                UnityEngine.GameObject exit = game.Find<Zaltanix.Zombies.UI.Menus.Gacha.GachaOpeningMenu>().transform.Find("exitButton").gameObject;
                Assert.True(game.RunUntil(() => exit.activeSelf || !GameHost.Click("backgroundButton")));
                Assert.True(GameHost.Click("exitButton"));

                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_ClaimSeasonRewardsPopup")));
                Assert.True(GameHost.Click("claimButton"));
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_GachaOpeningMenu")));
                Assert.Null(Player.DynamicData["inbox"]["messages"]["SEASON-SEASON_1"]);
                Assert.Equal(gold + 1000, Player.GetResource("gold"));
                Assert.Equal(gold + 1000, game.Project<zaltanix.corebase.user.UserController>().GetResourceAmount("gold"));
                Assert.Contains("[GameAnalytics] resource Source:gold:Seasons:Rewards " + (gold + 1000), game.Log);
            }
        }

        // A claim of a message the inbox doesn't hold, or holds no more, is refused and reaches the call's fail path.
        [Fact]
        public void AClaimOfAnUnknownOrClaimedMessageIsRefused()
        {
            using (TestGame game = new TestGame())
            {
                int[] codes = new int[3];
                foreach (int i in new[] {0, 1, 2})
                {
                    zaltanix.coreserver.calls.inbox.CallInBoxClaim call = game.Project<zaltanix.coreserver.calls.inbox.CallInBoxClaim.Factory>().Create();
                    call.MessageId = i == 0 ? "NO-SUCH-MESSAGE" : "WELCOME";
                    call.Call(reply => codes[i] = -1, reply => codes[i] = reply.errorCode);
                    Assert.True(game.RunUntil(() => codes[i] != 0));
                }

                Assert.True(codes[0] > 0);
                Assert.Equal(-1, codes[1]);
                Assert.Equal(codes[0], codes[2]);
                Assert.Null(Player.DynamicData["inbox"]["messages"]["WELCOME"]);
            }
        }

        // The event menu's store: the bonus box offer, its buy button and the confirmation.
        private static void BuyBonusBox()
        {
            Assert.True(GameHost.Click("hordeEventWidget"));
            Assert.True(GameHost.Click("storeButton"));
            Assert.True(GameHost.Click("buyBonusBoxButton"));
            Assert.True(GameHost.Click("AcceptButton"));
        }

        [Fact]
        public void TheEventsBonusBoxIsBoughtWithGemsAndOpens()
        {
            using (TestGame game = new TestGame())
            {
                Billing.Store.Pay("com.zaltanix.zombies.welcome_pack");
                Assert.True(GameHost.Click("payButton"));
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_GachaOpeningMenu")));
                UnityEngine.GameObject exit = game.Find<Zaltanix.Zombies.UI.Menus.Gacha.GachaOpeningMenu>().transform.Find("exitButton").gameObject;
                for (int i = 0; i < 20 && !exit.activeSelf; i++)
                {
                    GameHost.Click("backgroundButton");
                    GameHost.Frames(30);
                }
                Assert.True(GameHost.Click("exitButton"));
                int gems = Player.GetResource("gems");

                BuyBonusBox();

                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_GachaOpeningMenu")));
                Assert.Equal("HORDE_BOX", game.Find<Zaltanix.Zombies.UI.Menus.Gacha.GachaOpeningMenu>().GachaId);
                Assert.NotEmpty(game.Find<Zaltanix.Zombies.UI.Menus.Gacha.GachaOpeningMenu>().Prizes);
                Assert.Equal(gems - 200, Player.GetResource("gems"));
                Assert.Equal(gems - 200, game.Project<zaltanix.corebase.user.UserController>().GetResourceAmount("gems"));
                Assert.Contains("[GameAnalytics] design HordeEvent:Gachas:Purchased:HORDE_BOX 0", game.Log);
            }
        }

        // Without the box's gems the purchase stops at the client's resource check: the premium popup, no spin on the server.
        [Fact]
        public void TheBonusBoxIsNotBoughtWithoutItsGems()
        {
            using (TestGame game = new TestGame())
            {
                int gems = Player.GetResource("gems");
                Assert.True(GameHost.Click("closeButton"));

                BuyBonusBox();
                GameHost.Frames(30);

                Assert.Contains("UI_BuyPremiumPopup", GameHost.VisibleMenus());
                Assert.DoesNotContain("UI_GachaOpeningMenu", GameHost.VisibleMenus());
                Assert.Equal(gems, Player.GetResource("gems"));
                Assert.DoesNotContain(game.Log, line => line.Contains("Gacha/Spin"));
            }
        }
}
}
