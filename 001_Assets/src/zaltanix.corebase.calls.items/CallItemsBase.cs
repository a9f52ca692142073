using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.corebase.calls.items
{
    public abstract class CallItemsBase : CallBase
    {
        [Inject(Id = "localplayer")] public UserModel player;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
        }
    }
}
