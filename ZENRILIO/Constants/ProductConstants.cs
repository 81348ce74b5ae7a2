using ZENRILIO.Extensions;
using System;

namespace ZENRILIO.Constants
{
    /// <summary>
    /// Fixed product identifiers, used as registry subkey names in upper case.
    /// </summary>
    public class ProductConstants
    {
        public static Guid ProductSA4SC=ConversionExtensions.ToGuid("E9782CB4-E30A-4462-B10E-1C9473EFE40C");
        public static Guid ProductZALMEZO = ConversionExtensions.ToGuid("E5FC97B1-5249-424C-86E6-F3829784083C");
        public static Guid ProductSSPR20 = ConversionExtensions.ToGuid("3CB3A66A-E368-4B8C-81C8-7DB97EE26B3F");

        /// <summary>
        /// The key of the products' encrypted settings: the setting ZALMEZO_ENCRYPTION_KEY of the
        /// machine, kept out of the code.
        /// </summary>
        public static string EncryptionKey => Environment.GetEnvironmentVariable("ZALMEZO_ENCRYPTION_KEY");
    }
}
