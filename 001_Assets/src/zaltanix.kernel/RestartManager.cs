using zaltanix.corebase;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace zaltanix.kernel
{
    public class RestartManager : MonoBehaviour
    {
        #region Inspector

        public int bootSceneId;
        public int restartSceneId;
        public int inactivitySceneId;
        public float maxInactivitySeconds = 600f;

        #endregion

        [Inject] private Kernel _kernel;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        public bool isInactivityCheckDisabled;

        private float _pausedAt = -1f;

        public void Restart()
        {
            EnterAndContinue(restartSceneId);
        }

        private void EnterAndContinue(int sceneId)
        {
            _kernel.EnterScene(sceneId, () => _kernel.EnterScene(bootSceneId, () => _kernel.EnterScene(_kernel.settings.firstSceneId)));
        }

        private void Start()
        {
            _messageBus.SubscribeToGlobalBus<SyncErrorEvent>(OnSyncError);
        }

        private void OnSyncError(IMessageBusEvent eventData)
        {
            Restart();
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                _pausedAt = Time.realtimeSinceStartup;
                return;
            }
            bool tooLong = _pausedAt >= 0f && Time.realtimeSinceStartup - _pausedAt > maxInactivitySeconds;
            _pausedAt = -1f;
            if (tooLong && !isInactivityCheckDisabled)
            {
                EnterAndContinue(inactivitySceneId);
            }
        }
    }
}
