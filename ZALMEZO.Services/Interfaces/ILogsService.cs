using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces.Base;
using System.Threading.Tasks;
using static ZALMEZO.Common.Constants.GuidConstants;

namespace ZALMEZO.Services.Interfaces
{
    /// <summary>
    /// Stores application logs and event logs in the database.
    /// </summary>
    public interface ILogsService<TDto> : IServiceBase
    {
        /// <summary>
        /// This is interface is used add logs to the database
        /// </summary>
        /// <returns>ResultItem</returns>      
        Task<ResultItem> Add(Domain.Entities.t_Logs obj);
        /// <summary>
        /// Saves an event log entity through the general log service.
        /// </summary>
        Task<ResultItem> AddEventLogDb(Domain.Entities.t_EventLogs oEvent);
    }
}
