/*
 * Holds friend data: Friend entries read through Newtonsoft.Json attributes, a nick-keyed friend
 * map with a separate count, and a similar map of suggested friends.
 */
using System.Collections.Generic;
using zaltanix.coreserver.calls.user;
using Newtonsoft.Json;
using UniRx;


namespace zaltanix.coreserver.friends{
	public class Friend {
		[JsonProperty] public readonly string Nick;
		[JsonProperty] public readonly string Avatar;
		[JsonProperty] public readonly int Level;
		[JsonProperty] public readonly int LastConnection;
		[JsonProperty]public readonly bool todayGifted;
	}

	public class FriendModel {

		public Dictionary<string, Friend> friends = new Dictionary<string, Friend>();	

		private readonly ReactiveProperty<int> count = new ReactiveProperty<int>();

		/// <summary>
		/// The count is stored apart from the friends dictionary, so whoever fills the map must
		/// also set it.
		/// </summary>
		public int friendsCount { get { return count.Value; } set { count.Value = value; } }

		public int last_refresh;

		/// <summary>
		/// Returns null when the nick is absent; a null nick throws from the dictionary.
		/// </summary>
		public Friend GetFriendByNick(string nick) {
			Friend friend = null;
			friends.TryGetValue(nick, out friend);
			return friend;
		}

	}

	public class SuggestedFriendsModel{
		
		public Dictionary<string, Friend> friends = new Dictionary<string, Friend>();	

		private readonly ReactiveProperty<int> count = new ReactiveProperty<int>();

		public int friendsCount { get { return count.Value; } set { count.Value = value; } }

		public int last_refresh;
	}

}
