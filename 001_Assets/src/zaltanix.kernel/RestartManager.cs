using UnityEngine;
using Zenject;

namespace zaltanix.kernel
{
    public class RestartManager : MonoBehaviour
    {
        #region Inspector

        public int restartSceneId;
        public int inactivitySceneId;
        public float maxInactivitySeconds = 600f;

        #endregion

        [Inject] private Kernel _kernel;

        public bool isInactivityCheckDisabled;

        private float _pausedAt = -1f;

        public void Restart()
        {
            EnterAndContinue(restartSceneId);
        }

        private void EnterAndContinue(int sceneId)
        {
            _kernel.EnterScene(sceneId, () => _kernel.EnterScene(_kernel.settings.firstSceneId));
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
