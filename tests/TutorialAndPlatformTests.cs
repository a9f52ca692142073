using System.Linq;
using Newtonsoft.Json.Linq;
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.UI;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    public class TutorialAndPlatformTests
    {
        private static int ServerProgress(string id)
        {
            return (int?) GameHost.Server.Players.First().DynamicData["progress"]?[id]?["currentLevel"] ?? -1;
        }

        // A player whose guided tutorial the server holds as not done and whose tutorial arena is at its start: the game restarts (boot, login, the city)
        // and plays it.
        private static TestGame NewPlayer()
        {
            TestGame game = new TestGame();
            GameHost.Server.Players.First().User["tutorialFinishTime"] = -1;
            GameHost.Server.Players.First().DynamicData["progress"]["TUTORIAL"]["currentLevel"] = 0;
            game.Restart();
            return game;
        }

        [Fact]
        public void ANewPlayerPlaysTheMainTutorialFromTheBattleToItsCompletionOnTheServer()
        {
            using (TestGame game = NewPlayer())
            {
                TutorialController tutorial = game.Scene<TutorialController>("tutorial_MAIN");
                Assert.Equal("Intro", tutorial.fsm.ActiveStateName);
                Assert.True(game.Project<Model.User.UserModel>("localplayer").isTutorialRunning);

                GameHost.Tap(0f, 0f);
                Assert.Equal("Battle", tutorial.fsm.ActiveStateName);
                Assert.Contains(tutorial.baseCampController.View.Model.Characters, c => c.Role == CharacterStaticModel.ERole.Zombie);
                GameHost.Tap(0f, 0f);
                Assert.DoesNotContain(tutorial.baseCampController.View.Model.Characters, c => c.Role == CharacterStaticModel.ERole.Zombie);
                Assert.True(game.RunUntil(() => ServerProgress("tutorial_MAIN") == 1));

                GameHost.Tap(0f, 0f);
                Assert.Equal("Build", tutorial.fsm.ActiveStateName);
                GameHost.Click("buildButton");
                GameHost.Tap(0f, 0f);
                GameHost.Tap(0f, 0f);
                Assert.True(game.RunUntil(() => (int) GameHost.Server.Players.First().User["tutorialFinishTime"] > 0));
                Assert.Equal(TutorialController.COMPLETED_PROGRESS_LEVEL, ServerProgress("tutorial_MAIN"));
                Assert.False(tutorial.IsRunning);
                Assert.Contains("[GameAnalytics] design Tutorial:Completed:MAIN 0", game.Log);
                Assert.Equal(1, ServerProgress("TUTORIAL"));
                Assert.DoesNotContain("UI_NewOfferMenu", GameHost.VisibleMenus());

                game.Restart();
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_NewOfferMenu")));
            }
        }

        [Fact]
        public void TheTutorialFiltersTouchesAndResumesAtTheFirstStepNotDone()
        {
            using (TestGame game = NewPlayer())
            {
                TutorialController tutorial = game.Scene<TutorialController>("tutorial_MAIN");
                GameHost.Tap(0f, 0f);
                GameHost.Tap(0f, 0f);
                GameHost.Tap(0f, 0f);
                GameHost.Click("welcomeSaleButton");
                GameHost.Tap(0f, 0f);
                Assert.Equal("Build", tutorial.fsm.ActiveStateName);
                Assert.True(game.RunUntil(() => ServerProgress("tutorial_MAIN") == 1));

                TutorialController pvp = game.Scene<TutorialController>("tutorial_PVP");
                game.Scene<UIController>().TransitionTo(UIController.EState.Management);
                GameHost.Frames(5);
                Assert.False(pvp.IsRunning);
                Assert.Equal(-1, ServerProgress("tutorial_PVP"));

                // Resumed after a restart at its build step, over the city's first menus (the running horde event's menu and shop button wait for the tutorial's end).
                game.Restart();
                Assert.Equal("Build", game.Scene<TutorialController>("tutorial_MAIN").fsm.ActiveStateName);
                Assert.Single(game.Log, line => line == "[GameAnalytics] design Tutorial:MAIN:1 0");
                Assert.DoesNotContain("UI_HordeEventMainMenu", GameHost.VisibleMenus());
                Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Zaltanix.Zombies.UI.Menus.HordeEvent.HordeEventShopButton>(), button => button.gameObject.activeInHierarchy);
                Assert.True(GameHost.Click("buildButton"));
                GameHost.Tap(0f, 0f);
                GameHost.Tap(0f, 0f);
                Assert.True(game.RunUntil(() => game.Log.Contains("[GameAnalytics] design Tutorial:Completed:MAIN 0")));
            }
        }

        [Fact]
        public void ThePlayerRatesTheGameInTheStoreAndTurnsMusicAndEffectsOffInTheSettings()
        {
            using (TestGame game = new TestGame())
            {
                Zaltanix.Core.Game.Audio.AudioSystem audio = game.Project<Zaltanix.Core.Game.Audio.AudioSystem>();
                GameHost.Click("closeButton");
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_RatePopup")));
                GameHost.Click("yesButton");
                Assert.Equal("https://play.google.com/store/apps/details?id=com.zaltanix.zombies", UnityEngine.Application.lastOpenedUrl);
                Assert.DoesNotContain("UI_RatePopup", GameHost.VisibleMenus());

                Assert.True(GameHost.Click("settingsButton"));
                GameHost.Click("musicToggle/button");
                Assert.Equal(0f, audio.GetVolume(Zaltanix.Core.Game.Audio.AudioSystem.ECategory.BGM));
                Assert.Equal(1f, audio.GetVolume(Zaltanix.Core.Game.Audio.AudioSystem.ECategory.EFFECTS));
                GameHost.Click("effectsToggle/button");
                Assert.Equal(0f, audio.GetVolume(Zaltanix.Core.Game.Audio.AudioSystem.ECategory.EFFECTS_EVENTS));
                GameHost.Click("musicToggle/button");
                Assert.Equal(1f, audio.GetVolume(Zaltanix.Core.Game.Audio.AudioSystem.ECategory.BGM_EVENTS));
                Assert.True(PlayerPrefsX.GetBool("MUSIC_ENABLED") && !PlayerPrefsX.GetBool("EFFECTS_ENABLED"));
            }
        }

        [Fact]
        public void SayingNoToTheRatePopupOpensNothingAndTheSavedSoundChoicesApplyAtTheNextStart()
        {
            using (TestGame game = new TestGame())
            {
                GameHost.Click("closeButton");
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_RatePopup")));
                string opened = UnityEngine.Application.lastOpenedUrl;
                GameHost.Click("noButton");
                Assert.DoesNotContain("UI_RatePopup", GameHost.VisibleMenus());
                Assert.Same(opened, UnityEngine.Application.lastOpenedUrl);

                PlayerPrefsX.SetBool("MUSIC_ENABLED", false);
                game.Restart();
                Assert.Equal(0f, game.Project<Zaltanix.Core.Game.Audio.AudioSystem>().GetVolume(Zaltanix.Core.Game.Audio.AudioSystem.ECategory.BGM));
                Assert.Equal(1f, game.Project<Zaltanix.Core.Game.Audio.AudioSystem>().GetVolume(Zaltanix.Core.Game.Audio.AudioSystem.ECategory.EFFECTS));
            }
        }

        [Fact]
        public void LeavingTheGameSchedulesItsLocalNotificationsAndComingBackCancelsThem()
        {
            using (TestGame game = new TestGame())
            {
                GameHost.Pause(60f);
                string[] scheduled = game.Log.Where(line => line.StartsWith("[Notifications] zombies_default #")).ToArray();
                Assert.Single(scheduled, line => line.EndsWith("Zombies - NA_MAX_JUNKYARD_NOTIFICATION_TITLE"));
                Assert.Single(scheduled, line => line.EndsWith("Zombies - HE_NOTIFICATION_ONE_HOUR_TO_FINISH_TITLE"));
                int id = int.Parse(scheduled[0].Split('#', ' ')[3]);
                Assert.Equal(Unity.Notifications.Android.NotificationStatus.Unknown, Unity.Notifications.Android.AndroidNotificationCenter.CheckScheduledNotificationStatus(id));
            }
        }

        [Fact]
        public void ASignedInPlayerLinksTheAccountFromTheSettingsAndReportsLevelAchievements()
        {
            GooglePlayGames.PlayGamesPlatform.Instance.DeviceAccountId = "g-rider";
            try
            {
                using (TestGame game = new TestGame())
                {
                    GameHost.Click("closeButton");
                    GameHost.Click("noButton");
                    GameHost.Click("settingsButton");
                    GameHost.Click("socialButton/connectedToggle/button");
                    Assert.True(game.RunUntil(() => game.Log.Contains("User Linked")));
                    Assert.True(game.Project<Model.User.UserModel>("localplayer").IsUserModelLinked);
                    Assert.Equal("g-rider", (string) GameHost.Server.Players.First().User["social_network_data"]["GooglePlay"]["id"]);
                    Model.Characters.Character leader = (Model.Characters.Character) game.Project<Core.Game.Base.Warehouses.IWarehouse<zaltanix.core.model.character.Character>>().Find("MAIN_PLAYER-1");
                    leader.Data.rxLevel.Value = 4;
                    Assert.Contains("[PlayGames] g-rider reports achievement YOUR_ANDROID_ACHIEVEMENT_ID_LEVEL_5 at 100%", game.Log);
                    Assert.DoesNotContain(game.Log, line => line.Contains("ACHIEVEMENT_ID_LEVEL_8"));
                }
            }
            finally
            {
                GooglePlayGames.PlayGamesPlatform.Instance.DeviceAccountId = null;
                GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
            }
        }
    }
}
