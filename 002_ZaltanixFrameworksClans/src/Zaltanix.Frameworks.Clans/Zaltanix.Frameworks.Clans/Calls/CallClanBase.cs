using System.Collections.Generic;
using Newtonsoft.Json;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Zaltanix.Frameworks.Clans.Model;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public abstract class CallClanBase : CallBase
    {
        [Inject] public CoreServerSettings serverSettings;
        [Inject(Id = "localplayer")] public UserModel player;

        [JsonProperty] public ClanDynamicModel clan;
        [JsonProperty] public List<ClanDynamicModel> clans;
        [JsonProperty] public int timeToJoin;

        protected abstract string Command { get; }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = Command;
        }
    }
}
