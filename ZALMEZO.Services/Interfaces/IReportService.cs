using ZALMEZO.Common.Items;
using ZALMEZO.Common.Items.FastReport.RequestItem;
using ZALMEZO.Services.Interfaces.Base;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Interfaces
{
    /// <summary>
    /// Uploading, listing and rendering report files, plus reading report parameters by the
    /// report's GUID.
    /// </summary>
    public interface IReportService<TDto> : IServiceBase
    {
        /// <summary>
        /// This is interface is used to add a report file
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> AddReportAsync(IFormFile fromFile);

        /// <summary>
        /// This is interface is used to retrieve all the records
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> GetAllReportLookup();

        /// <summary>
        /// This is interface is used to retrieve the fastReport file by reportGuid
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> ShowReportByGuid(FRRequestItem request);

        /// <summary>
        /// This is interface is used to retrieve report parameters 
        /// </summary>
        /// <returns>ResultItem</returns>
        Task<ResultItem> GetReportParametersByGuid(string reportGuid);
    }
}
