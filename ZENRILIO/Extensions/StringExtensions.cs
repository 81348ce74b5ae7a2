using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZENRILIO.Extensions {

    public static class StringExtensions {

        static readonly CultureInfo englishCulture = new CultureInfo("en-US");

        /// <summary>
        /// Metnin null ya da boş olup olmadığını kontrol eder.
        /// </summary>
        public static bool IsNullOrEmpty(this string str) {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// İngilizce kültüre göre küçük harfe çevirir (I → i, Türkçe ı değil).
        /// </summary>
        public static string ToLowerEng(this string str) {
            return str?.ToLower(englishCulture);
        }

        /// <summary>
        /// İngilizce kültüre göre büyük harfe çevirir (i → I, Türkçe İ değil).
        /// </summary>
        public static string ToUpperEng(this string str) {
            return str?.ToUpper(englishCulture);
        }

        /// <summary>
        /// Satır sonlarını ve sekmeleri metinden çıkarır.
        /// </summary>
        public static string TrimInLine(this string str) {
            if (str.IsNullOrEmpty()) {
                return str;
            }

            return Regex.Replace(str, @"[\r\n\t]", string.Empty);
        }

        /// <summary>
        /// Art arda gelen aynı ifadeyi teke indirir.
        /// </summary>
        public static string TrimDoubleChar(this string str, string chr) {
            if (str.IsNullOrEmpty() || chr.IsNullOrEmpty()) {
                return str;
            }

            while (str.Contains(chr + chr)) {
                str = str.Replace(chr + chr, chr);
            }

            return str;
        }

        /// <summary>
        /// Art arda gelen boşlukları teke indirir.
        /// </summary>
        public static string TrimDoubleSpace(this string str, string space) {
            return str.TrimDoubleChar(space);
        }

        /// <summary>
        /// Metnin soldan verilen uzunluktaki kısmını döndürür.
        /// </summary>
        public static string Left(this string str, int length) {
            if (str.IsNullOrEmpty() || str.Length <= length) {
                return str;
            }

            return str.Substring(0, length);
        }

        /// <summary>
        /// Değerin min ve max (dahil) arasında olup olmadığını kontrol eder.
        /// </summary>
        public static bool IsValidRange(this int value, int min, int max) {
            return value >= min && value <= max;
        }

        /// <summary>
        /// Değerin geçerli bir Guid olup olmadığını kontrol eder; boş Guid yalnızca allowEmpty ile geçerlidir.
        /// </summary>
        public static bool IsValidGuid(this object value, bool allowEmpty = false) {
            if (value == null || !Guid.TryParse(Convert.ToString(value), out Guid guid)) {
                return false;
            }

            return allowEmpty || guid != Guid.Empty;
        }
    }
}
