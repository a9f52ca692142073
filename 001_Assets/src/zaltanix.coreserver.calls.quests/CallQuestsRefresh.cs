using zaltanix.corebase;
using Zenject;

namespace zaltanix.coreserver.calls.quests
{
    public class CallQuestsRefresh : CallBase
    {
        public class Factory : CallCreator<CallQuestsRefresh>
        {
        }

        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Quests/Refresh";
        }
    }
}
