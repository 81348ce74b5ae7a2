using ZENRILIO.Base;
using ZENRILIO.Generics;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace ZENRILIO.Extensions {

    public static class CryptoExtensions {

        /// <summary>
        /// Verilen sırayı AES'ye göre encrypt eder
        /// </summary>
        /// <param name="str">Şifreleme yapılacak olan String Değer</param>
        /// <param name="secretKey">Şifreleme 16 karakterlik bir tanımlayıcıya ihtiyaç duyar.</param>
        /// <returns></returns>
        public static string ToEncrypt(this string str, string secretKey = "") {
            if (ZENRILIO.Extensions.StringExtensions.IsNullOrEmpty(secretKey)) {
                secretKey = Constants.ProductConstants.EncryptionKey;
            }

            return Singleton<Helpers.CryptoHelper>.Instance.EncryptStringAES(str, secretKey);
        }

        /// <summary>
        /// Verilen sırayı AES'ye göre decrypt eder.
        /// </summary>
        /// <param name="str">Şifre çözma işlemi yapılacak olan String Değer.</param>
        /// <param name="secretKey">Şifre çözme işlemi 16 karakterlik bir tanımlayıcıya ihtiyaç duyar.</param>
        /// <returns></returns>
        public static string ToDecrypt(this string str, string secretKey = "") {
            try {
                if (ZENRILIO.Extensions.StringExtensions.IsNullOrEmpty(secretKey)) {
                    secretKey = Constants.ProductConstants.EncryptionKey;
                }

                return Singleton<Helpers.CryptoHelper>.Instance.DecryptStringAES(str, secretKey);
            }
            catch {
                return str;
            }
        }

        /// <summary>
        /// String değer için 256 bit key output'u döndürür.
        /// </summary>
        /// <param name="str">Encoder işlemi yapılacak olan String Değer.</param>
        /// <param name="salt">Tanımlayıcı.</param>
        /// <returns></returns>
        public static string ToHash(this string str, string salt = "") {

            if (string.IsNullOrEmpty(str)) {
                return string.Empty;
            }

            using (var sha256 = new SHA256Managed()) {
                byte[] bytes = Encoding.UTF8.GetBytes(str + salt);
                return BitConverter.ToString(sha256.ComputeHash(bytes)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// String Veriyi Secure String'e Çevirir.
        /// </summary>
        /// <param name="val">Çevrilmek istenen değer.</param>
        /// <returns></returns>
        public static SecureString ToSecureString(this string val) {
            if (val.IsNullOrEmpty()) {
                throw new ArgumentNullException("null value");
            }

            SecureString secureString = new SecureString();
            foreach (char item in val) {
                secureString.AppendChar(item);
            }

            secureString.MakeReadOnly();
            return secureString;
        }
    }
}
