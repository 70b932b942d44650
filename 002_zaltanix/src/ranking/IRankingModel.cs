/*
 * Contract for a ranking: an enumerable of RankingItemModel entries with a settable position, an
 * item count and access by index.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace zaltanix.ranking
{
    [JsonObject]
    public interface IRankingModel : IEnumerable<RankingItemModel>
    {
        int position { get; set; }
        int GetRankingCount();
        RankingItemModel GetRankingItem(int index);
    }
}
