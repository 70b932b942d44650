namespace zaltanix.corebase
{
	/// <summary>
	/// The game's configuration, the single entry stored under the key "config" of the data
	/// bundle's "config" section.
	/// </summary>
	public class ConfigurationStaticModel
	{
		/// <summary>
		/// Whether rewarded video ads are offered at all.
		/// </summary>
		public bool video_ads_enabled;

		/// <summary>
		/// Daily cap of watched video ads.
		/// </summary>
		public int max_daily_video_ads;

		/// <summary>
		/// Ad provider names in the order they are tried.
		/// </summary>
		public string[] video_ad_providers_order = new string[0];

		/// <summary>
		/// Cap of the kept chat history per channel.
		/// </summary>
		public int max_history_messages;

		/// <summary>
		/// Hours a player who left a clan waits before joining another.
		/// </summary>
		public int clan_join_min_hours;

		/// <summary>
		/// Hours a player expelled from a clan waits before joining another.
		/// </summary>
		public int clan_expel_min_hours;

		/// <summary>
		/// Resource spent to create a clan (none: creating is free).
		/// </summary>
		public string clan_creation_resource;

		/// <summary>
		/// Amount of that resource a clan's creation costs.
		/// </summary>
		public int clan_creation_resource_amount;

		/// <summary>
		/// Level the main character needs to create a clan.
		/// </summary>
		public int clan_creation_min_level;
	}
}
