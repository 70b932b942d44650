/*
 * Serialized values read by ChatController: the Photon app id and version, the message length
 * limit, and reconnect timing.
 */
using UnityEngine;

namespace zaltanix.core.game.chat {

	/// <summary>
	/// Chat configuration asset, created from the Zaltanix menu and injected into ChatController.
	/// </summary>
	[CreateAssetMenu(fileName = "ChatSettings", menuName = "Zaltanix/Chat Settings")]
	public class ChatSettings : ScriptableObject {

		public string AppId { get { return _appId; } }
		public string ProtocolVersion { get { return _protocolVersion; } }
		public int MaxMessageLength { get { return _maxMessageLength; } }
		public int ReconnectTime { get { return _reconnectTime; } }
		public int ReconnectTimeout { get { return _reconnectTimeout; } }
		public string ClanChannelSuffix { get { return _clanChannelSuffix; } }

		[SerializeField]
		protected string _appId = "YOUR_PHOTON_CHAT_APP_ID";

		[SerializeField]
		protected string _protocolVersion = "";

		[SerializeField]
		protected int _maxMessageLength = 140;

		[SerializeField]
		protected int _reconnectTime = 1; // Time in seconds

		[SerializeField]
		protected int _reconnectTimeout = 60; // Time in seconds

		[SerializeField]
		protected string _clanChannelSuffix = "chat_channel_";
	}
}
