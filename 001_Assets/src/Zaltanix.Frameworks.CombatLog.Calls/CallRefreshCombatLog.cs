using zaltanix.corebase;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.Frameworks.CombatLog.Calls
{
    public class CallRefreshCombatLog : CallBase
    {
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/CombatLog/Refresh";
        }

        public class Factory : Factory<CallRefreshCombatLog>
        {
        }
    }
}
