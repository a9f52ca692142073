namespace zaltanix.ranking
{
    public class RankingModel : IRankingModel
    {
        public RankingItemModel[] ranking = new RankingItemModel[0];

        public int GetRankingCount()
        {
            return ranking.Length;
        }

        public RankingItemModel GetRankingItem(int index)
        {
            return ranking[index];
        }
    }
}
