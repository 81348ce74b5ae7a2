/*
 * Offers null-tolerant helpers for file and directory paths, a file-name cleaner, a SHA1 file
 * checksum, and a byte container format with its reader. ToEncryptFile encrypts bytes through a
 * temporary file, then wraps the ciphertext between a header and a trailing signature.
 * ToDecryptFile parses that header to recover the signature text and the password, checks the
 * trailer, and decrypts through another temporary file. Both sides rely on header characters being
 * single-byte, so that character positions equal byte offsets.
 */
using ZENRILIO.Base;
using ZENRILIO.Generics;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZENRILIO.Extensions {

    public static class FileExtensions {

        /// <summary>
        /// Gelen dizinin varlığının kontrol edip, true/false döndürür-
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsExists(this string fileName) {
            if (ZENRILIO.Extensions.StringExtensions.IsNullOrEmpty(fileName)) {
                return false;
            }

            return File.Exists(fileName);
        }

        /// <summary>
        /// Dizinin varlığını kontrol edip, true/false döndürür.
        /// </summary>
        /// <param name="dirName"></param>
        /// <returns></returns>
        public static bool IsDirectoryExists(this string dirName) {
            if (ZENRILIO.Extensions.StringExtensions.IsNullOrEmpty(dirName)) {
                return false;
            }

            return Directory.Exists(dirName);
        }

        /// <summary>
        /// // file attribute pathine, dışarıdan gelen dizine append eder
        /// </summary>
        /// <param name="file">Attach yapılacak dizin.</param>
        /// <param name="toAttachPath">Kaynak Dizin</param>
        /// <returns></returns>
        public static string ToAttachPath(this string file, string toAttachPath) {
            if (ZENRILIO.Extensions.StringExtensions.IsNullOrEmpty(file)) {
                return toAttachPath;
            }

            // A leading backslash would make the second argument rooted, and Path.Combine would
            // then drop the first one, so leading backslashes are stripped before whitespace is
            // trimmed; e.g. "\a.txt" under "C:\data" gives "C:\data\a.txt".
            return Path.Combine(toAttachPath, file.TrimStart(new char[] { '\\' }).Trim());
        }

        /// <summary>
        /// Dizini oluşturur.
        /// </summary>
        /// <param name="dirName">Oluşturulacak dizin.</param>
        public static void ToCreateDirectory(this string dirName) {
            if (ZENRILIO.Extensions.StringExtensions.IsNullOrEmpty(dirName)) {
                return;
            }

            // Any failure, such as an invalid path or missing rights, is swallowed, so a caller
            // that needs the directory must check IsDirectoryExists afterwards.
            try {
                if (!dirName.IsDirectoryExists()) {
                    Directory.CreateDirectory(dirName);
                }
            }
            catch { }
        }

        /// <summary>
        /// Dosyanın uzantısız ismini verir.
        /// </summary>
        /// <param name="fileName">Üzeri işlem yapılacak olan Dosya</param>
        /// <returns></returns>
        public static string GetFileNameWithoutExtension(this string fileName) {
            if (ZENRILIO.Extensions.StringExtensions.IsNullOrEmpty(fileName)) {
                return string.Empty;
            }

            return Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Dosyanın ismini döndürür.
        /// </summary>
        /// <param name="fileName">Üzeri işlem yapıalacak olan dosya.</param>
        /// <returns></returns>
        public static string GetFileName(this string fileName) {
            if (ZENRILIO.Extensions.StringExtensions.IsNullOrEmpty(fileName)) {
                return string.Empty;
            }

            return Path.GetFileName(fileName);
        }

        /// <summary>
        /// String ifadeyi Windows sistemlri için düzeltir.
        /// </summary>
        /// <param name="str">Üzerinde işlem yapılacak string ifade.</param>
        /// <returns></returns>
        public static string ToFixFileName(this string str) {
            if (ZENRILIO.Extensions.StringExtensions.IsNullOrEmpty(str)) {
                return string.Empty;
            }

            var safeStr = new StringBuilder();
            var nameStr = str.ToUpperEng().ToLowerEng().Replace(" ", "-").TrimInLine();

            // Only ASCII letters and digits pass, and every other character, including the dashes
            // made from spaces, is written as a dash; e.g. if the loop gets "x-(1).pdf", it builds
            // "x--1--pdf".
            foreach (var c in nameStr) {
                if (c >= 'A' && c <= 'Z') {
                    safeStr.Append(c);
                    continue;
                }

                if (c >= 'a' && c <= 'z') {
                    safeStr.Append(c);
                    continue;
                }

                if (c >= '0' && c <= '9') {
                    safeStr.Append(c);
                    continue;
                }

                safeStr.Append("-");
            }
            var tmpName = safeStr.ToString();
            // One Replace only halves a run, turning "----" into "--", so it repeats until no
            // double dash is left; "x--1--pdf" becomes "x-1-pdf". Leading or trailing dashes stay.
            while (tmpName.IndexOf("--") != -1) {
                tmpName = tmpName.Replace("--", "-");
            }

            if (tmpName.Length >= 248) //windows max length name is 255
            {
                tmpName = tmpName.Left(248);
            }

            var rtnName = tmpName.Trim();
            // The loop writes one character for each character it receives, so this default is
            // used only when nothing reaches the loop.
            if (rtnName.IsNullOrEmpty()) {
                rtnName = "defaultname";
            }

            return rtnName;
        }

        /// <summary>
        /// Dosyanın SHA1 checksum alındığı metodtur.
        /// </summary>
        /// <param name="fileName">SHA1 checksum'u alınmak istenen dizin.</param>
        /// <returns></returns>
        public static string ToSHA1CheckSum(this string fileName) {
            try {

                using (SHA1 sha256 = SHA1.Create()) {
                    // FileShare.Read lets other readers open the file, but no writers, while it is
                    // being hashed.
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                        // The 20-byte digest is returned as Base64 (28 characters), not hex; any
                        // failure, including a missing file or a null name, yields an empty
                        // string.
                        var shaResult = Convert.ToBase64String(sha256.ComputeHash(fileStream)).ToString();
                        fileStream.Close();

                        return shaResult;
                    }
                }
            }
            catch {
                return string.Empty;
            }
        }

        /// <summary>
        /// Verilen sırayı şifreler.
        /// </summary>
        /// <param name="content">Şifrelenmek istenen git.</param>
        /// <param name="password">Şifre</param>
        /// <param name="signSecret">Signature Key.</param>
        /// <returns></returns>
        public static (bool returnResult, string returnMessage, byte[] returnValue) ToEncryptFile(this byte[] content, string password, string signSecret) {

            if (content == null || content.Length == 0
                || password.IsNullOrEmpty()) {
                return (false, "content or password is null", null);
            }

            var message = string.Empty;
            var returnValue = true;
            try {

                var fileName = Guid.NewGuid().ToString();
                string path = Path.Combine(new string[] { Path.GetTempPath() + fileName + ".tmp" });
                CryptoStream CryptoStream = null;
                FileStream fs = null;
                RijndaelManaged RMCrypto = null;

                try {

                    // UnicodeEncoding gives two bytes per character, so an 8-character password
                    // yields 16 bytes; the same bytes serve as both key and IV, so their length
                    // must be one the cipher accepts for both, and a failure here is caught below.
                    byte[] key = new UnicodeEncoding().GetBytes(password);
                    fs = new FileStream(path, FileMode.Create);
                    RMCrypto = new RijndaelManaged();

                    CryptoStream = new CryptoStream(fs, RMCrypto.CreateEncryptor(key, key), CryptoStreamMode.Write);
                    CryptoStream.Write(content, 0, content.Length);
                }
                catch (Exception ex) {
                    returnValue = false;
                    message = ex.Message;
                }
                finally {
                    // Closing the CryptoStream writes the final padded block, so both streams are
                    // closed before the file is read back below.
                    if (CryptoStream != null) {
                        CryptoStream.Close();
                    }

                    if (fs != null) {
                        fs.Close();
                    }
                }

                // The inner catch does not stop the method: if the file was created, the steps
                // below still run and the false flag and message travel in the result; if it was
                // not, ReadAllBytes throws into the outer catch.
                content = File.ReadAllBytes(path);
                var ins = Singleton<Helpers.PasswordHelper>.Instance.GetEncryptPattern(signSecret, password);

                var insRandomString = string.Empty;
                Random rnd = new Random();
                // Random.Next excludes its upper bound, so the count is 5 to 8 and is appended as
                // a single digit; ToDecryptFile's last header step skips a digit's value plus one,
                // which fits this digit followed by its filler bytes.
                int addRndCount = rnd.Next(5, 9);
                insRandomString = ins + addRndCount;
                var rndByteString = new byte[addRndCount];

                for (int i = 0; i < addRndCount; i++) {
                    rndByteString[i] = content[rnd.Next(0, content.Length)];
                }

                var insr = Encoding.UTF8.GetBytes(insRandomString);
                var secret = Encoding.UTF8.GetBytes(signSecret);
                // The output consists of the header text with its count digit, then the filler,
                // then the ciphertext, then the signature text. E.g. a 21-byte header, 6 filler
                // bytes, 32 ciphertext bytes and a 4-byte secret give 63 bytes, with the
                // ciphertext at offsets 27 to 58 and the secret at 59 to 62.
                var endInput = new byte[insr.Length + rndByteString.Length + content.Length + secret.Length];

                Array.Copy(insr, endInput, insr.Length);
                Array.Copy(rndByteString, 0, endInput, insr.Length, rndByteString.Length);
                Array.Copy(content, 0, endInput, insr.Length + rndByteString.Length, content.Length);
                Array.Copy(secret, 0, endInput, insr.Length + rndByteString.Length + content.Length, secret.Length);

                File.Delete(path);
                return (returnValue, message, endInput);

            }
            catch (Exception ex) {
                return (false, ex.Message, null);
            }
        }

        /// <summary>
        /// Verilen sırayı şifreler.
        /// </summary>
        /// <param name="content">Şifrelenmek istenen string.</param>
        /// <param name="password">Şifre</param>
        /// <param name="signSecret">Signature Key.</param>
        /// <returns></returns>
        public static byte[] ToEncryptFile(this string content, string password, string signSecret) {

            if (string.IsNullOrEmpty(content)) {
                return null;
            }

            // Any encryption failure, including one flagged only by the inner catch, becomes null
            // here, and the message is dropped.
            var encrypted = content.ToByteArray().ToEncryptFile(password, signSecret);
            return encrypted.returnResult ? encrypted.returnValue : null;
        }

        /// <summary>
        /// Şifrelenmiş dosyaların şifrelerini çözme
        /// </summary>
        /// <param name="content">Şifreyi çözülmek isteyen byte array veri</param>
        public static (bool returnResult, string returnMessage, byte[] returnValue) ToDecryptFile(this byte[] content) {

            if (content == null || content.Length == 0) {
                return (false, "content is null", null);
            }

            var message = string.Empty;
            var returnValue = true;
            CryptoStream crypto = null;
            var plainBytes = new byte[0];

            try {
                StringBuilder insignature = new StringBuilder();
                StringBuilder inspsw = new StringBuilder();

                // The whole buffer is decoded only to read the header; positions found in this
                // string are later used as byte offsets, which holds only while every header
                // character took one byte, as ASCII does.
                string insContent = Encoding.UTF8.GetString(content);

                int ik = 0;
                int insTakenValue = 3;
                int tryfind = 1;

                // tryfind advances once per pass, so each of the six cases runs at most once, in
                // order, reading a digit at the current position; later passes match no case. A
                // non-digit or an index past the end throws and is reported through the catch.
                for (int i = 0; i < insContent.Length; tryfind++, i++) // 1.ci normal - icindeki sayi dizi adedi
                {
                    switch (tryfind) {
                        case 1: {
                                // The first digit is itself a position: a '4' at index 0 makes the
                                // next pass start at index 5.
                                i = Convert.ToInt32(insContent[i].ToString());
                                break;
                            }

                        case 2: {
                                int sayac = 0;
                                int z = i + 1;
                                // The digit gives how many signature characters follow, each
                                // trailed by three skipped characters: a '3' at index 5 takes
                                // indexes 6, 10 and 14, and the next pass starts at 18.
                                for (; sayac < Convert.ToInt32(insContent[i].ToString()); z += insTakenValue + 1, sayac++) {
                                    insignature.Append(insContent[z].ToString());
                                }

                                i = (z - 1);
                                break;
                            }

                        case 3: {
                                // Skips as many characters as the digit says; a '2' at index 18
                                // moves the next pass to 21.
                                i += Convert.ToInt32(insContent[i].ToString());
                                break;
                            }


                        case 4: {
                                int sayac = 0;
                                int z = i + 1;
                                // Uses the same stepping as the signature case, but the collected
                                // characters form the password used as key and IV below.
                                for (; sayac < Convert.ToInt32(insContent[i].ToString()); z += insTakenValue + 1, sayac++) {
                                    inspsw.Append(insContent[z].ToString());
                                }

                                i = (z - 1);
                                break;
                            }

                        case 5: {
                                i += Convert.ToInt32(insContent[i].ToString());
                                break;
                            }

                        case 6: {
                                // ik becomes this digit's index plus its value plus one; e.g. a
                                // '6' at index 40 gives 47, which is the first ciphertext byte
                                // when the digit is followed by that many filler bytes.
                                i += Convert.ToInt32(insContent[i].ToString());
                                i = i + 1;
                                ik = i;
                                break;
                            }
                    }
                }

                // The ciphertext lies between ik and the trailing signature, whose byte length is
                // taken as its character count.
                byte[] arContent = new byte[content.Length - ik - insignature.Length];
                Array.Copy(content, ik, arContent, 0, arContent.Length);
                var signature = string.Empty;
                var byteSignature = new byte[insignature.Length];

                for (int i = content.Length - insignature.Length, j = 0; i < content.Length; i++, j++) {
                    byteSignature[j] = content[i];
                }

                signature = Encoding.UTF8.GetString(byteSignature);
                // A mismatch returns null, whereas exceptions return the empty plainBytes array
                // with a false flag.
                if (insignature.ToString() != signature) {
                    return (false, "Signature mismatch failed", null);
                }

                var fileName = Guid.NewGuid().ToString();
                var path = Path.Combine(new string[] { Path.GetTempPath() + fileName + ".txt" });
                FileStream fs1 = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

                fs1.Write(arContent, 0, arContent.Length);
                fs1.Close();

                FileStream fs = new FileStream(path, FileMode.Open);
                // These are the same UTF-16 bytes used as both key and IV in ToEncryptFile, so
                // decryption succeeds only if the header carries the password given there.
                byte[] key = new UnicodeEncoding().GetBytes(inspsw.ToString());
                var rijndael = new RijndaelManaged();

                // The plain bytes are taken as they are, so binary content comes back unchanged.
                using (crypto = new CryptoStream(fs, rijndael.CreateDecryptor(key, key), CryptoStreamMode.Read)) {
                    using (var plain = new MemoryStream()) {
                        crypto.CopyTo(plain);
                        plainBytes = plain.ToArray();
                    }
                }

                // The file is deleted only after the using block, because disposing the
                // CryptoStream also closes fs, which would otherwise keep the file open.
                File.Delete(path);
            }
            catch (Exception ex) {
                returnValue = false;
                message = ex.Message;
            }
            finally {
                if (crypto != null) {
                    crypto.Flush();
                }

                if (crypto != null) {
                    crypto.Close();
                }
            }

            return (returnValue, message, plainBytes);
        }

        /// <summary>
        /// Byte Arrray veriyi bir dosyaya atar.
        /// </summary>
        /// <param name="byteArray">Yazılacak byte array veri.</param>
        /// <param name="fileName">Bilgilerin yazılacağı dosya.</param>
        /// <returns></returns>
        public static bool ByteArrayToFile(this byte[] byteArray, string fileName) {
            try {
                // FileMode.Create replaces an existing file; any failure, including a null array
                // or a null name, gives false.
                using (FileStream fStream = new FileStream(fileName, FileMode.Create, FileAccess.Write)) {
                    fStream.Write(byteArray, 0, byteArray.Length);
                }
                return true;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Dosyanın uzantısını döndürür.
        /// </summary>
        /// <param name="fileName">Uzantısı alınacak olan dosya.</param>
        /// <returns></returns>
        public static string GetExtension(this string fileName) {
            if (fileName.IsNullOrEmpty()) {
                return string.Empty;
            }

            // The returned extension includes the dot, e.g. "a.tar.gz" gives ".gz".
            return Path.GetExtension(fileName);
        }
    }
}
