using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces.Base;

namespace ZALMEZO.Services.Interfaces;

public interface ITokenService : IServiceBase
{
    /// <summary>
    /// Returns the token together with a flag telling whether it could be made.
    /// </summary>
    Task<(string TokenHandler, bool Result)> GetTokenAsync(LoginUserGroupItem item);
}
