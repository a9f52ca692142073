namespace zaltanix.ranking
{
    public class RankingItemModel
    {
        public string nick;
        public int ranking_score;
    }
}
