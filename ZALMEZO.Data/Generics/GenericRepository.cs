/*
 * A generic Entity Framework Core repository over one DbSet, keyed by a long Id. Its methods only
 * stage adds, deletes and updates in the shared AppDbContext, and none of them calls SaveChanges,
 * so changes reach the database only when the context is saved.
 */
using ZALMEZO.Data.Context;
using ZALMEZO.Domain.Interfaces.Base;
using Microsoft.EntityFrameworkCore;

namespace ZALMEZO.Data.Generics
{
    public class GenericRepository<TEntity> : IGenericRepository<TEntity> where TEntity : class, IEntity, new()
    {
        protected readonly AppDbContext _context;
        internal DbSet<TEntity> _dbSet;

        public GenericRepository(AppDbContext context)
        {
            _context = context;
            _dbSet = context.Set<TEntity>();
        }

        public async Task<TEntity> AddAsync(TEntity entity)
        {
            await _dbSet.AddAsync(entity);
            return entity;
        }

        public async Task<bool> DeleteByIdAsync(long id)
        {
            TEntity existingEntity = await GetByIdAsync(id);

            // GetByIdAsync returns a new TEntity rather than null when no row matches, so
            // existence is judged by a positive Id; a missing id gives false.
            if (existingEntity.Id > 0)
            {
                _context.Entry(existingEntity).State = EntityState.Deleted;
                _context.Remove(existingEntity);
                return true;
            }

            return false;
        }

        public async Task<IQueryable<TEntity>> GetAllAsync(Func<TEntity, bool> filter = null)
        {
            if (filter != null)
            {
                // Because the filter is a Func and not an expression, Where runs in memory over
                // the enumerated rows. This branch is also untracked, while the unfiltered branch
                // is tracked.
                return await Task.FromResult(_dbSet.AsNoTracking().Where(filter).AsQueryable());
            }

            return await Task.FromResult(_dbSet.AsQueryable());
        }

        public async Task<TEntity> GetByIdAsync(long id)
        {
            return await _dbSet.AsNoTracking().FirstOrDefaultAsync(a => a.Id == id) ?? new TEntity();
        }

        public async Task<TEntity> UpdateAsync(TEntity entity)
        {
            var existingEntity = await _dbSet.AsNoTracking().FirstOrDefaultAsync(a => a.Id == entity.Id);

            if (existingEntity is null)
            {
                return await Task.FromResult(entity);
            }

            // Attaching the entity and marking it Modified stages an update of every mapped column
            // from the passed entity. When no row has its Id, the entity is returned without being
            // attached.
            _dbSet.Attach(entity);
            _context.Entry(entity).State = EntityState.Modified;

            return await Task.FromResult(entity);
        }
    }
}
