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
        /// <summary>
        /// The reply's dynamicData fills the local player's dynamic model.
        /// </summary>
        [Inject(Id = "localplayer")]
        public zaltanix.corebase.IGameDynamicModel dynamicData;

        [Inject]
        public void OnInject()
        {
            command = "/InBox/Refresh";
        }
    }
}
