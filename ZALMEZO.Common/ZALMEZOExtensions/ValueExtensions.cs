using System;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using ZALMEZO.Common.Attributes;

namespace ZALMEZO.Common.ZALMEZOExtensions
{
    /// <summary>
    /// Checks and conversions of the values the services handle.
    /// </summary>
    public static class ValueExtensions
    {
        /// <summary>
        /// The text, or the replacement when it is null or empty.
        /// </summary>
        public static string ToNullShow(this string str, string replacement)
        {
            return string.IsNullOrEmpty(str) ? replacement : str;
        }

        /// <summary>
        /// The text without the given start.
        /// </summary>
        public static string CropStart(this string str, string start)
        {
            if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(start) || !str.StartsWith(start, StringComparison.Ordinal))
                return str;
            return str.Substring(start.Length);
        }

        /// <summary>
        /// True when the text holds every one of the values.
        /// </summary>
        public static bool HasContains(this string str, params string[] values)
        {
            return str != null && values.All(str.Contains);
        }

        public static bool IsValidUrl(this string str)
        {
            return Uri.TryCreate(str, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public static bool IsValidEmail(this string str)
        {
            return !string.IsNullOrWhiteSpace(str) && MailAddress.TryCreate(str, out var address) && address.Address == str.Trim();
        }

        /// <summary>
        /// A Turkish mobile number in the form 5XXXXXXXXX (ten digits, no leading 0 or 90);
        /// Validated and bResult tell whether the text was one, ToPhone and ConvertedPhone are the
        /// number.
        /// </summary>
        public static PhoneNumberResult ToCorrectPhoneNumber(this string phone)
        {
            var digits = Regex.Replace(phone ?? string.Empty, @"[^\d]", string.Empty);
            if (digits.StartsWith("90") && digits.Length == 12)
                digits = digits.Substring(2);
            else if (digits.StartsWith("0") && digits.Length == 11)
                digits = digits.Substring(1);
            var valid = digits.Length == 10 && digits[0] == '5';
            return new PhoneNumberResult(valid, valid ? digits : string.Empty);
        }

        /// <summary>
        /// SHA-256 (upper hex) of the entity's [EventHash] properties and the salt, in property
        /// order; a changed row no longer matches its stored hash.
        /// </summary>
        public static string ToEventHash<T>(this T entity, string salt = "")
        {
            var text = new StringBuilder();
            foreach (var property in entity.GetType().GetProperties().Where(p => p.GetCustomAttribute<EventHashAttribute>() != null))
                text.Append(property.Name).Append('=').Append(Convert.ToString(property.GetValue(entity), System.Globalization.CultureInfo.InvariantCulture)).Append(';');
            return ZENRILIO.Extensions.CryptoExtensions.ToHash(text.ToString(), salt);
        }
    }

    /// <summary>
    /// The result of ToCorrectPhoneNumber under both names its callers read.
    /// </summary>
    public record PhoneNumberResult(bool Validated, string ToPhone)
    {
        public bool bResult => Validated;
        public string ConvertedPhone => ToPhone;
    }
}
