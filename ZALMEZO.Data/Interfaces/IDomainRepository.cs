/*
 * Extends the generic repository for t_Domains with a lookup by Guid.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Interfaces.Base;

namespace ZALMEZO.Data.Interfaces;

public interface IDomainRepository : IGenericRepository<t_Domains>
{
    Task<ResultItem> GetByGuid(Guid guid);
}
