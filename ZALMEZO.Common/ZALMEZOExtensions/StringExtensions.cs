using System;
using System.Linq;
using System.Text;

namespace ZALMEZO.Common.ZALMEZOExtensions
{
    /// <summary>
    /// The string members ZALMEZO adds to ZENRILIO.Extensions.StringExtensions (IsNullOrEmpty,
    /// ToLowerEng and the others are there).
    /// </summary>
    public static class StringExtensions
    {
        public static bool IsNotNullOrEmpty(this string str)
        {
            return !string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// The text left of the separator (left) or right of it; lastIndex takes the last
        /// separator instead of the first. Without the separator the whole text comes back.
        /// </summary>
        public static string LeftOrRight(this string str, char separator, bool left = false, bool lastIndex = false)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            var index = lastIndex ? str.LastIndexOf(separator) : str.IndexOf(separator);
            if (index < 0)
                return str;

            return left ? str.Substring(0, index) : str.Substring(index + 1);
        }

        /// <summary>
        /// A Guid text in the \xx byte form that LDAP filters use for objectGUID.
        /// </summary>
        public static string ToOctetString(this string guid)
        {
            if (!Guid.TryParse(guid, out var value))
                return string.Empty;

            var octets = new StringBuilder();
            foreach (var b in value.ToByteArray())
                octets.Append('\\').Append(b.ToString("x2"));
            return octets.ToString();
        }

        public static string[] TrimArray(this string[] items)
        {
            return items?.Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
        }
    }
}
