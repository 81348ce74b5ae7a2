using System;
using System.IO;
using System.Linq;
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

            using (var pbkdf2 = new Rfc2898DeriveBytes(sharedSecret, _salt, _iterations, HashAlgorithmName.SHA256))
            {
                var keys = pbkdf2.GetBytes(64);
                return (keys.Take(32).ToArray(), keys.Skip(32).ToArray());
            }
        }

        private static byte[] Mac(byte[] key, byte[] data)
        {
            using (var hmac = new HMACSHA256(key))
                return hmac.ComputeHash(data);
        }

        public string EncryptStringAES(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(nameof(plainText));

            var keys = DeriveKeys(sharedSecret);
            using (var aes = Aes.Create())
            {
                aes.Key = keys.AesKey;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var encryptor = aes.CreateEncryptor())
                    {
                        var bytes = Encoding.UTF8.GetBytes(plainText);
                        var cipher = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
                        output.Write(cipher, 0, cipher.Length);
                    }
                    var mac = Mac(keys.MacKey, output.ToArray());
                    output.Write(mac, 0, mac.Length);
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
            var keys = DeriveKeys(sharedSecret);
            using (var aes = Aes.Create())
            {
                var ivSize = aes.BlockSize / 8;
                if (bytes.Length <= ivSize + _macSize)
                    throw new CryptographicException("Cipher text is too short.");

                var body = bytes.Take(bytes.Length - _macSize).ToArray();
                var expected = Mac(keys.MacKey, body);
                // Compared in full whatever the first difference, so the time tells nothing.
                var difference = 0;
                for (var i = 0; i < _macSize; i++)
                    difference |= expected[i] ^ bytes[body.Length + i];
                if (difference != 0)
                    throw new CryptographicException("The text was not encrypted with this secret.");

                aes.Key = keys.AesKey;
                aes.IV = body.Take(ivSize).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(body, ivSize, body.Length - ivSize);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
