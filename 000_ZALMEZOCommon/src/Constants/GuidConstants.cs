using System;
using ZENRILIO.Constants;

namespace ZALMEZO.Common.Constants
{
    public static class GuidConstants
    {
        /// <summary>
        /// The product's id; its text is also the key of the product's encrypted settings.
        /// </summary>
        public static readonly Guid ZALMEZOProductGuid = ProductConstants.ProductZALMEZO;
    }
}
