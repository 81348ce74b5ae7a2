/*
 * Declares a credential check against a domain with an SMS flag, plus lookup of a user's group
 * guids.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Services.Interfaces.Base;

namespace ZALMEZO.Services.Interfaces;

public interface IUsersService : IServiceBase
{
    Task<ResultItem> CheckCredentials(LoginRequestItem dto, t_DomainsDto domains, bool isSmsEnabled);
    Task<List<Guid>> GetGroupInfoByUserGuid(Guid userObjectGuid, t_DomainsDto domain);
}
