using System.Reflection;

namespace ZENRILIO.Extensions {

    public static class ObjectExtensions {

        /// <summary>
        /// Set a property value of an object and returns it
        /// </summary>
        public static object ToSetProperty(this object obj, string property, object value) {
            var propInfo = obj.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.Instance);
            if (propInfo.IsNotNull() && propInfo.CanWrite) {
                propInfo.SetValue(obj, value, null);
            }
            return obj;
        }

        /// <summary>
        /// Objenin Null Olup Olmadığını Kontrol Eder.
        /// </summary>
        /// <param name="obj">Kontrol edilmek istenen değer.</param>
        /// <returns></returns>
        public static bool IsNull(this object obj) {
            return obj == null;
        }
        
        /// <summary>
        /// Objenin Null Olmadığını Kontrol Eder.
        /// </summary>
        /// <param name="obj">Kontrol edilmek istenen değer.</param>
        /// <returns></returns>
        public static bool IsNotNull(this object obj) {
            return !(obj.IsNull());
        }

        /// <summary>
        /// String ifadenin içeriğinin null/empty olup olmadığını kontrol eder.
        /// </summary>
        /// <param name="obj">Null yada Empty kontrolü gerçekleştirilecek metin.</param>
        /// <returns></returns>
        public static bool IsNotNull(this string obj) {
            return !(obj.IsNullOrEmpty());
        }
    }
}
