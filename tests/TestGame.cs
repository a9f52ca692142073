using System;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Zombies.Host;
using UnityEngine;
using Xunit;
using Zenject;

namespace Zaltanix.Zombies.Tests
{
    // The game as the start runs it: booted, logged in against the server stand-in and idle in the city.
    public sealed class TestGame : IDisposable
    {
        public readonly List<string> Log = new List<string>();

        public TestGame()
        {
            Application.logMessageReceived += Record;
            GameHost.Start();
            Assert.True(GameHost.RunUntilIdle(1200));
        }

        private void Record(string message, string stack, LogType type)
        {
            Log.Add(message);
        }

        public T Project<T>(string id = null)
        {
            return ProjectContext.Instance.Container.Resolve<T>(id);
        }

        public T Scene<T>(string id = null)
        {
            return UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<T>(id);
        }

        public T Find<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
        }

        // Runs frames until the condition holds; false if it still doesn't after maxFrames.
        public bool RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                GameHost.Frames(1);
            }
            return condition();
        }

        // The game's own restart (RestartManager): its confirmation popup accepted, it boots again, logs in and runs the city to idle.
        public void Restart()
        {
            Find<zaltanix.kernel.RestartManager>().Restart();
            AcceptRestart();
        }

        public void AcceptRestart()
        {
            Assert.True(RunUntil(() => GameHost.VisibleMenus().Contains("UI_ConfirmationPopup"), 1200));
            Assert.True(GameHost.Click("AcceptButton"));
            Assert.True(GameHost.RunUntilIdle(1200));
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Record;
        }
    }
}
