/*
 * Reads per-request data (the logged-in user, the language and the client IP) from the current
 * HttpContext, found through ServiceHelper, and reads option values through it too. Each property
 * resolves anew on every access. The user and IP members fall back to an empty value when there is
 * no request.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Items;
using Microsoft.AspNetCore.Http;

namespace ZALMEZO.Data.Helpers
{
    public static class SessionHelper
    {
        private static HttpContext HttpContext => ServiceHelper.GetHttpContextAccessor()?.HttpContext;

        private static LocalizationItem Localization => ServiceHelper.GetOptions<LocalizationItem>();

        public static GeneralSettingsOptionsItem GeneralSettings => ServiceHelper.GetOptions<GeneralSettingsOptionsItem>();

        private static HttpRequest Request => HttpContext?.Request;

        public static LoginUserGroupItem User => GetUser();

        public static LoginUserGroupItem GetUser()
        {
            // Outside a request, or when Items holds no LoginUserGroupItem under this key, an
            // empty item is returned, so callers never get null.
            var loginUserGroupItem = HttpContext?.Items["LoginUserGroupItem"] as LoginUserGroupItem;

            if (loginUserGroupItem is null)
            {
                return new LoginUserGroupItem();
            }

            return loginUserGroupItem;
        }

        public static string Language
        {
            get
            {
                string language =  Request?.Headers["Accept-Language"];

                // The whole header must match a listed code, so a plain "en-US" is kept but
                // "en-US,en;q=0.9" falls back to the default language.
                if (!LocalizationConstants.Languages.Contains(language))
                {
                    return Localization.DefaultLanguage;
                }

                return language;
            }
        }

        public static string GetIp()
        {
            // Convert.ToString turns a null address into an empty string.
            string ipString = Convert.ToString(HttpContext?.Connection.RemoteIpAddress);

            if (ipString.IsNullOrEmpty())
            {
                ipString = string.Empty;
            }

            return ipString;
        }
    }
}
