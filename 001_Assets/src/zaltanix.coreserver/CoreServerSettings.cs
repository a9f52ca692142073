using System;

namespace zaltanix.coreserver
{
    [Serializable]
    public class CoreServerSettings
    {
        public string serverUrl = "http://localhost:8080/";
        public string session = string.Empty;
        public bool AvoidSocialLinking;
    }
}
