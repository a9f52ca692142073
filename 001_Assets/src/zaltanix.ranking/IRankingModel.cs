namespace zaltanix.ranking
{
    public interface IRankingModel
    {
        int GetRankingCount();
        RankingItemModel GetRankingItem(int index);
    }
}
