using Zaltanix.Messaging;

namespace zaltanix.core.game.chat.events
{
	/// <summary>
	/// Raised on the message bus when the chat client has connected.
	/// </summary>
	public struct ChatConnectEvent : IMessageBusEvent
	{
	}
}
