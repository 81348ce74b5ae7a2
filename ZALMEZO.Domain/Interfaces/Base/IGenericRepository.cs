/*
 * Async CRUD contract for a repository of one entity type, which must be a class with a
 * parameterless constructor.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ZALMEZO.Domain.Interfaces.Base
{
    public interface IGenericRepository<TEntity> where TEntity : class, new()
    {
        /// <summary>
        /// The filter is a plain Func delegate rather than an Expression tree.
        /// </summary>
        Task<IQueryable<TEntity>> GetAllAsync(Func<TEntity, bool>? filter=null);
        Task<TEntity> GetByIdAsync(long id);
        Task<bool> DeleteByIdAsync(long id);
        Task<TEntity> AddAsync(TEntity entity);
        Task<TEntity> UpdateAsync(TEntity entity);
    }
}
