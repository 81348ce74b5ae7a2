using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace ZENRILIO.Extensions {
    public static class ConversionExtensions {

        static string decimalSeparator, groupSeparator, currencySymbol, currencySeparator, dateSeparator, timeSeparator;

        static ConversionExtensions() {
            decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            groupSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator;
            currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
            currencySeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            dateSeparator = Thread.CurrentThread.CurrentCulture.DateTimeFormat.DateSeparator;
            timeSeparator = Thread.CurrentThread.CurrentCulture.DateTimeFormat.TimeSeparator;
        }

        /// <summary>
        /// Boolean veriyi, belirtilen değere göre kontrol eder ve bool olarak döndürür. Default değer "YES" olur.
        /// </summary>
        /// <param name="val">Gelen değer</param>
        /// <param name="ifTrue">Kıyaslanan değer</param>
        /// <returns></returns>
        public static bool ToBoolMean(this string val, string ifTrue = "YES") {
            if (val == null)
                return false;

            return val.ToUpper() == ifTrue.ToUpper();
        }

        /// <summary>
        /// Gelen değeri 1 ile kıyaslar.
        /// </summary>
        /// <param name="val"></param>
        public static bool ToBoolMean(this int val) {
            return val == 1;
        }

        /// <summary>
        /// Gelen değeri 1 ile kıyaslar.
        /// </summary>
        /// <param name="val"></param>
        public static bool ToBoolMean(this long val) {
            return val == 1;
        }

        /// <summary>
        /// Int değere çevirirken, default değer girilebilecek şekilde parse etme
        /// </summary>
        /// <param name="str">Parse edilmek istenen değer.</param>
        /// <param name="defValue">Default Değer.</param>
        /// <returns></returns>
        public static int ToIntDef(this string str, int defValue) {
            if (str.IsNullOrEmpty())
                return defValue;

            var val = defValue;
            try {
                val = int.Parse(str.Replace('.', ','));
            }
            catch {
                val = defValue;
            }
            return val;
        }

        /// <summary>
        /// Object veriyi Int'e çevirme
        /// </summary>
        /// <param name="obj">Çevrilmek istenen veri.</param>
        /// <param name="defValue">Default Değer</param>
        /// <returns></returns>
        public static int ToIntDef(this object obj, int defValue) {
            if (obj == null) {
                return defValue;
            }
            int val = defValue;

            try {
                val = int.Parse(obj.ToString().Replace('.', ','));
            }
            catch (Exception) {
                val = defValue;
            }
            return val;
        }

        /// <summary>
        /// String veriyi Long'e çevirme
        /// </summary>
        /// <param name="str">Çevrilmek istenen veri.</param>
        /// <param name="defValue">Default Değer.</param>
        /// <returns></returns>
        public static long ToLongDef(this string str, long defValue = 0) {
            if (str.IsNullOrEmpty())
                return defValue;

            var val = defValue;
            try {
                val = long.Parse(str);
            }
            catch {
                val = defValue;
            }
            return val;
        }

        /// <summary>
        /// Object veriyi Long'e çevirme
        /// </summary>
        /// <param name="obj">Çevrilmek istenen veri.</param>
        /// <param name="defValue">Default Değer</param>
        /// <returns></returns>
        public static long ToLongDef(this object obj, long defValue) {
            if (obj == null) {
                return defValue;
            }

            long val = defValue;
            try {
                val = long.Parse(obj.ToString());
            }
            catch {
                val = defValue;
            }

            return val;
        }

        /// <summary>
        /// Gelen Veri Belirtilen aralıklar dışında kalıyorsa default değeri döndürür.
        /// </summary>
        /// <param name="value">Kıyaslanan değer.</param>
        /// <param name="min">Minimum Değer</param>
        /// <param name="max">Maksimum Değer</param>
        /// <param name="def">Default Değer.</param>
        /// <returns></returns>
        public static int ToDef(this int value, int min, int max, int def) {
            if (!value.IsValidRange(min, max))
                value = def;

            return value;
        }

        /// <summary>
        /// String ifade üzerinde, gelen condition değerini replace eder.
        /// </summary>
        /// <param name="str">Üzerine Replace edilecek değer.</param>
        /// <param name="val">Transform edilecek değer.</param>
        /// <returns></returns>
        public static string Repx(this string str, string val) {
            if (str.IsNullOrEmpty())
                return str;

            if (val == null)
                return str;

            str = str.Replace("@", val);
            return str;
        }

        /// <summary>
        /// Date veriyi GG.AA.YY şeklinde gösterir.
        /// </summary>
        /// <param name="date">Çevrilmek istenen tarih</param>
        /// <returns></returns>
        public static string ToDateDMY(this string date) {
            if (date.IsNullOrEmpty())
                return "00" + dateSeparator + "00" + dateSeparator + "0000";
            try {
                DateTime dt = new DateTime();
                dt = Convert.ToDateTime(date);
                return string.Format("{0:00}{1}{2:00}{3}{4:0000}", dt.Day, dateSeparator, dt.Month, dateSeparator, dt.Year); // dd.mm.yyyy;
            }
            catch {
                return "00@00@0000".Repx(dateSeparator);
            }
        }

        /// <summary>
        /// ByteArray veriyi stringe çevirir.
        /// </summary>
        /// <param name="byteArray">Çevrilmek istenen byte array veri.</param>
        /// <param name="includeShowPrefix">Başlığa 0x eklensin mi ?</param>
        /// <returns></returns>
        public static string ByteArrayToString(this byte[] byteArray, bool includeShowPrefix) {
            try {
                if (byteArray == null)
                    return string.Empty;

                var output = new StringBuilder(byteArray.Length * 2);
                foreach (byte item in byteArray)
                    output.AppendFormat("{0:X2}", item);

                if (includeShowPrefix)
                    return "0x" + output.ToString();

                return output.ToString();

            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Para formatındaki veriyi, DB'de kullanılabilicek formata çevirir.
        /// </summary>
        /// <param name="money">Üzerine replace işlemi yapılacak değer</param>
        /// <returns></returns>
        public static string ToMoneyBase(this double money) {
            return money.ToString().Replace(groupSeparator, string.Empty).Replace(decimalSeparator, ".");
        }

        /// <summary>
        /// İki sınıfı eşleme işlemi yapar.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        private static void MatchAndMap<TSource, TDestination>(this TSource source, TDestination destination)
             where TSource : class, new()
             where TDestination : class, new() {
            if (source != null && destination != null) {
                var sourceProperties = source.GetType().GetProperties().ToList();
                var destinationProperty = destination.GetType().GetProperties().ToList();
                foreach (PropertyInfo sourceProperty in sourceProperties) {
                    PropertyInfo destinationProperties = destinationProperty.Find(item => item.Name == sourceProperty.Name);
                    if (destinationProperties != null)
                        try {
                            destinationProperties.SetValue(destination, sourceProperty.GetValue(source, null), null);
                        }
                        catch { }
                }
            }
        }

        /// <summary>
        /// İki sınıfı eşleme işlemi yapar.
        /// </summary>
        /// <typeparam name="TDestination"></typeparam>
        /// <param name="mapSource"></param>
        /// <returns></returns>
        public static TDestination ToMap<TDestination>(this object mapSource) where TDestination : class, new() {
            var destination = new TDestination();
            mapSource.MatchAndMap(destination);
            return destination;
        }

        /// <summary>
        /// String veriyi, byte array'e çevirir.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] ToByteArray(this string str) {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(str);
        }

        /// <summary>
        /// Gönderilen veriyi MB'a çevirir.
        /// </summary>
        /// <param name="orjLength"></param>
        /// <returns></returns>
        public static string ToMB(this double orjLength) {
            try {
                if (orjLength < 0)
                    return string.Empty;

                String[] sufType = { "Byte", "KB", "MB", "GB", "TB" };
                var index = 0;
                double transLength = orjLength;

                while (transLength >= 1024 && index < sufType.Length - 1) {
                    index++;
                    transLength /= 1024;
                }

                return $"{Math.Round(transLength, 2)} {sufType[index]}";
            }
            catch (Exception) {
                return $"{orjLength} Bytes";
            }
        }

        /// <summary>
        /// Guid verisinin, sunucu tarafında filtreleme yapılabilicek hale getirir.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string ToOctectString(this Guid guid) {
            try {
                Byte[] bytes = guid.ToByteArray();
                StringBuilder octectString = new StringBuilder();

                foreach (Byte by in bytes) {
                    octectString.Append(@"\" + by.ToString("x2"));
                }

                return octectString.ToString();
            }
            catch {
                return string.Empty;
            }
        }

        /// <summary>
        /// String Guid veriyi çevirir
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static Guid ToGuid(this string guid) {
            try {
                Guid result;
                if (Guid.TryParse(guid, out result)) {
                    return result;
                }

                return Guid.Empty;
            }
            catch {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Object Guid veriyi çevirir
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static Guid ToGuid(this object guid) {
            try {
                Guid result;
                if (Guid.TryParse(Convert.ToString(guid), out result)) {
                    return result;
                }

                return Guid.Empty;
            } catch {
                return Guid.Empty;
            }
        }
    }
}
