using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ZENRILIO.Generics;

namespace ZENRILIO.Helpers
{
    /// <summary>
    /// AES-256 (CBC) string encryption. The key is derived from the shared secret with PBKDF2, a
    /// random IV is written in front of the cipher text, and the result is Base64.
    /// </summary>
    public class CryptoHelper : Singleton<CryptoHelper>
    {
        private static readonly byte[] _salt = Encoding.ASCII.GetBytes("ZENRILIO.CryptoHelper.Salt");
        private const int _iterations = 10000;

        private static byte[] DeriveKey(string sharedSecret)
        {
            if (sharedSecret == null)
                throw new ArgumentNullException(nameof(sharedSecret));

            return Rfc2898DeriveBytes.Pbkdf2(sharedSecret, _salt, _iterations, HashAlgorithmName.SHA256, 32);
        }

        public string EncryptStringAES(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(nameof(plainText));

            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(sharedSecret);
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Throws on text that is not Base64, was made with another secret, or is empty.
        /// </summary>
        public string DecryptStringAES(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException(nameof(cipherText));

            var bytes = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(sharedSecret);
                var iv = new byte[aes.BlockSize / 8];
                if (bytes.Length <= iv.Length)
                    throw new CryptographicException("Cipher text is too short.");

                Array.Copy(bytes, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(bytes, iv.Length, bytes.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
