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
	}
}
