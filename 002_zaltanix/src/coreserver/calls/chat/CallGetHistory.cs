/*
 * Session-bound call that reads a chat channel's history.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.chat
{
    /// <summary>
    /// Reads the message history of a channel.
    /// </summary>
    public class CallGetHistory : CallSessionBinded
    {
        [JsonIgnore] public string channel { set => AddParameter("channel", value); }

        /// <summary>
        /// Not JsonIgnore, so it is filled from the reply as an array of strings; it stays null if
        /// the reply has no chat_history.
        /// </summary>
        public string[] chat_history;

        [Inject]
        public void OnInject()
        {
            command = "/Chat/GetHistory";
        }
    }
}
