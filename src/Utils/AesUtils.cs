/*
 * Encrypts and decrypts strings with AES in ECB mode with PKCS7 padding, carrying the ciphertext
 * as Base64 text. The one-argument overloads pass the class's fixed key to the two-argument ones,
 * so output from either form decrypts with the other when the keys match. Null or blank input
 * comes back unchanged, and Decrypt also returns text that is not Base64-shaped unchanged, which
 * lets it pass plain text through.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LorroRix.Utils {
    /// <summary>
    ///     AES加密
    /// </summary>
    public class AesUtils {
        /// <summary>
        /// Used as its UTF-8 bytes, so its byte length must be a size AES accepts (16, 24 or 32
        /// bytes); any other length makes setting Key throw.
        /// </summary>
        private static string KEY = "YOUR_AES_KEY_16B";

        /// <summary>
        ///     加密
        /// </summary>
        /// <param name="input"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string Encrypt(string input, string key) {
            // A blank input or key returns the input itself, so the result is not always Base64.
            if (string.IsNullOrWhiteSpace(input) || string.IsNullOrWhiteSpace(key)) {
                return input;
            }

            using var provider = new RijndaelManaged {
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7,
                FeedbackSize = 128,
                Key = Encoding.UTF8.GetBytes(key)
            };
            // ECB does not use an IV, so the provider's random IV has no effect here and Decrypt
            // needs only the key to reverse the output.
            var transform = provider.CreateEncryptor(provider.Key, provider.IV);
            using var memStream = new MemoryStream();
            using (
                var cyptoStream = new CryptoStream(memStream, transform, CryptoStreamMode.Write)) {
                using (var sw = new StreamWriter(cyptoStream)) {
                    sw.Write(input);
                }

                // By this point the StreamWriter has been disposed, which closed the CryptoStream
                // and wrote the final padded block; reading any earlier would lose that block.
                // ToArray still works on a closed MemoryStream.
                var arr = memStream.ToArray();
                return Convert.ToBase64String(arr);
            }
        }

        /// <summary>
        ///     解密
        /// </summary>
        /// <param name="input"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string Decrypt(string input, string key) {
            if (string.IsNullOrWhiteSpace(input) || string.IsNullOrWhiteSpace(key)) {
                return input;
            }
                        
            // Text that fails the shape check is treated as never encrypted and returned as is.
            // Text that passes can still fail to decode or decrypt, and those exceptions reach the
            // caller.
            if (!IsValidBase64(input)) {
                return input;
            }

            var arr = Convert.FromBase64String(input);
            using var provider = new RijndaelManaged {
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7,
                FeedbackSize = 128,
                Key = Encoding.UTF8.GetBytes(key)
            };
            var transform = provider.CreateDecryptor(provider.Key, provider.IV);
            using var memStream = new MemoryStream(arr);
            using var cyptoStream =
                new CryptoStream(memStream, transform, CryptoStreamMode.Read);
            // Reads the plaintext bytes back as text; Encrypt wrote them through a StreamWriter
            // using its default UTF-8 encoding.
            using var sr = new StreamReader(cyptoStream);
            return sr.ReadToEnd();
        }

        /// <summary>
        ///     加密
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Encrypt(string input) {
            return Encrypt(input, KEY);
        }

        /// <summary>
        ///     解密
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Decrypt(string input) {
            return Decrypt(input, KEY);
        }

        /// <summary>
        /// 验证字符串是否为有效的 Base64 格式
        /// </summary>
        /// <param name="input">要验证的字符串</param>
        /// <returns>如果是有效的 Base64 返回 true，否则返回 false</returns>
        private static bool IsValidBase64(string input) {
            if (string.IsNullOrEmpty(input)) {
                return false;
            }

            // 移除可能的空白字符
            input = input.Trim();

            // Base64 字符串长度必须是 4 的倍数
            if (input.Length % 4 != 0) {
                // For example, "abcd" (four characters, all in the set) passes, while "abc" fails
                // here on length.
                return false;
            }

            // Base64 字符集：A-Z, a-z, 0-9, +, /, =
            foreach (var c in input) {
                if ((c < 'A' || c > 'Z') &&
                    (c < 'a' || c > 'z') &&
                    (c < '0' || c > '9') &&
                    c != '+' && c != '/' && c != '=') {
                    return false;
                }
            }

            return true;
        }
    }
}
