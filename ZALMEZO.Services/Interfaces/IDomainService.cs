using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Services.Interfaces.Base;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Interfaces
{

    /// <summary>
    /// Directory domain configuration and connection checks, including the list used on the login
    /// screen.
    /// </summary>
    public interface IDomainService<TDto> : IServiceBase
    {
        /// <summary>
        /// This interface is used to retrieve all the records for login
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> GetAllForLogin();

        /// <summary>
        /// This interface is used to add the records
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> Add(t_DomainsDto obj);

        /// <summary>
        /// This interface is used to retrieve all the records
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> GetAll();

        /// <summary>
        /// This interface is used to update the record
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> Update(t_DomainsDto obj);

        /// <summary>
        /// This interface is used to check the connection
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> ConnectionTest(t_DomainsDto obj);

        /// <summary>
        /// This interface is used to delete a record based on the Guid
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> DeleteById(string guid);

        /// <summary>
        /// This interface clears the manually saved AD info.
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> CurrentClearDomainInfo();
    }
}
