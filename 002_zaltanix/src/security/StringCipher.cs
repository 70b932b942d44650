using System;

namespace zaltanix.security {
	/// <summary>
	/// Decrypts the server hash of CoreServerSettings. No decoder ships with this build; the
	/// settings keep an empty hash, which never reaches it.
	/// </summary>
	public static class StringCipher {
		public static string Decrypt(string cipherText, string passPhrase) {
			throw new NotImplementedException("StringCipher.Decrypt has no decoder in this build.");
		}
	}
}
