/*
 * Repository for log rows that adds no members and relies on the generic base for all its
 * operations.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Generics;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Entities;

namespace ZALMEZO.Data.Repositories
{
    public class LogsRepository(AppDbContext context) : GenericRepository<t_Logs>(context), ILogsRepository
    {
    }
}
