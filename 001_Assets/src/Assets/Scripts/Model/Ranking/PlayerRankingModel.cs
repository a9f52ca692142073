using zaltanix.ranking;
using Zaltanix.Zombies.Model.Ranking;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace Zaltanix.Zombies.Model.Ranking
{
    /// <summary>
    /// GetRankingCount and GetRankingItem throw while ranking is null.
    /// </summary>
    [JsonObject]
    public class PlayerRankingModel : IRankingModel, IEnumerable<RankingItemModel>
    {
        public PlayerRankingItemModel[] ranking;

        public PlayerRankingModel()
        { }

        /// <summary>
        /// Position is set by its caller and is separate from the ranking array.
        /// </summary>
        public int position { get; set; }

        public int GetRankingCount()
        {
            return this.ranking.Length;
        }

        /// <summary>
        /// Retrieves the element on the specific index
        /// </summary>
        /// <param name="index">The index of the element</param>
        /// <returns>The element on the specific index</returns>
        public RankingItemModel GetRankingItem(int index)
        {
            // Returns the entry typed as the base RankingItemModel. An index outside the array
            // throws.
            return this.ranking[index];
        }

        public IEnumerator<RankingItemModel> GetEnumerator()
        {
            return null;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
