using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Services.Interfaces.Base;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Interfaces
{
    /// <summary>
    /// Role-to-user and role-to-group mappings together with the directory queries used to build
    /// them.
    /// </summary>
    public interface IRolesMapService<TDto> : IServiceBase
    {
        /// <summary>
        /// This interface is used to retrieve a record based on the roleGuid
        /// </summary>
        /// <returns>ResultItem</returns>
        public Task<ResultItem> GetRoleMapsByRoleGuid(string roleGuid);

        /// <summary>
        /// This interface is used to GetUsersAndGroupsByDomain
        /// </summary>
        /// <returns>ResultItem</returns>
        public Task<ResultItem> GetUsersAndGroupsByDomain(AdGetUsersAndGroupsByDomainItem searchItem);
                
        /// <summary>
        /// This interface is used AddUserAndRoleMap
        /// </summary>
        /// <returns>ResultItem</returns>
       public Task<ResultItem> AddUserAndRoleMap(RoleMapAndUserItem item);

        /// <summary>
        /// This interface is used DeleteAll
        /// </summary>
        /// <returns>ResultItem</returns>
        public Task<ResultItem> DeleteAll(long[] arr);

        /// <summary>
        /// This interface is used GetOUList
        /// </summary>
        /// <returns>ResultItem</returns>
        public Task<ResultItem> GetOUList(string filter);
    }
}
