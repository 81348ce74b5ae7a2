using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Interfaces.Base;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Interfaces
{
    /// <summary>
    /// Lookup data and search for the log management screens.
    /// </summary>
    public interface ILookupService<TEntity> : IServiceBase
    {
        /// <summary>
        /// This is a method to  Get LogLookups
        /// </summary>
        /// <returns>ResultItem</returns>
        public Task<ResultItem> GetLogLookups();

        /// <summary>
        /// This is a method to  Search Log Management
        /// </summary>
        /// <returns>ResultItem</returns>
        public Task<ResultItem> SearchLogManagement(SearchLogManagementDto searchDto);

    }
}
