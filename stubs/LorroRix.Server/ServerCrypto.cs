// Stands for the cloud server's side of the app's transport (src/Utils/AesUtils.cs,
// src/Helper/MyHttpHelper.cs): AES-128 ECB PKCS7 with the app's key, Base64, optional gzip.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace LorroRix.Server
{
    public class ServerCrypto
    {
        private readonly byte[] key;

        public ServerCrypto(string keyText)
        {
            key = Encoding.UTF8.GetBytes(keyText);
        }

        public string Encrypt(string plain)
        {
            if (string.IsNullOrWhiteSpace(plain))
            {
                return plain;
            }
            using var aes = Aes.Create();
            aes.Key = key;
            byte[] bytes = aes.EncryptEcb(Encoding.UTF8.GetBytes(plain), PaddingMode.PKCS7);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Decrypts a request body; text that is not Base64 (plain JSON) is used as it is, as the client does.
        /// </summary>
        public string Decrypt(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                return body;
            }
            body = body.Trim();
            if (!IsBase64(body))
            {
                return body;
            }
            using var aes = Aes.Create();
            aes.Key = key;
            byte[] bytes = aes.DecryptEcb(Convert.FromBase64String(body), PaddingMode.PKCS7);
            return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        }

        public static byte[] Gzip(string text)
        {
            using var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                gzip.Write(bytes, 0, bytes.Length);
            }
            return output.ToArray();
        }

        private static bool IsBase64(string text)
        {
            if (text.Length % 4 != 0)
            {
                return false;
            }
            foreach (char c in text)
            {
                bool ok = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=';
                if (!ok)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
