using UnityEngine;

namespace zaltanix.corebase
{
    public class GameSettings : ScriptableObject
    {
        #region Inspector
        public string APP_NAME;
        public string URL_GOOGLE_PLAY;
        public bool TUTORIAL_DISABLED;
        #endregion
    }
}
