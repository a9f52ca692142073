using System.Collections.Generic;
using System.Linq;
using zaltanix.game.remotepush;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Host;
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

                List<string> ran = log.Where(line => line.StartsWith("Kernel: Task")).Select(line => line.Substring("Kernel: ".Length)).ToList();
                Assert.Equal(Scenes.BootTasks.Where(ran.Contains), ran);
                Assert.Contains("TaskSetupGraphics", ran);
                Assert.Equal(60, Application.targetFrameRate);
                Assert.Single(tokenRequests);
                Assert.Equal(1, GameHost.Kernel.CurrentScene.id);
                Assert.Contains("Kernel: scene 1 City ready", log);
            }
            finally
            {
                Application.logMessageReceived -= record;
            }
        }
    }
}
