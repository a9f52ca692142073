using System;
using UnityEngine;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Messaging;
using Zenject;

namespace zaltanix.coreserver.controllers
{
    public class ServerTimeController : ITimeProvider
    {
        public class SecondElapsedEvent : IMessageBusEvent
        {
            public int Time;
        }

        private class Ticker : MonoBehaviour
        {
            public ServerTimeController controller;

            private void Update()
            {
                controller.Tick();
            }
        }

        [Inject] private IMessageBus _messageBus;

        private int _syncedTimestamp = (int) DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        private float _syncedAt = UnityEngine.Time.realtimeSinceStartup;
        private int _lastSecond;

        public int Time
        {
            get { return GetServerTimestamp(); }
        }

        [Inject]
        private void OnInject()
        {
            GameObject ticker = new GameObject("ServerTimeController");
            UnityEngine.Object.DontDestroyOnLoad(ticker);
            ticker.AddComponent<Ticker>().controller = this;
            _lastSecond = GetServerTimestamp();
        }

        public int GetServerTimestamp()
        {
            return _syncedTimestamp + Mathf.FloorToInt(UnityEngine.Time.realtimeSinceStartup - _syncedAt);
        }

        public DateTime GetServerTime()
        {
            return DateTimeOffset.FromUnixTimeSeconds(GetServerTimestamp()).UtcDateTime;
        }

        public void SetServerTimestamp(int timestamp)
        {
            _syncedTimestamp = timestamp;
            _syncedAt = UnityEngine.Time.realtimeSinceStartup;
        }

        private void Tick()
        {
            int now = GetServerTimestamp();
            if (now != _lastSecond)
            {
                _lastSecond = now;
                _messageBus.Notify(new SecondElapsedEvent {Time = now});
            }
        }
    }
}
