/*
 * Produces lowercase hex MD5 digests of UTF-8 text. Sign appends the server hash from the injected
 * CoreServerSettings before hashing, and Check recomputes that signature and compares it with the
 * one it is given.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using zaltanix.security;
using Zenject;

namespace zaltanix.coreserver.engine {
    public class CallSecuritySigner: ISecuritySigner {
		[Inject]
		CoreServerSettings serverSettings;
        public bool Check(string sourceString, string sign) {
            // The comparison is ordinal and case-sensitive, so an uppercase hex signature never
            // matches.
            if(Sign(sourceString)!=sign){
                return false;
            }
            return true;
            
        }

        public string Md5(string sourceString) {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] data = encoding.GetBytes(sourceString);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(data);
            string ret = "";
            // Each byte becomes two hex digits, e.g. 0x0A gives "a", padded to "0a". So 16 bytes
            // yield 32 characters and the final PadLeft changes nothing.
            for (int i = 0; i < result.Length; ++i)
                ret += Convert.ToString(result[i], 16).PadLeft(2, '0');
            return ret.PadLeft(32, '0');
        }

        // 获取签名串
        public string Sign(string stringToSign) {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] data = encoding.GetBytes(stringToSign + (string)serverSettings.serverHash);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(data);
            string ret = "";
            for (int i = 0; i < result.Length; ++i)
                ret += Convert.ToString(result[i], 16).PadLeft(2, '0');
            return ret.PadLeft(32, '0');
        }
    }
}
