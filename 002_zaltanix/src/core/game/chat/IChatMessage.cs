namespace zaltanix.core.game.chat
{
	/// <summary>
	/// A chat message: who sent it, its text and the sender's elo, level and clan.
	/// </summary>
	public interface IChatMessage
	{
		string SenderId { get; set; }
		string MessageText { get; set; }
		int Elo { get; set; }
		int Level { get; set; }
		int TimeStamp { get; set; }
		string ClanId { get; set; }

		void SetData(string senderId, string message, int elo, int level, string clanId, int time);
	}
}
