/*
 * A ranking list with the player's position and score, read by count, by index or by enumerating
 * the list.
 */
using zaltanix.corebase;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace zaltanix.ranking
{
    [JsonObject]
    public class RankingModel : IRankingModel, IEnumerable<RankingItemModel>
    {
        public List<RankingItemModel> ranking;

        public int position
        {
            get;
            set;
        }

        public int score
        {
            get;
            set;
        }

        public int GetRankingCount()
        {
            return this.ranking.Count;
        }

        /// <summary>
        /// Indexes the list directly, so an index outside 0 to count minus 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public RankingItemModel GetRankingItem(int index)
        {
            return this.ranking[index];
        }

        public IEnumerator<RankingItemModel> GetEnumerator()
        {
            return (IEnumerator<RankingItemModel>)this.ranking.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
