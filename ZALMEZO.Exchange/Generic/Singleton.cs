namespace ZALMEZO.Exchange.Generic
{
    /// <summary>
    /// The Exchange name of ZENRILIO's Singleton: Singleton&lt;T&gt;.Instance is the same one instance
    /// whichever name reaches it.
    /// </summary>
    public class Singleton<T> : ZENRILIO.Generics.Singleton<T> where T : class, new()
    {
    }
}
