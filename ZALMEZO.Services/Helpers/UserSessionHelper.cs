using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Items;
using Microsoft.AspNetCore.Http;
using System.Net;

namespace ZALMEZO.Services.Helpers
{
    public class UserSessionHelper
    {

        public UserSessionHelper()
        {

        }

        /// <summary>
        /// The cache key of a signed-in user, derived from the domain and the SAM account name, so
        /// users with the same name in different domains have entries of their own.
        /// </summary>
        public static string CacheKey(LoginUserGroupItem loginUserGroupItem) => $"ZALMEZO-SetUser-{loginUserGroupItem.DomainObjectGuid}-{loginUserGroupItem.User.SamAccountName}";

        public ResultItem SetUser(HttpContext context, LoginUserGroupItem loginUserGroupItem)
        {
            try
            {
                var cachedKey = CacheKey(loginUserGroupItem);
                // Also stored on the request so later code in the same request can read it without
                // going to the cache.
                context.Items["LoginUserGroupItem"] = loginUserGroupItem;

                CachedItem<LoginUserGroupItem> userCache = new CachedItem<LoginUserGroupItem>(cachedKey, loginUserGroupItem, CacheDurationEnum.Microsoft);

                return new ResultItem(resultStatus: true,
                data: null,
                message: "",
                httpStatusCode: HttpStatusCode.OK,
                customCode: "");
            }
            catch
            {
                // Failure still reports HTTP OK; only resultStatus shows the error.
                return new ResultItem(resultStatus: false,
                    data: null,
                    message: "",
                    httpStatusCode: HttpStatusCode.OK,
                    customCode: "");
            }
        }
    }
}
