using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Interfaces.Base;

namespace ZALMEZO.Data.Interfaces;

public interface ILogsRepository : IGenericRepository<t_Logs>
{
}
