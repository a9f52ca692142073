using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    public static class LanguageUtil
    {
        public static SystemLanguage GetDeviceLanguage()
        {
            return Application.systemLanguage;
        }
    }
}
