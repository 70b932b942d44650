using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Refreshes the rankings.
    /// </summary>
    public class CallRefreshRanking : CallSessionBinded
    {
        /// <summary>
        /// The reply's ranking fills the rankings of the ranking controller.
        /// </summary>
        [Inject]
        public zaltanix.ranking.IRankingController ranking;

        [Inject]
        public void OnInject()
        {
            command = "/Ranking/Refresh";
        }
    }
}
