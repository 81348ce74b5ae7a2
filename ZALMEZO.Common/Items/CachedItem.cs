using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Helpers;

namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// Creating one puts the value into the cache under the key for the duration.
    /// </summary>
    public class CachedItem<T>
    {
        public CachedItem(string key, T value, CacheDurationEnum duration)
        {
            Key = key;
            Value = value;
            CacheHelper.Set(key, value, duration);
        }

        public string Key { get; }

        public T Value { get; }
    }
}
