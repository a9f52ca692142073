using Newtonsoft.Json;
using zaltanix.coreserver.calls;

namespace zaltanix.ranking
{
    public class CallGetRanking : CallBase
    {
        [JsonProperty("rankingData")]
        public IRankingController rankingController;

        public CallGetRanking()
        {
            command = "/Ranking/Get";
        }

        public string RankingId
        {
            set { AddParameter("rankingId", value); }
        }
    }
}
