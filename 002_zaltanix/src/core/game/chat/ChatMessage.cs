/*
 * Holds chat message data that ChatController serializes to JSON when publishing and populates
 * when decoding; DIChatInstaller binds ChatMessageFactory to create these as IChatMessage.
 */
using Zenject;

namespace zaltanix.core.game.chat
{
	public class ChatMessage : IChatMessage
	{
		public string SenderId { get; set; }
		public string MessageText { get; set; }
		public int Elo { get; set; }
		public int Level { get; set; }
		public int TimeStamp { get; set; }
		public string ClanId { get; set; }

		public void SetData(string senderId, string message, int elo, int level, string clanId, int time) {
			SenderId = senderId;
			MessageText = message;
			Elo = elo;
			Level = level;
			ClanId = clanId;
			TimeStamp = time;
		}
	}

	public class ChatMessageFactory : Factory<IChatMessage> { }
}
