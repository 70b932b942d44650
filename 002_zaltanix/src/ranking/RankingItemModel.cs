/*
 * One row of a ranking. Id reads and writes id_user, so the two always hold the same value.
 */
using Zaltanix.Frameworks.MVC;

namespace zaltanix.ranking
{
    public class RankingItemModel : IModel
    {
        public string id_user;

        public string nick;

        public int ranking_score;

        public string Id { get { return id_user; } set { id_user = value; } }
    }
}
