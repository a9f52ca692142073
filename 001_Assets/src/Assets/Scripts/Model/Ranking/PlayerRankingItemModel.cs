/*
 * Ranking entry that adds a player's level to the base ranking item fields.
 */
using zaltanix.ranking;

namespace Zaltanix.Zombies.Model.Ranking
{
    public class PlayerRankingItemModel : RankingItemModel
    {
        public int level;
    }
}
