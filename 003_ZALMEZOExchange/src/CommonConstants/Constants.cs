/*
 * Exposes the shared product Guid under the Exchange project's constants class.
 */
using System;
using ZALMEZO.Common.Constants;

namespace ZALMEZO.Exchange.CommonConstants
{
    public static class Constants
    {
        public static readonly Guid ZALMEZOProductGuid = GuidConstants.ZALMEZOProductGuid;
    }
}
