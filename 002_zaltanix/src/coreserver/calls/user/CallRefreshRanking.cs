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
        [Inject]
        public void OnInject()
        {
            command = "/Ranking/Refresh";
        }
    }
}
