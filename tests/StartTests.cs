using System.Collections.Generic;
using System.Linq;
using zaltanix.game.remotepush;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.UI;
using UnityEngine;
using Xunit;
using Zenject;

namespace Zaltanix.Zombies.Tests
{
    public class StartTests
    {
        [Fact]
        public void BootTasksRunInOrderThenTheKernelEntersTheCity()
        {
            List<string> log = new List<string>();
            Application.LogCallback record = (message, stack, type) => log.Add(message);
            Application.logMessageReceived += record;
            try
            {
                GameHost.Start();
                List<IMessageBusEvent> tokenRequests = new List<IMessageBusEvent>();
                ProjectContext.Instance.Container.Resolve<IMessageBusGlobalSubscriber>().Subscribe<EventRequestToken>(tokenRequests.Add);

                Assert.True(GameHost.RunUntilIdle(600));

                int bootReady = log.IndexOf("Kernel: scene 0 Boot ready");
                List<string> ran = log.Take(bootReady).Where(line => line.StartsWith("Kernel: Task")).Select(line => line.Substring("Kernel: ".Length)).ToList();
                Assert.Equal(Scenes.BootTasks, ran);
                Assert.Contains(log, line => line.StartsWith("Login ok: id user"));
                Assert.Equal(60, Application.targetFrameRate);
                Assert.Single(tokenRequests);
                Assert.Equal(1, GameHost.Kernel.CurrentScene.id);
            }
            finally
            {
                Application.logMessageReceived -= record;
            }
        }

        // The city's tasks in their order to the offer, closed to the main screen, with no error logged.
        [Fact]
        public void TheCityRunsItsTasksToTheMainScreen()
        {
            List<string> errors = new List<string>();
            Application.LogCallback record = (message, stack, type) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(message); };
            Application.logMessageReceived += record;
            try
            {
                using (TestGame game = new TestGame())
                {
                    AssertMainScreen(game);
                    List<string> ran = game.Log.SkipWhile(line => line != "Kernel: entering scene 1 City").Where(line => line.StartsWith("Kernel: Task") && !line.EndsWith("UI_NewOfferMenu")).Select(line => line.Substring("Kernel: ".Length)).ToList();
                    Assert.Equal(Scenes.CityTasks.Select(task => task.Split('.').Last()), ran);
                    Assert.Empty(errors);
                }
            }
            finally
            {
                Application.logMessageReceived -= record;
            }
        }

        // Back after more than the inactivity limit, the inactivity scene's popup says so and its accept restarts the game (boot, login, the city) on the project
        // context it has: one chat client each, no error logged.
        [Fact]
        public void ComingBackAfterLongInactivityRestartsTheGameWithNoErrorLogged()
        {
            List<string> errors = new List<string>();
            Application.LogCallback record = (message, stack, type) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(message); };
            Application.logMessageReceived += record;
            try
            {
                using (TestGame game = new TestGame())
                {
                    int logged = game.Log.Count;
                    GameHost.Pause(game.Project<zaltanix.kernel.RestartManager>().maxInactivitySeconds + 60f);
                    Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_ConfirmationPopup"), 1200));
                    Assert.Contains(game.Find<UI.Menus.ConfirmationPopup>().GetComponentsInChildren<TMPro.TextMeshProUGUI>(), label => label.text == Language.Get("UI_INACTIVITY_ERROR", "UI"));
                    Assert.Equal(5, GameHost.Kernel.CurrentScene.id);
                    game.AcceptRestart();
                    GameHost.Frames(60);

                    Assert.Contains("Kernel: entering scene 0 Boot", game.Log.Skip(logged));
                    Assert.Equal(1, GameHost.Kernel.CurrentScene.id);
                    Assert.Single(Object.FindObjectsOfType<zaltanix.chat.PhotonChatController>());
                    Assert.Single(Object.FindObjectsOfType<zaltanix.core.game.chat.ChatController>());
                    Assert.Empty(errors);
                }
            }
            finally
            {
                Application.logMessageReceived -= record;
            }
        }

        // Typed at the start: a command without its numbers is answered with the commands, and the session goes on to quit.
        [Fact]
        public void ACommandTypedWithoutItsNumbersIsAnsweredAndTheSessionGoesOn()
        {
            System.IO.TextReader input = System.Console.In;
            System.IO.TextWriter output = System.Console.Out;
            System.IO.StringWriter printed = new System.IO.StringWriter();
            try
            {
                System.Console.SetIn(new System.IO.StringReader("wait\ntap 1 x\nquit\n"));
                System.Console.SetOut(printed);
                Assert.Equal(0, Program.Main(new string[0]));
            }
            finally
            {
                System.Console.SetIn(input);
                System.Console.SetOut(output);
            }
            Assert.Contains("Commands: frames N", printed.ToString());
        }

        private static void AssertMainScreen(TestGame game)
        {
            Assert.True(GameHost.Click("closeButton"));
            Assert.True(game.RunUntil(() => GameHost.Kernel.IsIdle));
            Assert.Equal(UIController.EState.Management, game.Scene<UIController>().CurrentState);
            Assert.Contains("UI_MainMenu", GameHost.VisibleMenus());
            Assert.Contains("UI_BaseCampMenu", GameHost.VisibleMenus());
        }
    }
}
