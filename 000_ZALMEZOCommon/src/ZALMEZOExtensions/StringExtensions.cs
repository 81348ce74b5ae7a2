namespace ZALMEZO.Common.ZALMEZOExtensions
{
    /// <summary>
    /// The string members ZALMEZO adds to ZENRILIO.Extensions.StringExtensions (IsNullOrEmpty,
    /// ToLowerEng and the others are there).
    /// </summary>
    public static class StringExtensions
    {
        public static bool IsNotNullOrEmpty(this string str)
        {
            return !string.IsNullOrEmpty(str);
        }
    }
}
