/*
 * Hashes text into printable strings: an MD5 digest as lowercase hex, and an HMAC-SHA1 digest as
 * Base64. Each method returns null instead of throwing when hashing fails.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorroRix.Utils {
    /// <summary>
    ///     加解密工具
    /// </summary>
    public class EncryptUtil {
        /// <summary>
        ///     MD5 加密，返回32位小写十六进制字符串
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string GetMd5Code(string text) {
            try {
                using var md5 = MD5.Create();
                // Encoding.Default is the runtime's default encoding, so for non-ASCII text the
                // hashed bytes, and therefore the digest, depend on it.
                var bytes = Encoding.Default.GetBytes(text);
                var data = md5.ComputeHash(bytes);
                string str = null;
                foreach (var t in data) {
                    // Each of the 16 digest bytes becomes two lowercase hex digits, giving 32
                    // characters.
                    str += t.ToString("x2");
                }

                return str;
            } catch (Exception) {
                return null;
            }
        }

        public static string HMACSHA1Text(string text, string key) {
            try {
                var hmacsha1 = new HMACSHA1();
                hmacsha1.Key = Encoding.UTF8.GetBytes(key);
                var dataBuffer = Encoding.UTF8.GetBytes(text);
                var hashBytes = hmacsha1.ComputeHash(dataBuffer);
                // The 20-byte SHA-1 digest encodes to 28 Base64 characters.
                return Convert.ToBase64String(hashBytes);
            } catch (Exception) {
                return null;
            }
        }
    }
}
