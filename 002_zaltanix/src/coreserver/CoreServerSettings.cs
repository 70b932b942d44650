/*
 * Holds client-side server connection settings as a Unity asset: it maps the serialized server
 * choice to a base URL, stores the session string, exposes debug flags and decrypts a serialized
 * server hash on first read. The decrypted hash stays cached until ClearDecryptedData clears the
 * flag, and the next read then decrypts again.
 */
using System.Security.Cryptography;
using System.Collections.Generic;

using UnityEngine;

using Zaltanix.Core.Game.Server;

using CodeStage.AntiCheat.ObscuredTypes;

using zaltanix.security;

namespace zaltanix.coreserver {
	[CreateAssetMenu(fileName = "CoreServerSettings", menuName = "Zaltanix/Core Server Settings")]
	public class CoreServerSettings : ScriptableObject {
		public bool ForceUserId { get { return false; } }
		public bool ForceRegister { get { return false; } }

		/// <summary>
		/// Outside a debug build this returns false, so the serialized flag only has an effect in
		/// debug builds.
		/// </summary>
		public bool AvoidSocialLinking { get { if (Debug.isDebugBuild) return _avoidSocialLinking; else return false; } }
		
		public string UserId { get { return _userId; } }
		public string session { get => _session; set => _session = value; }

		public enum eSelectedServer { local, development, production }

		protected Dictionary<eSelectedServer, string> serverList = new Dictionary<eSelectedServer, string>() {
			{eSelectedServer.local, "http://dev.gameserver.example:9001/Supermarket/"},
			{eSelectedServer.development, "http://dev.gameserver.example:9001/Supermarket/"},
			{ eSelectedServer.production, "https://203.0.113.10:9001/Supermarket/"}
		};

		[SerializeField] protected eSelectedServer _curServerIndex = eSelectedServer.production;
		/// <summary>
		/// The dictionary has an entry for each of the three enum values, so the lookup succeeds
		/// for any defined selection.
		/// </summary>
		public string serverURL { get { return serverList [ _curServerIndex ]; } }

		[SerializeField] protected string _serverHash = "";
		protected ObscuredString _decryptedServerHash = "";
		public ObscuredString serverHash {
			get {
				// If the serialized hash is empty, decryption is skipped and the flag stays false,
				// so the empty initial value is returned.
				if (!hashAlreadyDecrypted && _serverHash.Length > 0) {
					_decryptedServerHash = StringCipher.Decrypt( _serverHash, "YOUR_SERVER_HASH_KEY");
					hashAlreadyDecrypted = true;
				}
				return _decryptedServerHash;
			}
		}

		protected bool hashAlreadyDecrypted;

		#region user id
		[SerializeField] private bool _forceUserId;
		[SerializeField] string _userId = "FAKE-ID";
		#endregion

		#region Token
		#endregion

		#region session
		protected string _session = "";
		#endregion

		#region Force load from login
		[SerializeField] bool _forceLoadFromLogin;
		public bool forceLoadFromLogin { get { return false; } }
		#endregion

		#region Core Debug
		[SerializeField] bool _isCoreDebug;
		public bool isCoreDebug { get { return _isCoreDebug; } }
		#endregion

		#region Force Register
		[SerializeField] bool _forceRegister;
		#endregion

		#region Avoid Social Linking
		[SerializeField] bool _avoidSocialLinking;
		#endregion

		/// <summary>
		/// Only the flag is reset. The cached value is kept until a later serverHash read with a
		/// non-empty serialized hash replaces it.
		/// </summary>
		internal void ClearDecryptedData()
		{
			hashAlreadyDecrypted = false;
		}
	}
}
