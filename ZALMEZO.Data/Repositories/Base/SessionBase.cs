/*
 * Holds the session's logged-in user, taken from SessionHelper when an instance is constructed.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Helpers;

namespace ZALMEZO.Data.Repositories.Base
{
    public class SessionBase
    {
        public readonly LoginUserGroupItem CurrentUser = SessionHelper.User;
    }
}
