using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ZENRILIO.Generics;

namespace ZENRILIO.Helpers
{
    /// <summary>
    /// AES-256 (CBC) string encryption. Two keys are derived from the shared secret with PBKDF2;
    /// the result is Base64 of a random IV, the cipher text and an HMAC-SHA256 of both, so text
    /// made with another secret, or changed, is refused.
    /// </summary>
    public class CryptoHelper : Singleton<CryptoHelper>
    {
        private static readonly byte[] _salt = Encoding.ASCII.GetBytes("ZENRILIO.CryptoHelper.Salt");
        private const int _iterations = 10000;
        private const int _macSize = 32;

        private static (byte[] AesKey, byte[] MacKey) DeriveKeys(string sharedSecret)
        {
            if (sharedSecret == null)
                throw new ArgumentNullException(nameof(sharedSecret));

            var keys = Rfc2898DeriveBytes.Pbkdf2(sharedSecret, _salt, _iterations, HashAlgorithmName.SHA256, 64);
            return (keys[..32], keys[32..]);
        }

        public string EncryptStringAES(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(nameof(plainText));

            var (aesKey, macKey) = DeriveKeys(sharedSecret);
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write, leaveOpen: true))
                    {
                        var bytes = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    output.Write(HMACSHA256.HashData(macKey, output.ToArray()));
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Throws on text that is not Base64, was made with another secret, was changed, or is
        /// empty.
        /// </summary>
        public string DecryptStringAES(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException(nameof(cipherText));

            var bytes = Convert.FromBase64String(cipherText);
            var (aesKey, macKey) = DeriveKeys(sharedSecret);
            using (var aes = Aes.Create())
            {
                var ivSize = aes.BlockSize / 8;
                if (bytes.Length <= ivSize + _macSize)
                    throw new CryptographicException("Cipher text is too short.");

                var body = bytes[..^_macSize];
                if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(macKey, body), bytes[^_macSize..]))
                    throw new CryptographicException("The text was not encrypted with this secret.");

                aes.Key = aesKey;
                aes.IV = body[..ivSize];
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(body, ivSize, body.Length - ivSize);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
