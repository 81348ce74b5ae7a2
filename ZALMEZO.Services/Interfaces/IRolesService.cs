/*
 * Declares role-name lookups, by guid list or all at once, returning ResultItem.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces.Base;

namespace ZALMEZO.Services.Interfaces;

public interface IRolesService<TDto> : IServiceBase
{
    Task<ResultItem> GetByRolesName(List<Guid> guids);
    Task<ResultItem> UIGetAllRolesName();
}
