/*
 * Event log repository that declares no members of its own and uses GenericRepository's operations
 * over the injected AppDbContext.
 */
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Generics;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Dto;

namespace ZALMEZO.Data.Repositories
{
    public class EventLogsRepository : GenericRepository<t_EventLogs>, IEventLogsRepository
    {

        public EventLogsRepository(AppDbContext context) : base(context) { }
    }
}
