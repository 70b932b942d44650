using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.quests
{
    /// <summary>
    /// Refreshes the quests.
    /// </summary>
    public class CallQuestsRefresh : CallSessionBinded
    {
        [Inject]
        public void OnInject()
        {
            command = "/Quests/Refresh";
        }
    }
}
