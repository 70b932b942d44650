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
        /// <summary>
        /// The reply's dynamicData fills the local player's dynamic model.
        /// </summary>
        [Inject(Id = "localplayer")]
        public zaltanix.corebase.IGameDynamicModel dynamicData;

        [Inject]
        public void OnInject()
        {
            command = "/Friends/Refresh";
        }
    }
}
