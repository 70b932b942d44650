using Newtonsoft.Json;
using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// Keeps the session alive after a long stay in the background.
    /// </summary>
    public class CallRefreshSession : CallSessionBinded
    {
        [Inject]
        public void OnInject()
        {
            command = "/User/RefreshSession";
        }
    }
}
