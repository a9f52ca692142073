using System.Linq;
using Zaltanix.Zombies.Controllers.Events;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.UI;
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
                HordeEventController controller = game.Scene<HordeEventController>();
                Assert.Equal(3, controller.Squad.Characters.Count(c => c != null));
                CharacterView[] views = UnityEngine.Object.FindObjectsOfType<CharacterView>();
                CharacterView enemy = views.First(v => v.Model.Id == "HORDE_1_LEVEL_1_WAVE_1_0");
                enemy.Health.ApplyDamage(views.First(v => v.Model.Id.StartsWith("Sheriff")), enemy.Health.HealthPoints);

                Assert.True(game.RunUntil(() => controller.LevelScore.Value > 0));
                Assert.Equal(10, controller.LevelScore.Value);
            }
        }
    }
}
