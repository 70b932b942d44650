/*
 * Signs strings, MD5-hashes them, and checks a signature against its source.
 */
namespace zaltanix.security {
	public interface ISecuritySigner {
		string Sign(string stringToSign);
		string Md5(string sourceString);
		bool Check(string sourceString, string sign);
	}
}
