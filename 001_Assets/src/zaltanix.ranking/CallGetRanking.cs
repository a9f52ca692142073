using Newtonsoft.Json;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.ranking
{
    public class CallGetRanking : CallBase
    {
        [JsonProperty("rankingData")]
        public IRankingController rankingController;

        [Inject] public CoreServerSettings serverSettings;

        public CallGetRanking()
        {
            command = "/Ranking/Get";
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
        }

        public string RankingId
        {
            set { AddParameter("rankingId", value); }
        }
    }
}
