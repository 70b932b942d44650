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
        /// <summary>
        /// The reply's dynamicData (the player's quests, quest groups and statistics) fills the
        /// local player's dynamic model.
        /// </summary>
        [Inject(Id = "localplayer")]
        public zaltanix.corebase.IGameDynamicModel dynamicData;

        [Inject]
        public void OnInject()
        {
            command = "/Quests/Refresh";
        }
    }
}
