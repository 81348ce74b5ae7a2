using System;
using System.Linq;
using System.Runtime.Caching;
using ZALMEZO.Common.Enums;

namespace ZALMEZO.Common.Helpers
{
    /// <summary>
    /// The process-wide in-memory cache.
    /// </summary>
    public static class CacheHelper
    {
        private static MemoryCache _cache = new MemoryCache("ZALMEZO");

        /// <summary>
        /// The cached value, or default(T) when the key is absent, expired or of another type.
        /// </summary>
        public static T Get<T>(string key)
        {
            return _cache.Get(key) is T value ? value : default;
        }

        public static void Set<T>(string key, T value, CacheDurationEnum duration)
        {
            if (value == null)
            {
                Remove(key);
                return;
            }

            _cache.Set(key, value, DateTimeOffset.Now.Add(ToTimeSpan(duration)));
        }

        public static void Remove(string key)
        {
            _cache.Remove(key);
        }

        public static void ClearAll()
        {
            foreach (var key in _cache.Select(x => x.Key).ToList())
            {
                _cache.Remove(key);
            }
        }

        private static TimeSpan ToTimeSpan(CacheDurationEnum duration)
        {
            return duration switch
            {
                CacheDurationEnum.Microsoft => TimeSpan.FromMinutes(60),
                CacheDurationEnum.TwelveHours => TimeSpan.FromHours(12),
                CacheDurationEnum.Day => TimeSpan.FromDays(1),
                _ => TimeSpan.FromDays(7)
            };
        }
    }
}
