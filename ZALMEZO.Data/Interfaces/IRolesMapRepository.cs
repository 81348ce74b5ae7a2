/*
 * Repository for t_RolesMap that adds retrieval of all role maps, a batch add from a list of DTOs
 * and a batch delete taking an array of longs.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Interfaces.Base;

namespace ZALMEZO.Data.Interfaces;

public interface IRolesMapRepository : IGenericRepository<t_RolesMap>
{
    Task<ResultItem> GetAllRoleMaps();
    Task<ResultItem> AddRolesByList(List<t_RolesMapDto> roleMaps);
    Task<ResultItem> DeleteRolesByList(long[] arr);
}
