using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces.Base;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Interfaces
{
    /// <summary>
    /// Persists event log entries to the database.
    /// </summary>
    public interface IEventLogsService<TDto> : IServiceBase
    {
        /// <summary>
        /// This is interface is used add logs to the database
        /// </summary>
        /// <returns>ResultItem</returns>      
        Task<ResultItem> Add(Domain.Entities.t_EventLogs obj);
    }
}
