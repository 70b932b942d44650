/*
 * Session-bound request sending the push token and device language as parameters.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Sends the push token and the device language.
    /// </summary>
    public class CallUserUpdateToken : CallSessionBinded
    {
        [JsonIgnore] public string token { set => AddParameter("token", value); }
        [JsonIgnore] public string language { set => AddParameter("language", value); }

        /// <summary>
        /// Called by the container on creation through CallFactory; nothing else here sets the
        /// command.
        /// </summary>
        [Inject]
        public void OnInject()
        {
            command = "/User/UpdateToken";
        }
    }
}
