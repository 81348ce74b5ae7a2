namespace ZENRILIO.Constants
{
    public class SqlConstants
    {
        /// <summary>
        /// Kept as a string so it can be placed directly in connection text.
        /// </summary>
        public const string DefaultSqlPort = "1433";
    }
}
