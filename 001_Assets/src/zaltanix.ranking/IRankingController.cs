namespace zaltanix.ranking
{
    public interface IRankingController
    {
    }
}
