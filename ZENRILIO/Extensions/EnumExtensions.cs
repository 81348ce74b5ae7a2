using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace ZENRILIO.Extensions {

    public static class EnumExtensions {

        /// <summary>
        /// Object değeri enum'a çevirir.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="o"></param>
        /// <returns></returns>
        public static T ToEnum<T>(this object o) {
            if (o == null) {
                return default(T);
            }

            return (T)Enum.Parse(typeof(T), Convert.ToString(o));
        }

        /// <summary>
        /// DisplayName Attribute'unin Sahip enum'lar için değerleri Display Name olarak döndürür
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetDisplayName(this System.Enum enumValue) {
            var displayAttribute = enumValue.GetType().GetMember(enumValue.ToString()).First().GetCustomAttribute<DisplayAttribute>();

            if (displayAttribute != null) {
                return displayAttribute.GetName();
            }

            return string.Empty;
        }
    }
}
