/*
 * Session-bound call that stores a message in a chat channel through /Chat/AddMessage.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.chat
{
    /// <summary>
    /// Stores a chat message.
    /// </summary>
    public class CallAddMessage : CallSessionBinded
    {
        [JsonIgnore] public string channel { set => AddParameter("channel", value); }
        /// <summary>
        /// Both channel and message go out as parameters; this call declares no reply field of its
        /// own.
        /// </summary>
        [JsonIgnore] public string message { set => AddParameter("message", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Chat/AddMessage";
        }
    }
}
