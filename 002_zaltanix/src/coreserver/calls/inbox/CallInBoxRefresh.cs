using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inbox
{
    /// <summary>
    /// Refreshes the inbox.
    /// </summary>
    public class CallInBoxRefresh : CallSessionBinded
    {
        [Inject]
        public void OnInject()
        {
            command = "/InBox/Refresh";
        }
    }
}
