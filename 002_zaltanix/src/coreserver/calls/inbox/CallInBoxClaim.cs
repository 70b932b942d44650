using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inbox
{
    /// <summary>
    /// Claims the rewards of an inbox message.
    /// </summary>
    public class CallInBoxClaim : CallSessionBinded
    {
        [JsonIgnore] public string MessageId { set => AddParameter("messageId", value); }

        /// <summary>
        /// The reply's dynamicData fills the local player's dynamic model.
        /// </summary>
        [Inject(Id = "localplayer")]
        public zaltanix.corebase.IGameDynamicModel dynamicData;

        [Inject]
        public void OnInject()
        {
            command = "/InBox/Claim";
        }
    }
}
