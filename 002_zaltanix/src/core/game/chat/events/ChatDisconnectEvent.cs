using Zaltanix.Messaging;

namespace zaltanix.core.game.chat.events
{
	/// <summary>
	/// Raised on the message bus when the chat client has disconnected.
	/// </summary>
	public struct ChatDisconnectEvent : IMessageBusEvent
	{
	}
}
