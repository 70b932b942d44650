using zaltanix.core.game.chat;
using Zenject;

namespace zaltanix.corebase.Factories
{
    /// <summary>
    /// Class that implements the Factory interface of createNew for use in DI.
    /// </summary>
    public class ChatFactory : IFactory<ChatMessage>
    {
        /// <summary>
        /// Every call returns a new message; no instances are reused.
        /// </summary>
        public ChatMessage Create()
        {
            return new ChatMessage();
        }
    }
}
