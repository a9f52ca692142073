using System;

namespace zaltanix.ranking
{
    [Serializable]
    public class RankingSettings
    {
        public float expirationSeconds = 300f;
    }
}
