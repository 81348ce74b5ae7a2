namespace ZENRILIO.Generics
{
    /// <summary>
    /// One lazily created, thread-safe instance of T for the whole process, reached as
    /// Singleton&lt;T&gt;.Instance or, for a class deriving from it, as T.Instance.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static readonly System.Lazy<T> _instance = new System.Lazy<T>(() => new T());

        public static T Instance => _instance.Value;
    }
}
