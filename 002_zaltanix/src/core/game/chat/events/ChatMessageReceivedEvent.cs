/*
 * Event ChatController raises with a channel name and parallel arrays where Senders[i] sent
 * Messages[i]; the arrays are stored as given.
 */
using Zaltanix.Messaging;

namespace zaltanix.core.game.chat.events
{
	public struct ChatMessageReceivedEvent : IMessageBusEvent
	{
		private string _channelName;
		private string[] _senders;
		private IChatMessage[] _messages;

		public string ChannelName { get { return _channelName; } }
		public string[] Senders { get { return _senders; } }
		public IChatMessage[] Messages { get { return _messages; } }

		public ChatMessageReceivedEvent(string channelName, string[] senders, IChatMessage[] messages) {
			_channelName = channelName;
			_senders = senders;
			_messages = messages;
		}

	}
}
