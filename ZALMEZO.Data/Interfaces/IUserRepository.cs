/*
 * Repository for t_Users that adds a lookup by user Guid and a batch add from a list of
 * t_UsersDto.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Interfaces.Base;

namespace ZALMEZO.Data.Interfaces;

public interface IUserRepository : IGenericRepository<t_Users>
{
    Task<ResultItem> GetByGuid(Guid userGuid);
    Task<ResultItem> AddList(List<t_UsersDto> users);
}
