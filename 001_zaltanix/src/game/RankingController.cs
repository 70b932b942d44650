/*
 * Closes the generic ranking controller over RankingModel, with no changes.
 */
using zaltanix.ranking;

namespace Zaltanix.Game
{
    public class RankingController : zaltanix.ranking.RankingController<RankingModel>
    {
    }
}
