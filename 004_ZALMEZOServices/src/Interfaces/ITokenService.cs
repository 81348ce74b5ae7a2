using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces.Base;

namespace ZALMEZO.Services.Interfaces;

public interface ITokenService : IServiceBase
{
    /// <summary>
    /// Returns the token together with a flag telling the caller the user's password has expired.
    /// </summary>
    Task<(string token, bool passwordExpired)> GetTokenAsync(LoginUserGroupItem item);
}
