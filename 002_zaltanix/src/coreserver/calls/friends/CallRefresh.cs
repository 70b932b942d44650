using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.friends
{
    /// <summary>
    /// Refreshes the friend list.
    /// </summary>
    public class CallRefresh : CallSessionBinded
    {
        [Inject]
        public void OnInject()
        {
            command = "/Friends/Refresh";
        }
    }
}
