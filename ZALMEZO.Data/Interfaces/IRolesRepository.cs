/*
 * Repository for t_Roles that adds a lookup taking a list of Guids.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Interfaces.Base;

namespace ZALMEZO.Data.Interfaces;

public interface IRolesRepository : IGenericRepository<t_Roles>
{
    Task<ResultItem> GetByRolesName(List<Guid> guids);
}
