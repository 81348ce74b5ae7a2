/*
 * Repository for t_Lookups that adds log lookup retrieval and a log management search driven by
 * SearchLogManagementDto.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Interfaces.Base;

namespace ZALMEZO.Data.Interfaces;

public interface ILookupsRepository : IGenericRepository<t_Lookups>
{
    Task<ResultItem> GetLogLookups();
    Task<ResultItem> SearchLogManagement(SearchLogManagementDto searchDto);
}
