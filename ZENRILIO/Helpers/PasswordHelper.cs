using System;
using System.Text;
using ZENRILIO.Generics;

namespace ZENRILIO.Helpers
{
    public class PasswordHelper : Singleton<PasswordHelper>
    {
        private const string _fillChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        private readonly Random _random = new Random();

        /// <summary>
        /// The header that FileExtensions.ToEncryptFile writes before the cipher text and
        /// ToDecryptFile reads back: a skip digit and filler, the signature length and its
        /// characters (each followed by three filler characters), a skip digit and filler, the
        /// password length and its characters (the same way), and a last skip digit and filler. The
        /// caller appends the count of random bytes that follow. Signature and password are each 1 to
        /// 9 characters, since their lengths are written as one digit.
        /// </summary>
        public string GetEncryptPattern(string signSecret, string password)
        {
            if (string.IsNullOrEmpty(signSecret) || signSecret.Length > 9)
                throw new ArgumentException("The signature must be 1 to 9 characters.", nameof(signSecret));
            if (string.IsNullOrEmpty(password) || password.Length > 9)
                throw new ArgumentException("The password must be 1 to 9 characters.", nameof(password));

            var pattern = new StringBuilder();
            AppendSkip(pattern);
            AppendSpread(pattern, signSecret);
            AppendSkip(pattern);
            AppendSpread(pattern, password);
            AppendSkip(pattern);
            return pattern.ToString();
        }

        private void AppendSkip(StringBuilder pattern)
        {
            var skip = _random.Next(1, 10);
            pattern.Append(skip);
            AppendFill(pattern, skip);
        }

        private void AppendSpread(StringBuilder pattern, string value)
        {
            pattern.Append(value.Length);
            foreach (var c in value)
            {
                pattern.Append(c);
                AppendFill(pattern, 3);
            }
        }

        private void AppendFill(StringBuilder pattern, int count)
        {
            for (int i = 0; i < count; i++)
                pattern.Append(_fillChars[_random.Next(_fillChars.Length)]);
        }
    }
}
