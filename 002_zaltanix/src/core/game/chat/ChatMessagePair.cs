/*
 * Pairs a sender id with its message for ChatController.GetChannelMessages.
 */
namespace zaltanix.core.game.chat {
	public class ChatMessagePair {

		public string SenderId;
		public IChatMessage Message;

		public ChatMessagePair(string senderId, IChatMessage message) {
			SenderId = senderId;
			Message = message;
		}
	}
}
