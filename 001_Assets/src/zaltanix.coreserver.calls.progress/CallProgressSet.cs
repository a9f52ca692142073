using Newtonsoft.Json;
using zaltanix.corebase;
using Zenject;

namespace zaltanix.coreserver.calls.progress
{
    public class CallProgressSet : CallBase
    {
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        [JsonIgnore]
        public string chapter
        {
            set { AddParameter("chapter", value); }
        }

        [JsonIgnore]
        public int currentLevel
        {
            set { AddParameter("currentLevel", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Progress/Set";
        }
    }
}
