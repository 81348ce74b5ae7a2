using ZENRILIO.Extensions;

namespace ZALMEZO.Exchange.Extensions
{
    public static class CryptoExtensions
    {
        /// <summary>
        /// The shared ToDecrypt with a key that must be given: the text decrypted, or the text
        /// itself when it does not decrypt with that key.
        /// </summary>
        public static string ToDecrypt2(this string str, string key)
        {
            return str.ToDecrypt(key);
        }
    }
}
