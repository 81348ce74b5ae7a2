/*
 * Declares async add, update, get-by-id and optionally filtered get-all operations, each reporting
 * through a ResultItem.
 */
using ZALMEZO.Common.Items;

namespace ZALMEZO.Data.Interfaces.Base;

public interface IRepositoryBase<TEntity, PKey> where TEntity : class, new()
{
    Task<ResultItem> Add(TEntity obj);
    Task<ResultItem> Update(TEntity obj);
    Task<ResultItem> GetById(PKey id);
    Task<ResultItem> GetAll(Func<TEntity, bool> filter = null);
}
