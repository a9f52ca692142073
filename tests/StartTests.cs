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
    }
}
